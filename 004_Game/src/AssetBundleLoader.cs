/*
 * Loads prefabs from asset bundles for callers that implement ILoader. LoadPrefab groups requests
 * by bundle URI, and the first request for a URI starts one coroutine. That coroutine downloads
 * the bundle, caches it, then loads each queued prefab in turn and reports it to its subscriber.
 * CancelLoadingPrefab removes requests, and the coroutine checks after every wait whether its
 * loader or its subscriber is gone. Cached bundles stay loaded until ClearBundlesCache,
 * ClearBundleFromCache or destruction of the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Elsarex.Framework;
using UnityEngine;

public class AssetBundleLoader : MonoCached
{
    public interface ILoader { void PrefabLoadingResult(string prefabName, Type prefabType, UnityEngine.Object prefabObject); }

    private static AssetBundleLoader instance;

    /// <summary>
    /// Creates a GameObject holding the loader on first use.
    /// </summary>
    public static AssetBundleLoader Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject gameObject = new GameObject(typeof(AssetBundleLoader).ToString());
                instance = gameObject.AddComponent<AssetBundleLoader>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Always succeeds with an empty message.
    /// </summary>
    public bool Check(out string message)
    {
        message = string.Empty;
        return true;
    }

    /// <summary>
    /// Uses the copy under the persistent path when that file exists. Otherwise, or when forced, it
    /// builds the URI from AssetUtils.URI and the platform.
    /// </summary>
    public string UriForBundle(string bundleName, string pathToBundle, bool forceFromStreamingAssets = false)
    {
        string persistentPath = AssetUtils.PersistentPathPlatform + pathToBundle + "/" + bundleName;
        string fileUri = "file://" + persistentPath;

        if(forceFromStreamingAssets || !File.Exists(persistentPath))
        {
            fileUri = AssetUtils.URI + AssetUtils.Platform + "/" + pathToBundle + "/" + bundleName;
        }

        return fileUri;
    }

    public void LoadPrefab(string bundleName, string pathToBundle, string prefabName, Type prefabType, ILoader subscriber, bool forceFromStreamingAssets = false)
    {
        if(subscriber == null || string.IsNullOrEmpty(prefabName) || string.IsNullOrEmpty(pathToBundle) || string.IsNullOrEmpty(bundleName))
        {
            Debug.LogWarning("AssetBundleLoader: LoadPrefab недопустимые параметры\n" +
                             string.Format("bundleName = {0}\npathToBundle = {1}\nprefabName = {2}\nprefabType = {3}\nsubscriber = {4}\nforceFromStreamingAssets = {5}\n",
                                           bundleName, pathToBundle, prefabName, (prefabType != null ? prefabType.ToString() : "Null"),
                                            subscriber != null ? subscriber.ToString() : "Null", forceFromStreamingAssets.ToString()));
            return;
        }

        // The URI keys both the pending loaders and the cache, so the same bundle found in two
        // places is loaded and cached separately.
        string fileUri = UriForBundle(bundleName, pathToBundle, forceFromStreamingAssets);

        bool createCoroutine = false;
        if(!loaders.ContainsKey(fileUri))
        {
            loaders[fileUri] = new Loader();
            createCoroutine = true;
        }

        List<Subscriber> subscribers = loaders[fileUri].subscribers;
        bool alreadyHas = false;
        // The same callback asking twice for the same name and type is queued once.
        foreach(var s in subscribers)
        {
            if(s.callback == subscriber && s.prefabName == prefabName && s.prefabType == prefabType)
            {
                alreadyHas = true;
                break;
            }
        }

        if(!alreadyHas)
        {
            loaders[fileUri].subscribers.Add(new Subscriber(subscriber, prefabName, prefabType));
            // Only the request that created the loader starts the coroutine; later requests join
            // its list.
            if(createCoroutine)
            {
                loaders[fileUri].worker = LoadAssetBundle(fileUri);
                StartCoroutine(loaders[fileUri].worker);
            }
        }
    }

    /// <summary>
    /// Removes matching requests from every bundle and drops loaders left empty. Their coroutine
    /// is stopped and ends without calling back.
    /// </summary>
    public void CancelLoadingPrefab(string prefabName, Type prefabType, ILoader subscriber)
    {
        List<KeyValuePair<string, Loader>> loadersToDelete = new List<KeyValuePair<string, Loader>>();
        foreach(var loaderPair in loaders)
        {
            var requests = loaderPair.Value.subscribers;
            for(int i = 0; i < requests.Count; ++i)
            {
                var request = requests[i];
                if(request.callback == subscriber && request.prefabType == prefabType && request.prefabName == prefabName)
                {
                    requests.Remove(request);
                    // Steps back so the element that slid into this index is checked too.
                    --i;
                }
            }

            if(requests.Count < 1)
            {
                loadersToDelete.Add(loaderPair);
            }
        }

        foreach(var l in loadersToDelete)
        {
            StopCoroutine(l.Value.worker);
            loaders.Remove(l.Key);
        }
    }

    /// <summary>
    /// Unloads every cached bundle; unloadAllObjects also destroys objects already loaded from
    /// them. Unused assets are then freed.
    /// </summary>
    public void ClearBundlesCache(bool unloadAllObjects=false)
    {
        foreach(var e in bundlesCache)
        {
            e.Value.Unload(unloadAllObjects);
        }

        bundlesCache.Clear();
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void ClearBundleFromCache(string bundleName, string pathToBundle, bool forceFromStreamingAssets=false, 
                                     bool unloadAllObjects=false)
    {
        string fileUri = UriForBundle(bundleName, pathToBundle, forceFromStreamingAssets);

        AssetBundle bundle = null;
        if(bundlesCache.TryGetValue(fileUri, out bundle))
        {
            bundle.Unload(unloadAllObjects);
            bundlesCache.Remove(fileUri);

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    protected override void Awake()
    {
        // Keeps a single instance: a later copy destroys its whole GameObject before the base
        // Awake runs.
        if(instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        base.Awake();
    }

    protected void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
        ClearBundlesCache();
    }

    private IEnumerator LoadAssetBundle(string fileUri)
    {
        AssetBundle assetBundle = null;

        if(loaders.ContainsKey(fileUri))
        {
            bool allDone = false;
            // Runs until the loader is gone or empty. Each pass serves the request at index 0,
            // because every handled request is removed and i is stepped back.
            while(loaders.ContainsKey(fileUri) && loaders[fileUri].subscribers.Count > 0)
            {
                for(int i = 0; i < loaders[fileUri].subscribers.Count; ++i)
                {
                    // Downloads only when nothing is cached for this URI, so later requests reuse
                    // the bundle.
                    if(!bundlesCache.TryGetValue(fileUri, out assetBundle))
                    {
                        WWW loader = new WWW(fileUri);
                        while(!loader.isDone)
                        {
                            yield return loader;
                        }

                        // Skips caching if the loader was cancelled during the download.
                        if(string.IsNullOrEmpty(loader.error) && loaders.ContainsKey(fileUri))
                        {
                            try
                            {
                                assetBundle = loader.assetBundle;
                                bundlesCache.Add(fileUri, assetBundle);
                            }
                            catch(UnityException e)
                            {
                                foreach(var s in loaders[fileUri].subscribers)
                                {
                                    s.Send(null);
                                }

                                Debug.LogWarning(e.Message + " stack: " + e.StackTrace);
                                assetBundle = null;
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Can't load assetBundle " + fileUri + ": " + loader.error);

                            var subscribers = loaders[fileUri].subscribers;
                            // Every request still queued is answered with null, and the queue is
                            // emptied.
                            for(int si = 0; si < subscribers.Count; ++si)
                            {
                                subscribers[si].Send(null);
                            }
                            subscribers.Clear();
                            allDone = true;
                        }

                        loader.Dispose();
                        loader = null;
                        if(allDone)
                        {
                            break;
                        }
                    }

                    var subscriber= loaders[fileUri].subscribers[i];
                    AssetBundleRequest request = null;
                    if(assetBundle != null)
                    {
                        request = assetBundle.LoadAssetAsync(subscriber.prefabName, subscriber.prefabType);
                        while(!request.isDone)
                        {
                            yield return request;
                        }
                    }

                    // Loader cancelled during the wait; the coroutine ends.
                    if(!loaders.ContainsKey(fileUri))
                    {
                        allDone = true;
                        break;
                    }

                    // This request was cancelled during the wait; the pass restarts over the
                    // remaining requests.
                    if(!loaders[fileUri].subscribers.Contains(subscriber))
                    {
                        break;
                    }

                    if(request != null)
                    {
                        UnityEngine.Object loadedAsset = null;
                        try
                        {
                            loadedAsset = request.asset;
                        }
                        catch(UnityException e)
                        {
                            Debug.LogWarning(e.Message + " stack: " + e.StackTrace);
                            loadedAsset = null;
                        }

                        subscriber.Send(loadedAsset);
                    }

                    // Removed whether or not it was answered, and i is stepped back so the next
                    // request takes index 0.
                    loaders[fileUri].subscribers.Remove(subscriber);
                    --i;
                }

                if(allDone)
                {
                    break;
                }
            }
        }

        // Removing the entry lets a later LoadPrefab for this URI start a fresh coroutine.
        if(loaders.ContainsKey(fileUri))
        {
            loaders.Remove(fileUri);
        }
    }

    /// <summary>
    /// One queued request: the prefab name and type to load, and the callback that receives the
    /// result.
    /// </summary>
    private class Subscriber
    {
        public string prefabName = string.Empty;
        public Type prefabType = null;
        public ILoader callback;

        public Subscriber(ILoader callback, string prefabName, Type prefabType)
        {
            this.callback = callback;
            this.prefabName = prefabName;
            this.prefabType = prefabType;
        }

        public void Send(UnityEngine.Object prefabObject)
        {
            callback.PrefabLoadingResult(prefabName, prefabType, prefabObject);
        }
    }

    private class Loader
    {
        public IEnumerator worker;
        public List<Subscriber> subscribers = new List<Subscriber>();
    }

    /// <summary>
    /// Pending requests by bundle URI; an entry lives until its coroutine finishes or it is
    /// cancelled.
    /// </summary>
    Dictionary<string, Loader> loaders = new Dictionary<string, Loader>();
    /// <summary>
    /// Loaded bundles by URI, kept across requests until they are cleared.
    /// </summary>
    Dictionary<string, AssetBundle> bundlesCache = new Dictionary<string, AssetBundle>();
}
