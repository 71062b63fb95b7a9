// Stand-in of TriLib (TriLibCore): loads Wavefront OBJ models, alone or in a zip, into GameObjects with meshes; the file is read on a worker thread, the objects are built and the callbacks run on the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TriLibCore.General;
using TriLibCore.Mappers;
using UnityEngine;

namespace TriLibCore.General
{
    public enum AlphaMaterialMode
    {
        None,
        Cutout,
        Transparent,
        CutoutAndTransparent
    }
}

namespace TriLibCore.Mappers
{
    public class MaterialMapper : ScriptableObject
    {
    }
}

namespace TriLibCore.Utils
{
    public static class FileUtils
    {
        public static string GetFileExtension(string path, bool includeDot = true)
        {
            string extension = Path.GetExtension(path) ?? string.Empty;
            return includeDot ? extension : extension.TrimStart('.');
        }
    }
}

namespace TriLibCore
{
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }

    public class ContextualizedError<T> : Exception, IContextualizedError
    {
        public readonly T ErrorContext;

        public ContextualizedError(Exception innerException, T context) : base(innerException.Message, innerException)
        {
            ErrorContext = context;
        }

        public Exception GetInnerException()
        {
            return InnerException;
        }
    }

    public class AssetLoaderOptions : ScriptableObject
    {
        public bool ImportCameras = true;
        public bool ImportLights = true;
        public bool AddAssetUnloader = true;
        public bool AutomaticallyPlayLegacyAnimations;
        public AlphaMaterialMode AlphaMaterialMode = AlphaMaterialMode.CutoutAndTransparent;
        public MaterialMapper[] MaterialMappers = new MaterialMapper[1];
        public bool DiscardUnusedTextures = true;
        public bool ForceGCCollectionWhileLoading;
    }

    public class AssetLoaderContext
    {
        public string Filename;
        /// <summary>The loaded model file's extension (lower case, with the dot; of the model inside a zip).</summary>
        public string FileExtension;
        public AssetLoaderOptions Options;
        public GameObject WrapperGameObject;
        public GameObject RootGameObject;
        /// <summary>The loading's work in progress; a load whose tasks were cleared is dropped when its file is read.</summary>
        public readonly List<Task> Tasks = new List<Task>();
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions()
        {
            return ScriptableObject.CreateInstance<AssetLoaderOptions>();
        }

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            return Load(path, context => File.ReadAllText(path), onLoad, onMaterialsLoad, onProgress, onError, wrapperGameObject, assetLoaderOptions);
        }

        internal static AssetLoaderContext Load(string path, Func<AssetLoaderContext, string> read, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            // This stub only stores the options: no field of AssetLoaderOptions is read. TriLib's
            // loader applies them, such as cameras, lights and material mappers.
            AssetLoaderContext context = new AssetLoaderContext { Filename = path, FileExtension = Utils.FileUtils.GetFileExtension(path).ToLowerInvariant(), Options = assetLoaderOptions ?? CreateDefaultLoaderOptions(), WrapperGameObject = wrapperGameObject };
            SynchronizationContext mainThread = SynchronizationContext.Current;
            // Every file is parsed as OBJ text here, whatever its extension. TriLib picks a reader
            // for each of its many formats.
            Task<ObjModel> reading = Task.Run(() => ObjModel.Parse(read(context)));
            context.Tasks.Add(reading);
            reading.ContinueWith(done => Post(mainThread, () =>
            {
                if (!context.Tasks.Contains(done))
                {
                    return;
                }
                try
                {
                    if (done.IsFaulted)
                    {
                        throw done.Exception.InnerException;
                    }
                    context.RootGameObject = done.Result.Build(Path.GetFileNameWithoutExtension(path), wrapperGameObject);
                    // Progress is reported once, at 1, after the build. TriLib reports it step by
                    // step while loading.
                    onProgress?.Invoke(context, 1f);
                    onLoad?.Invoke(context);
                    // This stub loads no materials or textures, so onMaterialsLoad follows onLoad
                    // at once, and each mesh just gets a new Standard material.
                    onMaterialsLoad?.Invoke(context);
                }
                catch (Exception e)
                {
                    onError?.Invoke(new ContextualizedError<AssetLoaderContext>(e, context));
                }
            }));
            return context;
        }

        private static void Post(SynchronizationContext mainThread, Action action)
        {
            if (mainThread == null)
            {
                action();
                return;
            }
            mainThread.Post(_ => action(), null);
        }
    }

    public static class AssetLoaderZip
    {
        /// <summary>Loads the first model file (.obj) of the zip.</summary>
        public static AssetLoaderContext LoadModelFromZipFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            return AssetLoader.Load(path, context =>
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    // Only .obj entries are looked for. TriLib takes the first entry of any format
                    // it can load.
                    ZipArchiveEntry model = zip.Entries.FirstOrDefault(e => FileUtilsExtension(e.FullName) == ".obj");
                    if (model == null)
                    {
                        throw new MissingFieldException("no model file in " + Path.GetFileName(path));
                    }
                    context.FileExtension = FileUtilsExtension(model.FullName);
                    using (StreamReader reader = new StreamReader(model.Open()))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }, onLoad, onMaterialsLoad, onProgress, onError, wrapperGameObject, assetLoaderOptions);
        }

        private static string FileUtilsExtension(string name)
        {
            return Utils.FileUtils.GetFileExtension(name).ToLowerInvariant();
        }
    }

    /// <summary>A Wavefront OBJ file: its positions and each object's faces (fans of triangles over the corners' position indices).</summary>
    internal class ObjModel
    {
        private readonly List<Vector3> positions = new List<Vector3>();
        private readonly List<KeyValuePair<string, List<int[]>>> objects = new List<KeyValuePair<string, List<int[]>>>();

        internal static ObjModel Parse(string text)
        {
            ObjModel model = new ObjModel();
            foreach (string raw in text.Split('\n'))
            {
                string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0)
                {
                    continue;
                }
                switch (p[0])
                {
                    case "v":
                        model.positions.Add(new Vector3(F(p[1]), F(p[2]), F(p[3])));
                        break;
                    case "o":
                    case "g":
                        model.objects.Add(new KeyValuePair<string, List<int[]>>(p.Length > 1 ? p[1] : "default", new List<int[]>()));
                        break;
                    case "f":
                        if (model.objects.Count == 0)
                        {
                            model.objects.Add(new KeyValuePair<string, List<int[]>>("default", new List<int[]>()));
                        }
                        // a corner is "v", "v/vt", "v//vn" or "v/vt/vn"; a negative index counts from the end
                        int[] face = p.Skip(1).Select(c => int.Parse(c.Split('/')[0], CultureInfo.InvariantCulture)).Select(i => i < 0 ? model.positions.Count + i : i - 1).ToArray();
                        model.objects[model.objects.Count - 1].Value.Add(face);
                        break;
                }
            }
            return model;
        }

        private static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        internal GameObject Build(string name, GameObject wrapper)
        {
            GameObject root = new GameObject(name);
            if (wrapper != null)
            {
                root.transform.SetParent(wrapper.transform, false);
            }
            foreach (KeyValuePair<string, List<int[]>> obj in objects.Where(o => o.Value.Count > 0))
            {
                List<Vector3> vertices = new List<Vector3>();
                List<int> triangles = new List<int>();
                foreach (int[] face in obj.Value)
                {
                    int first = vertices.Count;
                    // Only positions are used. The texture coordinates and normals given in the
                    // corners are dropped, and no normals are computed, unlike TriLib's import.
                    vertices.AddRange(face.Select(i => positions[i]));
                    for (int i = 1; i + 1 < face.Length; i++)
                    {
                        triangles.AddRange(new[] { first, first + i, first + i + 1 });
                    }
                }
                GameObject child = new GameObject(obj.Key, typeof(MeshFilter), typeof(MeshRenderer));
                child.transform.SetParent(root.transform, false);
                child.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = obj.Key, vertices = vertices.ToArray(), triangles = triangles.ToArray() };
                child.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            return root;
        }
    }
}
