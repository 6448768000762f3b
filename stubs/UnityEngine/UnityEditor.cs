// Stand-in of the UnityEditor namespace, which BuildData.cs names in a using directive; the game
// calls nothing of it.
namespace UnityEditor
{
	internal static class EditorNamespace
	{
	}
}
