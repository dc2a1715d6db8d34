// Stand-in for Unity's Resources folder: files under Resources/ beside the program (text as
// TextAsset, other files as Texture2D, Sprite or AudioClip named after the file) and the prefabs
// that the start registers. Written for this project; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };
        static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string _path = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The folder read; a test may point it at one of its own.
        /// </summary>
        public static string path
        {
            get { return _path; }
            set { _path = value; cache.Clear(); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string resourcePath, Type type)
        {
            GameObject prefab;
            if (World.prefabs.TryGetValue(resourcePath, out prefab))
                return prefab;
            string key = type.Name + ":" + resourcePath;
            Object asset;
            if (cache.TryGetValue(key, out asset))
                return asset;
            string folder = Path.Combine(_path, Path.GetDirectoryName(resourcePath) ?? "");
            string name = Path.GetFileName(resourcePath);
            string file = Directory.Exists(folder) ? Array.Find(Directory.GetFiles(folder), f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null)
                return null;
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(textExtensions, extension) >= 0)
                asset = new TextAsset { text = File.ReadAllText(file, Encoding.UTF8) };
            else if (type == typeof(Sprite))
                asset = new Sprite();
            else if (type == typeof(AudioClip) || Array.IndexOf(audioExtensions, extension) >= 0)
                asset = new AudioClip();
            else
                asset = new Texture2D();
            asset.name = name;
            if (!type.IsInstanceOfType(asset))
                return null;
            cache[key] = asset;
            return asset;
        }
    }
}
