// Stand-in for the ArabicSupport text library (not the library itself): the game only names its namespace in a using.
namespace ArabicSupport
{
	// A namespace with no type does not reach the game's assembly: this one only keeps it there.
	internal static class NamespaceKeeper
	{
	}
}
