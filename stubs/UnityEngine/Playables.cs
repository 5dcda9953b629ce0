// Stand-in for UnityEngine.Playables: the scripts name it only in `using`, so it holds nothing they use.
// A namespace exists for another assembly only while it holds a type, so it holds one internal marker.
namespace UnityEngine.Playables
{
    internal static class NamespaceMarker
    {
    }
}
