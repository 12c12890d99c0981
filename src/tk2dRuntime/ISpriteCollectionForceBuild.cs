using UnityEngine;

namespace tk2dRuntime
{
	/// <summary>
	/// An interface that indicates this component forces a sprite collection
	/// build on calling "CommitLayout".
	/// </summary>
	/// <remarks>
	/// Used by prefab builder to ensure all sprite collections referenced are updated to latest.
	/// </remarks>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Returns true if it uses the sprite collection specified
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// Forces a sprite collection buildup
		/// </summary>
		void ForceBuild();
	}
}
