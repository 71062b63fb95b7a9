/*
 * Asynchronous model loading plus helpers for walking the ModelNode tree and measuring bounds on
 * screen. LoadModelAsync reads the start of a DataSource and parses its header. It checks a
 * checksum derived from the implementation's MD5, then grows the byte buffer as needed to cover
 * the section table and the root section. It sorts texture and mesh sections into lease and asset
 * dictionaries and parses the root section into a ModelNode. LoadModelsAsync starts level loads
 * for many node keys through one shared CachingDownloader, flushes it, and waits for all of them.
 * The other methods are tree traversals, screen-size math and small utilities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Localization;
using Valsafen;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace ModelLoading;

internal static class ModelLoader
{
    /// <summary>
    /// Captured by the static initializer, so it holds whichever thread first touches ModelLoader.
    /// </summary>
    internal static readonly Thread MainThread = Thread.CurrentThread;

    public static async Task<List<ModelBundle>> LoadModelsAsync(
        List<NodeKey> keys,
        CancellationToken token)
    {
        // Returning early also keeps keys[0] below from throwing on an empty list.
        if (keys.Count == 0)
            return new List<ModelBundle>();
        List<Task<ModelBundle>> tasks = null;
        try
        {
            // Every load goes through a downloader built from the first key's source, whatever
            // source the other keys have.
            CachingDownloader downloader = new CachingDownloader(keys[0].Group.Model.GetSource());
            tasks = new List<Task<ModelBundle>>();
            foreach (NodeKey key in keys)
            {
                // Keys with an invalid level index are skipped, so the result can hold fewer
                // bundles than there are keys.
                if (key.Group.IsValidLevel(key.Index))
                    tasks.Add(key.Group.Levels[key.Index].LoadAsync(downloader, token));
            }
            // The flush comes only after every load has been started; the loads are awaited after
            // it.
            await downloader.FlushAsync(token);
            await Task.WhenAll(tasks);
            List<ModelBundle> bundles = new List<ModelBundle>();
            // The bundle order follows the order of the valid keys.
            foreach (Task<ModelBundle> task in tasks)
                bundles.Add(task.Result);
            return bundles;
        }
        finally
        {
            // If the token is cancelled by the time the method exits, even on a normal return,
            // each completed load has its level textures released; tasks is null if the downloader
            // constructor threw.
            if (token.IsCancellationRequested && tasks != null)
            {
                foreach (Task<ModelBundle> task in tasks)
                {
                    if (task != null && task.Status == TaskStatus.RanToCompletion)
                    {
                        ModelBundle bundle = task.Result;
                        bundle.Node.Levels[bundle.Level].ReleaseTextures();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inclusive on all six faces, with the box grown by margin on every side; e.g. x = 10.5 with
    /// maxX = 10 and margin = 0.5 counts as inside.
    /// </summary>
    public static bool IsInsideBox(Vector3 point, double margin, BoundingBox box)
    {
        if (point.x < box.minX - margin)
            return false;
        if (point.x > box.maxX + margin)
            return false;
        if (point.y < box.minY - margin)
            return false;
        if (point.y > box.maxY + margin)
            return false;
        if (point.z < box.minZ - margin)
            return false;
        return point.z <= box.maxZ + margin;
    }

    /// <summary>
    /// On WebGL the work runs synchronously on the calling thread. There an
    /// OperationCanceledException becomes a cancelled task, while any other exception is thrown
    /// directly from RunAsync.
    /// </summary>
    public static Task<T> RunAsync<T>(
        Func<T> work,
        CancellationToken token = default (CancellationToken))
    {
        if (token.IsCancellationRequested)
            return Task.FromCanceled<T>(token);
        if (Application.platform != RuntimePlatform.WebGLPlayer)
            return Task.Run(work, token);
        try
        {
            return Task.FromResult(work());
        }
        catch (OperationCanceledException)
        {
            return Task.FromCanceled<T>(token);
        }
    }

    /// <summary>
    /// Compares longExtension with exactly the last five characters and shortExtension with the
    /// last four, ordinal and case-sensitive; names shorter than four characters never match.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool HasExtension(string name, string shortExtension, string longExtension)
    {
        if (name == null || name.Length < 4)
            return false;
        return name.Length >= 5 && name.AsSpan(name.Length - 5).SequenceEqual(longExtension.AsSpan()) || name.AsSpan(name.Length - 4).SequenceEqual(shortExtension.AsSpan());
    }

    public static async Task<ModelLoadResult> LoadModelAsync(DataSource source, ModelImplementation implementation, MaterialFlags flags, CancellationToken token)
    {
        ModelLoadResult result = new ModelLoadResult();
        // The first 262144 bytes are expected to hold the header; a null read yields an empty
        // result.
        byte[] data = await source.ReadRange(0L, 262144L, token);
        if (data == null)
            return result;
        result.Header = SectionParser.ReadHeader(data);
        string hash = HashMd5(implementation.GetHashValue());
        // Joins the characters at 0–3, 6–7, 10–13, 18–21 and 24–25 of the MD5 string (4+2+4+4+2 =
        // 16 characters); a header with no checksum skips the check.
        string expected = hash.Substring(0, 4) + hash.Substring(6, 2) + hash.Substring(10, 4) + hash.Substring(18, 4) + hash.Substring(24, 2);
        if (result.Header.Checksum != null && !result.Header.Checksum.Equals(expected))
            return new ModelLoadResult();
        // A negative tableEnd also catches a long overflow of offset plus length.
        long tableEnd = result.Header.SectionTableOffset + result.Header.SectionTableLength;
        if (result.Header.SectionTableOffset < 0L || result.Header.SectionTableLength < 0L || tableEnd < 0L)
            return new ModelLoadResult();
        // The length is checked again after appending, because the source may return fewer bytes
        // than requested.
        if ((long) data.Length < tableEnd)
        {
            byte[] tableBytes = await source.ReadRange((long) data.Length, tableEnd - (long) data.Length, token);
            if (tableBytes == null)
                return new ModelLoadResult();
            data = Concat(data, tableBytes);
            if ((long) data.Length < tableEnd)
                return new ModelLoadResult();
        }
        // Cancellation at this point returns the partly filled result, holding the header, rather
        // than an empty one.
        if (token.IsCancellationRequested)
            return result;
        result.Sections = await SectionParser.ReadSectionsAsync(result.Header, data, token);
        if (token.IsCancellationRequested)
            return result;
        result.SectionsByName = new Dictionary<string, ModelSection>();
        // Dictionary.Add throws on duplicate section names.
        foreach (ModelSection section in result.Sections)
            result.SectionsByName.Add(section.Name, section);
        // The indexer throws KeyNotFoundException if the root section is absent.
        ModelSection rootSection = result.SectionsByName[StringResources.DecodedString190()];
        if (rootSection.Offset < 0L || rootSection.Length < 0L || rootSection.GetEnd() < 0L)
            return new ModelLoadResult();
        // Any missing tail of the root section is fetched here; a short read is caught by the
        // bounds check below.
        if (rootSection.GetEnd() > (long) data.Length)
        {
            long missing = rootSection.GetEnd() - (long) data.Length;
            byte[] rootBytes = await source.ReadRange((long) data.Length, missing, token);
            if (rootBytes == null)
                return new ModelLoadResult();
            data = Concat(data, rootBytes);
        }
        // Written as Length > data.Length - Offset so that the check itself cannot overflow.
        if (rootSection.Offset > (long) data.Length || rootSection.Length > (long) data.Length - rootSection.Offset)
            return new ModelLoadResult();
        result.TextureEntries = new Dictionary<string, TextureLease>();
        result.MeshEntries = new Dictionary<string, MeshAsset>();
        foreach (ModelSection section in result.Sections)
        {
            string name = section.Name;
            // Sections matching the texture extensions become TextureLease entries, other names
            // ending in the five-character mesh suffix become MeshAsset entries, and all other
            // sections are ignored.
            if (HasExtension(name, StringResources.DecodedString191(), StringResources.DecodedString192()))
                result.TextureEntries.Add(section.Name, new TextureLease(implementation.CachePrefix, section));
            else if (name.Length >= 5 && name.AsSpan(name.Length - 5).SequenceEqual<char>(StringResources.DecodedString193()))
                result.MeshEntries.Add(section.Name, new MeshAsset(implementation.CachePrefix, section));
        }
        // The root section is copied out; its IsCompressed flag tells the parser how to read it.
        byte[] json = new byte[rootSection.Length];
        Array.Copy(data, rootSection.Offset, json, 0L, rootSection.Length);
        if (token.IsCancellationRequested)
            return new ModelLoadResult();
        var (modelNodeJson, materials) = await ModelNodeJson.ParseAsync(json, rootSection.IsCompressed, token);
        if (token.IsCancellationRequested)
            return new ModelLoadResult();
        result.Materials = materials;
        // The root ModelNode is built with a null parent.
        result.Model = new ModelNode(null, implementation, StringResources.DecodedString17(), modelNodeJson, result.TextureEntries, result.MeshEntries, result.Materials, flags);
        return result;
    }

    /// <summary>
    /// Returns a new array with first's elements before second's, leaving both inputs unchanged.
    /// </summary>
    public static T[] Concat<T>(T[] first, T[] second)
    {
        T[] objArray = new T[first.Length + second.Length];
        first.CopyTo(objArray, 0);
        second.CopyTo(objArray, first.Length);
        return objArray;
    }

    /// <summary>
    /// True when a default render pipeline asset is set in GraphicsSettings.
    /// </summary>
    public static bool HasRenderPipeline()
    {
        return (UnityEngine.Object) GraphicsSettings.defaultRenderPipeline != (UnityEngine.Object) null;
    }

    /// <summary>
    /// Builds a new set, leaving source unchanged; membership uses excluded's comparer.
    /// </summary>
    public static HashSet<ModelNode> Except(HashSet<ModelNode> source, HashSet<ModelNode> excluded)
    {
        HashSet<ModelNode> mSet = new HashSet<ModelNode>();
        foreach (ModelNode node in source)
        {
            if (!excluded.Contains(node))
                mSet.Add(node);
        }
        return mSet;
    }

    /// <summary>
    /// Loops because ReadAsync can return fewer bytes than asked for. A zero-byte read means the
    /// stream ended and raises EndOfStreamException, leaving the buffer partly filled.
    /// </summary>
    public static async Task ReadExactAsync(
        Stream stream,
        byte[] buffer,
        int offset,
        int count,
        CancellationToken token)
    {
        int read = 0;
        while (read < count)
        {
            int chunk = await stream.ReadAsync(buffer, offset + read, count - read, token);
            if (chunk == 0)
                throw new EndOfStreamException();
            read += chunk;
        }
    }

    /// <summary>
    /// Each character is drawn uniformly from the alphabet string; a length of 0 gives an empty
    /// string.
    /// </summary>
    public static string RandomString(int length)
    {
        string bs = StringResources.DecodedString141();
        char[] chArray = new char[length];
        Random random = new Random();
        for (int index = 0; index < chArray.Length; ++index)
            chArray[index] = bs[random.Next(bs.Length)];
        return new string(chArray);
    }

    /// <summary>
    /// Area of a circle with the screen radius, divided by the aspect ratio; e.g. radius 0.1 gives
    /// π·0.01 ≈ 0.0314, and dividing by 16/9 gives ≈ 0.0177.
    /// </summary>
    public static float ScreenArea(AbsoluteBoundingBox box, Camera camera)
    {
        double num1 = ScreenRadius(box, camera);
        double num2 = Math.PI * Math.Pow(num1, 2.0);
        float aspect = (float) Screen.width / (float) Screen.height;
        return (float) (num2 / aspect);
    }

    public static double ScreenRadius(AbsoluteBoundingBox box, Camera camera)
    {
        // Half the vertical field of view, in radians.
        double num1 = (double) camera.fieldOfView / 2f * Math.PI / 180.0;
        float num2 = Vector3.Distance(box.Center, camera.transform.position);
        // r/√(d²−r²) is the tangent of the sphere's angular radius; dividing by tan(half FOV) and
        // halving gives a fraction of screen height. With fov 60, r = 1 and d = √2 the result is
        // 1/0.577·1/1·0.5 ≈ 0.866. It returns 0 when the camera is inside the sphere.
        return (double) box.Radius > (double) num2 ? 0.0 : 1.0 / Math.Tan(num1) * (double) box.Radius / Math.Sqrt(Math.Pow((double) num2, 2.0) - Math.Pow((double) box.Radius, 2.0)) * 0.5;
    }

    public static float Clamp(float value, float bound1, float bound2)
    {
        // Accepts bounds in either order; e.g. Clamp(5, 3, 1) = Max(Min(5, 3), 1) = 3.
        return (double) bound1 < (double) bound2 ? Mathf.Min(Mathf.Max(value, bound1), bound2) : Mathf.Max(Mathf.Min(value, bound1), bound2);
    }

    public static float Remap(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        // A linear map with no clamping; e.g. Remap(5, 0, 10, 100, 200) = 150.
        return (value - fromMin) / (fromMax - fromMin) * (toMax - toMin) + toMin;
    }

    public static HashSet<ModelNode> CollectAncestors(List<ModelNode> nodes)
    {
        HashSet<ModelNode> result = new HashSet<ModelNode>();
        foreach (ModelNode m in nodes)
            AddWithAncestors(m, result);
        return result;
    }

    private static void AddWithAncestors(ModelNode node, HashSet<ModelNode> result)
    {
        result.Add(node);
        // Recursion stops at the root or at an ancestor already in the set, so shared ancestors
        // are walked once.
        if (node.Parent == null || result.Contains(node.Parent))
            return;
        AddWithAncestors(node.Parent, result);
    }

    /// <summary>
    /// Walks level by level; depth 0 returns [root]. complete turns false if any node above the
    /// target level has no children, and that node then adds nothing to the result.
    /// </summary>
    public static List<ModelNode> GetDescendantsAtDepth(ModelNode root, uint depth, out bool complete)
    {
        complete = true;
        List<ModelNode> current = new List<ModelNode>();
        current.Add(root);
        for (uint index1 = 0; index1 < depth; ++index1)
        {
            List<ModelNode> next = new List<ModelNode>();
            foreach (ModelNode node in current)
            {
                complete = complete & node.Children.Length != 0;
                for (int index2 = 0; index2 < node.Children.Length; ++index2)
                    next.Add(node.Children[index2]);
            }
            current = next;
        }
        return current;
    }

    public static void CollectTargets(ModelNode node, List<ModelNode> result)
    {
        // Descent stops at the first node whose level 0 has geometry, so its descendants are not
        // collected.
        if (node.IsValidLevel(0) && node.Levels[0].Geometry != null)
        {
            result.Add(node);
        }
        else
        {
            ModelNode[] children = node.Children;
            for (int index = 0; index < children.Length; ++index)
                CollectTargets(children[index], result);
        }
    }

    private static void AddAllNodes(ModelNode node, List<ModelNode> result)
    {
        result.Add(node);
        ModelNode[] children = node.Children;
        for (int index = 0; index < children.Length; ++index)
            AddAllNodes(children[index], result);
    }

    public static List<ModelNode> GetAllNodes(ModelNode root)
    {
        List<ModelNode> result = new List<ModelNode>();
        AddAllNodes(root, result);
        return result;
    }

    public static int CountNodes(ModelNode node)
    {
        int num = 1;
        ModelNode[] children = node.Children;
        for (int index = 0; index < children.Length; ++index)
        {
            int childCount = CountNodes(children[index]);
            num += childCount;
        }
        return num;
    }

    /// <summary>
    /// Components parsed before a failure are kept; e.g. "2.5" gives (2, 5, 0), "2.x.1" gives (2,
    /// 0, 0), and null gives (0, 0, 0).
    /// </summary>
    public static Vector3Int ParseVersion(string version)
    {
        int major = 0;
        int minor = 0;
        int patch = 0;
        try
        {
            string[] strArray = version.Split('.', StringSplitOptions.None);
            major = int.Parse(strArray[0]);
            minor = int.Parse(strArray[1]);
            patch = int.Parse(strArray[2]);
        }
        catch
        {
        }
        return new Vector3Int(major, minor, patch);
    }

    public static string HashMd5(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = 0; index < hash.Length; ++index)
                stringBuilder.Append(hash[index].ToString(StringResources.DecodedString142()));
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Model is set only on the success path; every failure or cancellation returns a result with a
    /// null Model.
    /// </summary>
    internal struct ModelLoadResult
    {
        public ModelNode Model;
        public ModelHeader Header;
        public List<ModelSection> Sections;
        public Dictionary<string, ModelSection> SectionsByName;
        public Dictionary<string, TextureLease> TextureEntries;
        public Dictionary<string, MeshAsset> MeshEntries;
        public Dictionary<string, XrgcMaterial> Materials;
    }
}
