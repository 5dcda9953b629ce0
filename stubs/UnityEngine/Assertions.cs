// Stand-in for UnityEngine.Assertions: the scripts name it only in `using`, so it holds nothing they use.
// A namespace exists for another assembly only while it holds a type, so it holds one internal marker.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
