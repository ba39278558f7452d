// Stand-in for Unity's AssetBundleManager sample: bundles are not files here. The host registers each asset under its bundle and name; scenes load through the scene manager.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        public enum LogMode
        {
            All,
            JustErrors
        }

        private static LogMode s_logMode = LogMode.All;
        private static string s_baseDownloadingURL = string.Empty;
        private static bool s_initialized;
        private static readonly Dictionary<string, Dictionary<string, UnityEngine.Object>> s_assets = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

        public static LogMode logMode
        {
            get { return s_logMode; }
            set { s_logMode = value; }
        }

        /// <summary>The host's part: makes an asset loadable from a bundle under a name.</summary>
        public static void Register(string assetBundleName, string assetName, UnityEngine.Object asset)
        {
            Dictionary<string, UnityEngine.Object> bundle;
            if (!s_assets.TryGetValue(assetBundleName, out bundle))
            {
                bundle = new Dictionary<string, UnityEngine.Object>();
                s_assets[assetBundleName] = bundle;
            }
            bundle[assetName] = asset;
        }

        public static void SetSourceAssetBundleURL(RuntimePlatform platform)
        {
            s_baseDownloadingURL = "AssetBundles/" + platform + "/";
            Log(LogMode.All, "Source asset bundle URL: " + s_baseDownloadingURL);
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            s_initialized = true;
            Log(LogMode.All, "Initialized from " + s_baseDownloadingURL);
            return new AssetBundleLoadManifestOperation();
        }

        // Bundles are not files here, so there is nothing for a reference to hold loaded.
        public static void AddReferencesToAssetBundle(string assetBundleName)
        {
        }

        /// <summary>The asset registered under this bundle and name; a missing one logs an error and the operation gives null.</summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            CheckInitialized();
            Log(LogMode.All, "Loading " + assetName + " from " + assetBundleName + " bundle");

            UnityEngine.Object asset = null;
            Dictionary<string, UnityEngine.Object> bundle;
            if (s_assets.TryGetValue(assetBundleName, out bundle))
            {
                bundle.TryGetValue(assetName, out asset);
            }

            if (asset != null && type != null && !type.IsInstanceOfType(asset))
            {
                asset = null;
            }

            if (asset == null)
            {
                Log(LogMode.JustErrors, "There is no asset with name \"" + assetName + "\" of type " + type + " in " + assetBundleName);
            }

            return new AssetBundleLoadAssetOperation(asset);
        }

        /// <summary>
        /// Loads the scene through the scene manager, holding activation until the caller allows
        /// it when allowSceneActivation is false.
        /// </summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, bool allowSceneActivation, bool referenceAdded)
        {
            CheckInitialized();
            Log(LogMode.All, "Loading " + levelName + " from " + assetBundleName + " bundle");

            AsyncOperation request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (request == null)
            {
                Log(LogMode.JustErrors, "Scene " + levelName + " could not be loaded from " + assetBundleName);
                return null;
            }
            request.allowSceneActivation = allowSceneActivation;
            return new AssetBundleLoadLevelOperation(request);
        }

        /// <summary>Test reset: forgets registered assets and settings.</summary>
        public static void Clear()
        {
            s_assets.Clear();
            s_initialized = false;
            s_baseDownloadingURL = string.Empty;
            s_logMode = LogMode.All;
        }

        private static void CheckInitialized()
        {
            if (!s_initialized)
            {
                Log(LogMode.JustErrors, "AssetBundleManager is used before Initialize");
            }
        }

        private static void Log(LogMode level, string text)
        {
            if (level == LogMode.JustErrors)
            {
                Debug.LogError("[AssetBundleManager] " + text);
            }
            else if (s_logMode == LogMode.All)
            {
                Debug.Log("[AssetBundleManager] " + text);
            }
        }
    }
}
