/*
 * Loads Unity asset bundles from the streaming assets folder and caches them by name, optionally
 * suffixed with a resolution variant. Init creates the cache once, and LoadBundle and Get call it
 * themselves, with a warning, if it was skipped. GetVariant picks "hd" or "sd" from the screen
 * size or the settings and caches that choice. LoadBundle, HasLoadedBundle and Get must be called
 * with the same useVariant value so they build the same key, such as "ui.sd". Bundle files are
 * read from a per-platform subfolder named by GetPlatformName.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public static class AssetBundlesManager {
    public const float MaxSDWidth = 1280;
    private static Dictionary<string, AssetBundle> _bundles = null;
    private const string AssetBundlesOutputPath = "AssetBundles";
    private static string _variant;
    /// <summary>
    /// Keeps a second Init call from replacing the dictionary and losing bundles already loaded.
    /// </summary>
    private static bool _hasAlreadyBeenInitialized = false;

    // Called by the game manager as an initializer
    public static void Init()
    {
        if (!_hasAlreadyBeenInitialized)
        {
            _bundles = new Dictionary<string, AssetBundle>();
            _hasAlreadyBeenInitialized = true;
        }
    }

    public static void Exit()
    {
    }
    
    // Get the current variant
    public static string GetVariant()
    {
        // Computed once and cached, so later screen changes do not switch the variant.
        if (_variant == null)
        {
            // The larger screen side decides: 1920x1080 gives hd, while 1280x720 gives sd because
            // 1280 is not above MaxSDWidth, unless settings force hd.
            if (Mathf.Max(Screen.width, Screen.height) > MaxSDWidth || (ScriptableObjectsManager.Settings != null && ScriptableObjectsManager.Settings.ForceHDVariant))
            {
                _variant = "hd";
            }
            else
            {
                _variant = "sd";
            }
        }
        return _variant;
    }

    public static float ScaleFactor
    {
        get
        {
            // SD is 2x smaller
            return (_variant=="sd")?2.0f:1.0f;
        }
    }

    // Load an asset bundle
    // Add platform names to file here to create asset bundles with the same basic structure, but in separate folders
    public static void LoadBundle(string bundleName, bool useVariant)
    {
        if (_bundles == null)
        {
            DebugHelper.LogWarning("trying to load bundle when asset bundles manager is not initialized");
            Init();
        }

        var actualBundleName = bundleName;

        if (useVariant)
        {
            actualBundleName = actualBundleName + "." + GetVariant();
        }
            
        // Each key is loaded once; repeated calls with the same key only log.
        if (!_bundles.ContainsKey(actualBundleName))
        {
            string pathToLoadBundleFile = GetBundlePathForLoadFromFile(actualBundleName, true);
            var bundle = AssetBundle.LoadFromFile(pathToLoadBundleFile);
            _bundles.Add(actualBundleName, bundle);
        }
        else
        {
            DebugHelper.Log("Asset bundle " + actualBundleName + " already loaded.");
        }
    }

    public static string GetBundlePathForLoadFromFile(string relativePath, bool addPlatformFolder)
    {
        var path = Application.streamingAssetsPath;

        if(addPlatformFolder)
        {
            // For example, on Android a bundle key ui.hd resolves to the streaming assets path,
            // then Android, then ui.hd.
            path = Path.Combine(path, GetPlatformName());
        }

        path = Path.Combine(path, relativePath);
        
        return path;
    }

    // useVariant as the bundle was loaded with
    public static bool HasLoadedBundle(string bundleName, bool useVariant = true)
    {
        string actualBundleName = useVariant ? bundleName + "." + GetVariant() : bundleName;

        // Does not initialize the cache, so before Init it reports false.
        return _bundles != null && _bundles.ContainsKey(actualBundleName);
    }
    
    // Get an asset bundle, useVariant as it was loaded with
    public static AssetBundle Get(string bundleName, bool useVariant = true)
    {
        if (_bundles == null)
        {
            DebugHelper.LogWarning("trying to access bundle when asset bundles manager is not initialized");
            Init();
        }

        string actualBundleName = useVariant ? bundleName + "." + GetVariant() : bundleName;
        
        if (!_bundles.ContainsKey(actualBundleName))
        {
            DebugHelper.LogError("trying to access bundle " + actualBundleName + " that is not loaded");
            // A missing key is logged and returns null; Get never loads a bundle on demand.
            return null;
        }

        return _bundles[actualBundleName];
    }
    
    public static string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    private static string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        // Editor platforms share the player folder names so editor runs read the same bundles; any
        // platform not listed maps to null.
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return "Mac";
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.LinuxEditor:
                return "Linux";
            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
                return "WSA";
            case RuntimePlatform.tvOS:
                return "tvOS";
        }
		return null;
    }
}
