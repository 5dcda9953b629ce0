// Stand-in for UnityEngine.Resources: reads the files under Engine.ResourcesPath.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // Only text assets exist as files; sprites, clips, prefabs and other art load as null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return null;
            string basePath = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
            foreach (string ext in TextExtensions)
            {
                string file = basePath + ext;
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
            }
            return null;
        }
    }
}
