using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Bejeweled.Bundles
{
    /// <summary>
    /// Serves the art of asset bundles by concept id. Bundle art is a blank 100x100 UI image named
    /// for its concept id. The bundles listed in Resources/PackagedBundles.json ship with the app
    /// and are delivered at once, inside LoadAsset; any other bundle would need a download, which
    /// fails on the next frame (the callback gets null).
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        private const string PackagedBundlesResource = "PackagedBundles";

        private class Request
        {
            public string ConceptId;
            public Action<string, UnityEngine.Object> OnLoaded;
            public Action<string, float> OnProgress;
        }

        private HashSet<string> packaged;
        private readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, int> references = new Dictionary<string, int>();
        private readonly List<Request> pending = new List<Request>();

        public static AssetBundleManager Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            TextAsset list = UnityEngine.Resources.Load<TextAsset>(PackagedBundlesResource);
            packaged = new HashSet<string>(JsonConvert.DeserializeObject<List<string>>(list.text));
        }

        public bool IsBundlePackaged(string conceptId)
        {
            return packaged.Contains(conceptId);
        }

        /// <summary>Calls onLoaded once with the asset, or with null when the bundle cannot be had.</summary>
        public void LoadAsset<T>(string conceptId, Action<string, UnityEngine.Object> onLoaded, Action<string, float> onProgress = null) where T : UnityEngine.Object
        {
            if (IsBundlePackaged(conceptId))
            {
                GameObject asset;
                if (!loaded.TryGetValue(conceptId, out asset))
                {
                    asset = new GameObject(conceptId);
                    asset.AddComponent<UnityEngine.UI.Image>();
                    ((RectTransform)asset.transform).sizeDelta = new Vector2(100f, 100f);
                    DontDestroyOnLoad(asset);
                    loaded[conceptId] = asset;
                    references[conceptId] = 0;
                }
                references[conceptId]++;
                if (onProgress != null)
                {
                    onProgress(conceptId, 1f);
                }
                onLoaded(conceptId, asset);
                return;
            }
            Request request = new Request { ConceptId = conceptId, OnLoaded = onLoaded, OnProgress = onProgress };
            pending.Add(request);
            StartCoroutine(FailDownload(request));
        }

        private IEnumerator FailDownload(Request request)
        {
            yield return null;
            if (pending.Remove(request))
            {
                request.OnLoaded(request.ConceptId, null);
            }
        }

        /// <summary>Drops a waiting request, matched by its id and both callbacks; it will not be called back.</summary>
        public void UnregisterRequest(string conceptId, Action<string, UnityEngine.Object> onLoaded, Action<string, float> onProgress)
        {
            int index = pending.FindIndex(r => r.ConceptId == conceptId && Equals(r.OnLoaded, onLoaded) && Equals(r.OnProgress, onProgress));
            if (index >= 0)
            {
                pending.RemoveAt(index);
            }
        }

        /// <summary>Releases one use of the asset; the last release unloads it.</summary>
        public void UnloadAsset(string conceptId)
        {
            if (!references.ContainsKey(conceptId))
            {
                return;
            }
            references[conceptId]--;
            if (references[conceptId] <= 0)
            {
                Destroy(loaded[conceptId]);
                loaded.Remove(conceptId);
                references.Remove(conceptId);
            }
        }
    }
}
