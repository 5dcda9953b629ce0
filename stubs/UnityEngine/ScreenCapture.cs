// Stand-in for UnityEngine.ScreenCapture: no renderer, so a capture is a blank 1x1 PNG.
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        private static readonly byte[] png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        internal static byte[] BlankPng()
        {
            return (byte[])png.Clone();
        }

        // A relative path is taken from the working folder, as in the editor the level-design tools run in.
        public static void CaptureScreenshot(string filename)
        {
            string dir = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, BlankPng());
        }
    }
}
