// Stand-in of the BetterStreamingAssets library: reads the files under Application.streamingAssetsPath.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    private static string s_Root;

    /// <summary>Takes the StreamingAssets folder that later reads are relative to.</summary>
    public static void Initialize()
    {
        s_Root = Application.streamingAssetsPath;
    }

    /// <summary>Opens a file given by its path under StreamingAssets.</summary>
    public static Stream OpenRead(string path)
    {
        if (s_Root == null)
        {
            throw new System.InvalidOperationException("BetterStreamingAssets is not initialized");
        }
        // Plain files only, unlike the library on Android.
        return File.OpenRead(Path.Combine(s_Root, path.TrimStart('/', '\\')));
    }
}
