/*
 * Resolves where the game's assets live on Android and picks a GPU texture format once per
 * process. The static constructor reads the graphics device name before any member is used. The
 * path and URI properties build strings from Unity's data folder and persistent folder. IsExists
 * sets up a Java helper class on its first call and asks it from then on, while
 * FindFilesInDirectoryRecursively walks the file system itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public static class AssetUtils
{
	private static AndroidJavaClass assetUtils;
	
    public enum PlayerPlatform { iOS, Android, Web };
    public enum GpuTextureFormats { PVR, ATC, DXT };
    private static GpuTextureFormats gpuTextureFormat = GpuTextureFormats.DXT;

    /// <summary>
    /// Runs once, before first use. It checks "PowerVR" before "Adreno", so a name containing both
    /// picks PVR, and any other name falls back to DXT.
    /// </summary>
    static AssetUtils()
    {
        gpuTextureFormat = GpuTextureFormats.DXT;
        string graphicsDeviceName = SystemInfo.graphicsDeviceName;
        if (graphicsDeviceName.Contains("PowerVR"))
            gpuTextureFormat = GpuTextureFormats.PVR;
        else if (graphicsDeviceName.Contains("Adreno"))
            gpuTextureFormat = GpuTextureFormats.ATC;
        else gpuTextureFormat = GpuTextureFormats.DXT;
    }
	
	private static void Init()
	{
		assetUtils = new AndroidJavaClass("com.elsarex.utils.AssetUtils");
		assetUtils.CallStatic("Init", AndroidUnity.CurrentActivity, Constants.BUILD_CONFIG.UseGlobalDebugMode);
	}

    public static PlayerPlatform Platform { get { return PlayerPlatform.Android; } }

    public static GpuTextureFormats GpuTextureFormat { get { return gpuTextureFormat; } }

    public static string Path { get { return Application.dataPath + "!/assets/"; } }

    public static string PersistentPath { get { return Application.persistentDataPath + "/"; } }

    /// <summary>
    /// Platform always returns Android, so this is the persistent folder followed by "Android/".
    /// </summary>
    public static string PersistentPathPlatform { get { return PersistentPath + Platform + "/"; } }

    public static string URI { get { return "jar:file://" + Application.dataPath + "!/assets/"; } }

    public static string PersistentURI { get { return "file://" + Application.persistentDataPath + "/"; } }

    public static string PersistentURIPlatform { get { return PersistentURI + Platform + "/"; } }

    public static bool IsExists(string assetName, string pathInAssets)
    {
		// The Java class is created and initialised only on the first call, and later calls reuse
		// it.
		if(assetUtils == null) Init();
		return assetUtils.CallStatic<bool>("IsExists", assetName, pathInAssets);
    }

    /// <summary>
    /// Depth-first: matching files in the directory itself come first, then each subdirectory's
    /// results in the order GetDirectories returns them.
    /// </summary>
    public static string[] FindFilesInDirectoryRecursively(string directoryPath, string pattern)
    {
        string[] directories = Directory.GetDirectories(directoryPath);
        List<string> filesPathsInDirectory = new List<string>();

        filesPathsInDirectory.AddRange(Directory.GetFiles(directoryPath, pattern));
        foreach (string directory in directories) filesPathsInDirectory.AddRange(FindFilesInDirectoryRecursively(directory, pattern));

        return filesPathsInDirectory.ToArray();
    }
}
