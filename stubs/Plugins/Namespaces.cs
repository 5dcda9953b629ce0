// Stand-in for outside libraries the scripts name only in `using` (a network library, two JSON libraries): namespaces with nothing the scripts use.
// A namespace exists for another assembly only while it holds a type, so each holds one internal marker.
namespace ExitGames.Client.Photon
{
    internal static class NamespaceMarker
    {
    }
}

namespace SimpleJSON
{
    internal static class NamespaceMarker
    {
    }
}

namespace Obdelio.JSON
{
    internal static class NamespaceMarker
    {
    }
}
