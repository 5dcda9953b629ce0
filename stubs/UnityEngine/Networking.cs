// Stand-in for UnityEngine.Networking: URL escaping only (the scripts make no web requests).
using System.Net;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        // Form encoding: spaces become '+', other reserved characters %XX.
        public static string EscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlEncode(s);
        }
    }
}
