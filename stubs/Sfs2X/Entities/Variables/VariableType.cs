// Stand-in for the Sfs2X.Entities.Variables namespace of the SmartFox 2X client. Two game files
// import the namespace but use none of its types; this type (the kinds of value a variable can hold)
// keeps those imports valid (no values: nothing uses one).
namespace Sfs2X.Entities.Variables
{
	public enum VariableType
	{
	}
}
