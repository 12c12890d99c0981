/*
 * Grows a tree over 2.2 s using one AnimatePosition call on the whole tree with growOffset, plus
 * ten short, staggered calls on its Sprite child. DoActivate must run first, since it stores the
 * Tree, its Sprite child and the two starting positions every call uses. Each DoTransform adds dt
 * to the elapsed time and returns true once that time passes animationLength.
 */
using UnityEngine;

public class TreeGrowAnimation : ITransform
{
	private Tree tree;

	private GameObject treeSprite;

	/// <summary>
	/// These ten x-only offsets shrink from 0.11 down to 0.02, so later sprite moves are smaller.
	/// </summary>
	private Vector2 move1 = new Vector2(0.11f, 0f);

	private Vector2 move2 = new Vector2(0.1f, 0f);

	private Vector2 move3 = new Vector2(0.085f, 0f);

	private Vector2 move4 = new Vector2(0.075f, 0f);

	private Vector2 move5 = new Vector2(0.06f, 0f);

	private Vector2 move6 = new Vector2(0.055f, 0f);

	private Vector2 move7 = new Vector2(0.045f, 0f);

	private Vector2 move8 = new Vector2(0.03f, 0f);

	private Vector2 move9 = new Vector2(0.025f, 0f);

	private Vector2 move10 = new Vector2(0.02f, 0f);

	private float time;

	/// <summary>
	/// The static timeScale is 2 before this initializer runs, so the result is 1.1 * 2 = 2.2 s.
	/// </summary>
	private float animationLength = 1.1f * timeScale;

	private AnimationHelper animationHelper;

	private Vector2 growOffset;

	private Vector2 defaultTreePosition;

	private Vector2 defaultTreeSpritePosition;

	private static float timeScale = 2f;

	public TreeGrowAnimation(Vector2 growOffset)
	{
		this.growOffset = growOffset;
	}

	protected override void DoActivate(GameObject obj)
	{
		tree = obj.GetComponent<Tree>();
		animationHelper = new AnimationHelper();
		time = 0f;
		treeSprite = tree.transform.FindChild("Sprite").gameObject;
		// The tree's world position and the sprite's local position are both recorded as 2D values
		// at activation.
		defaultTreePosition = new Vector2(tree.transform.position.x, tree.transform.position.y);
		defaultTreeSpritePosition = new Vector2(treeSprite.transform.localPosition.x, treeSprite.transform.localPosition.y);
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		time += dt;
		animationHelper.AnimatePosition(tree.gameObject, defaultTreePosition, growOffset, 0f * timeScale, 1f * timeScale, time);
		// The sprite windows never overlap, though there are gaps, for example move3 ends at 0.25
		// and move4 starts at 0.3. In every call the last two timing values add up to the
		// duration. The final window ends at 1.0 * 2 = 2 s, before the 2.2 s end.
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move1, 0f * timeScale, 0.1f * timeScale, 0.05f * timeScale, 0.05f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move2, 0.1f * timeScale, 0.1f * timeScale, 0.07f * timeScale, 0.03f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move3, 0.2f * timeScale, 0.05f * timeScale, 0.04f * timeScale, 0.01f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move4, 0.3f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move5, 0.4f * timeScale, 0.05f * timeScale, 0.03f * timeScale, 0.02f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move6, 0.45f * timeScale, 0.05f * timeScale, 0.015f * timeScale, 0.035f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move7, 0.55f * timeScale, 0.1f * timeScale, 0.06f * timeScale, 0.04f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move8, 0.65f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move9, 0.8f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
		animationHelper.AnimatePosition(treeSprite, defaultTreeSpritePosition, move10, 0.9f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
		// The test is strict, so a frame where time is exactly 2.2 still returns false.
		if (time > animationLength)
		{
			return true;
		}
		return false;
	}
}
