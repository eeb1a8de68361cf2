// Stand-in for Unity's Resources (UnityEngine): text assets read from the Resources folder beside the program (AppContext.BaseDirectory/Resources); prefabs, sprites, sounds and other art load as null or empty.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // The file kinds Unity imports as TextAsset.
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FindFile(path);
            return file == null ? null : ReadAsset(file);
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        // Every text asset in the folder at path and its subfolders, or the single file at path.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            if (path == null || systemTypeInstance == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return result.ToArray();
            string directory = Path.Combine(Root, path.Trim('/'));
            if (Directory.Exists(directory))
            {
                var files = new List<string>(Directory.GetFiles(directory, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (IsTextAsset(file)) result.Add(ReadAsset(file));
                }
            }
            else
            {
                string file = FindFile(path);
                if (file != null) result.Add(ReadAsset(file));
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load<T>(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        private static string FindFile(string path)
        {
            string basePath = Path.Combine(Root, path.Trim('/'));
            if (File.Exists(basePath) && IsTextAsset(basePath)) return basePath;
            foreach (string extension in s_TextExtensions)
            {
                if (File.Exists(basePath + extension)) return basePath + extension;
            }
            return null;
        }

        private static bool IsTextAsset(string file)
        {
            return Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        private static TextAsset ReadAsset(string file)
        {
            return new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
        }
    }
}
