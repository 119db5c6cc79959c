// Stand-in for Unity's AssetBundle and Resources: zip archives of asset paths, and files under Assets/Resources in the game's output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<string> m_Names = new List<string>();
        readonly Dictionary<string, string> m_Paths = new Dictionary<string, string>();
        readonly Dictionary<string, byte[]> m_Data = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        // Reads a zip archive; throws InvalidDataException when the bytes are not one.
        internal static AssetBundle FromBytes(byte[] zip)
        {
            var b = new AssetBundle();
            using var z = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            foreach (var e in z.Entries)
            {
                var path = e.FullName.Replace('\\', '/');
                if (path.EndsWith("/"))
                {
                    continue;
                }
                var n = path.ToLowerInvariant();
                using var s = e.Open();
                var ms = new MemoryStream();
                s.CopyTo(ms);
                b.m_Names.Add(n);
                b.m_Paths[n] = path;
                b.m_Data[n] = ms.ToArray();
            }
            return b;
        }

        public string[] GetAllAssetNames() => m_Names.ToArray();

        // A full path (its extension optional), a file name or a file name without extension, case-insensitive.
        internal string Find(string name)
        {
            name = name.Replace('\\', '/').ToLowerInvariant();
            return m_Names.Find(n => n == name || n == name + Path.GetExtension(n)) ?? m_Names.Find(n => Path.GetFileName(n) == name) ?? m_Names.Find(n => Path.GetFileNameWithoutExtension(n) == name);
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;

        public Object LoadAsset(string name)
        {
            var n = Find(name);
            if (n == null)
            {
                return null;
            }
            if (!m_Loaded.TryGetValue(n, out var o))
            {
                m_Loaded[n] = o = Resources.Build(m_Paths[n], n, () => m_Data[n], this, m_Loaded);
            }
            return o;
        }

        public Object mainAsset => m_Names.Find(n => n.EndsWith(".prefab")) is string n ? LoadAsset(n) : null;

        /// <summary>
        /// Does nothing in this stub, so loaded objects stay cached and usable. Unity's Unload
        /// frees the bundle and, when the argument is true, destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public static class Resources
    {
        static readonly string[] s_Extensions = { "", ".prefab", ".png", ".ogg", ".mp3", ".wav", ".json", ".txt", ".bytes" };
        static readonly Dictionary<string, JsonElement> s_Views = new Dictionary<string, JsonElement>();

        /// <summary>
        /// Each call starts a fresh cache, so loading a texture, clip or text file again gives a
        /// new object here, whereas Unity returns the same loaded asset.
        /// </summary>
        public static Object Load(string path) => Load(path, new Dictionary<string, Object>());

        internal static Object Load(string path, Dictionary<string, Object> built)
        {
            foreach (var ext in s_Extensions)
            {
                var file = Path.Combine(Engine.DataPath, "Resources", path + ext);
                if (File.Exists(file))
                {
                    var key = ("assets/resources/" + path + ext).ToLowerInvariant();
                    return built.TryGetValue(key, out var o) ? o : Build(path + ext, key, () => File.ReadAllBytes(file), null, built);
                }
            }
            return null;
        }

        // Builds the asset at path as Unity imports it by its extension; views are parsed once per Resources path.
        internal static Object Build(string path, string key, Func<byte[]> read, AssetBundle bundle, Dictionary<string, Object> built)
        {
            var name = Path.GetFileNameWithoutExtension(path);
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".prefab":
                    JsonElement view;
                    if (bundle != null || !s_Views.TryGetValue(key, out view))
                    {
                        view = JsonDocument.Parse(read()).RootElement.Clone();
                        if (bundle == null)
                        {
                            s_Views[key] = view;
                        }
                    }
                    return ViewLoader.Build(key, view, bundle, built);
                case ".png":
                case ".jpg":
                    return Texture2D.FromPng(name, read());
                case ".ogg":
                case ".mp3":
                case ".wav":
                    // The clip carries only its name and the file is never read, unlike Unity,
                    // which imports the sound data.
                    return new AudioClip { name = name };
                default:
                    return new TextAsset(name, read());
            }
        }
    }
}
