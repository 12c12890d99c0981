/*
 * Factory contract exposing a Name, Create returning an ITransform, and LoadDefaultValues.
 */
namespace TF
{
	public interface ITransformFactory
	{
		string Name
		{
			get;
		}

		ITransform Create();

		void LoadDefaultValues();
	}
}
