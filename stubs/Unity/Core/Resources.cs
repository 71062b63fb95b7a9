// Stand-in for UnityEngine.Resources: loads prefab JSON, text assets and blank art placeholders from Player.ResourceRoots.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }

    public sealed partial class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache()
        {
            lock (s_Cache) s_Cache.Clear();
            lock (s_Names) s_Names.Clear();
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            foreach (string root in Player.ResourceRoots.ToArray())
            {
                Object found = LoadFrom(root, path, systemTypeInstance ?? typeof(Object));
                if (found != null) return found;
                string actual = ActualName(root, path);
                if (actual != null && actual != path) found = LoadFrom(root, actual, systemTypeInstance ?? typeof(Object));
                if (found != null) return found;
            }
            return null;
        }

        private static readonly Dictionary<string, Dictionary<string, string>> s_Names = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The asset path as spelled on disk for a path in another letter case (Unity's lookup ignores case).</summary>
        private static string ActualName(string root, string path)
        {
            Dictionary<string, string> names;
            lock (s_Names)
            {
                if (!s_Names.TryGetValue(root, out names))
                {
                    names = new Dictionary<string, string>();
                    if (Directory.Exists(root))
                    {
                        foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                        {
                            string name = AssetName(Path.GetRelativePath(root, file).Replace('\\', '/'));
                            if (name != null) names[name.ToLowerInvariant()] = name;
                        }
                    }
                    s_Names[root] = names;
                }
            }
            return names.TryGetValue(path.ToLowerInvariant(), out string actual) ? actual : null;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is already complete when it is returned, while Unity's ResourceRequest
            // may finish on a later frame.
            ResourceRequest request = new ResourceRequest { m_Asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // This only drops matching entries from this stub's cache and accepts any object,
            // which stays alive. Unity frees the asset's memory and refuses GameObjects and
            // components with an error.
            lock (s_Cache)
            {
                foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(s_Cache))
                {
                    if (ReferenceEquals(p.Value, assetToUnload)) s_Cache.Remove(p.Key);
                }
            }
        }

        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt", ".md" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".exr", ".tif", ".tiff" };
        private static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        /// <summary>The Resources path of a file (without its extension), or null for files that are no asset.</summary>
        private static string AssetName(string relative)
        {
            if (relative.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)) return relative.Substring(0, relative.Length - ".prefab.json".Length);
            if (relative.EndsWith(".asset.json", StringComparison.OrdinalIgnoreCase)) return relative.Substring(0, relative.Length - ".asset.json".Length);
            if (relative.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || Path.GetFileName(relative) == "placeholders.txt") return null;
            string ext = Path.GetExtension(relative);
            return ext.Length == 0 ? relative : relative.Substring(0, relative.Length - ext.Length);
        }

        private static Object LoadFrom(string root, string path, Type type)
        {
            string basePath = Path.Combine(root, path);
            // The cache key holds the requested type, so loading one file as two types can build
            // two distinct objects. For example, Load<Object> and Load<Texture2D> on one image
            // each create their own blank texture, while Unity returns the same asset instance for
            // both.
            string key = basePath + "|" + type.FullName;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
            }
            Object result = null;
            string prefab = basePath + ".prefab.json";
            string asset = basePath + ".asset.json";
            if (File.Exists(prefab) && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                GameObject go = PrefabLoader.LoadPrefab(prefab);
                result = go == null || type.IsAssignableFrom(typeof(GameObject)) ? go : go.GetComponent(type) as Object;
            }
            else if (File.Exists(asset))
            {
                Object so = PrefabLoader.LoadAsset(asset);
                result = so != null && type.IsInstanceOfType(so) ? so : null;
            }
            else
            {
                string file = FindFile(basePath, TextExtensions);
                if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    result = TextAsset.FromBytes(File.ReadAllBytes(file));
                }
                else if ((file = FindFile(basePath, ImageExtensions)) != null)
                {
                    // An image file gives a blank 2x2 texture here, or a sprite over one, instead
                    // of its pixels. Unity loads the image's actual content.
                    result = Placeholder(type == typeof(Object) || type == typeof(Texture) ? typeof(Texture2D) : type);
                }
                else if ((file = FindFile(basePath, AudioExtensions)) != null)
                {
                    result = Placeholder(type == typeof(Object) ? typeof(AudioClip) : type);
                }
                else if ((file = FindFile(basePath, new[] { ".mat" })) != null)
                {
                    result = Placeholder(type == typeof(Object) ? typeof(Material) : type);
                }
                else
                {
                    Type listed = PlaceholderEntry(root, path);
                    if (listed != null) result = Placeholder(type == typeof(Object) || type.IsAssignableFrom(listed) ? listed : type);
                }
                if (result != null && !type.IsInstanceOfType(result)) result = null;
            }
            if (result != null)
            {
                if (string.IsNullOrEmpty(result.m_Name) && !(result is GameObject)) result.name = Path.GetFileName(path);
                lock (s_Cache) s_Cache[key] = result;
            }
            return result;
        }

        private static string FindFile(string basePath, string[] extensions)
        {
            foreach (string ext in extensions)
            {
                if (File.Exists(basePath + ext)) return basePath + ext;
            }
            return null;
        }

        /// <summary>An entry "Path/Name [TypeName]" in a root's placeholders.txt names a blank art asset (Texture2D when no type).</summary>
        private static Type PlaceholderEntry(string root, string path)
        {
            string list = Path.Combine(root, "placeholders.txt");
            if (!File.Exists(list)) return null;
            foreach (string raw in File.ReadAllLines(list))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string entry = parts[0];
                string typeName = parts.Length > 1 ? parts[parts.Length - 1] : "Texture2D";
                if (parts.Length > 2) entry = string.Join(" ", parts, 0, parts.Length - 1);
                if (!string.Equals(entry.Trim('/'), path, StringComparison.Ordinal)) continue;
                return PrefabLoader.FindType(typeName.Contains(".") ? typeName : "UnityEngine." + typeName) ?? typeof(Texture2D);
            }
            return null;
        }

        /// <summary>A blank object of an art type.</summary>
        internal static Object Placeholder(Type type)
        {
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type == typeof(Sprite))
            {
                Texture2D tex = (Texture2D)Placeholder(typeof(Texture2D));
                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(Texture2D)) return new Texture2D(2, 2);
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            return (Object)Cloner.NewObject(type);
        }
    }
}
