#region Using Declarations
using Bejeweled;
using Bejeweled.Bundles;
using UnityEngine;
#endregion

public class PrefabSelectLoader : MonoBehaviour
{    
    #region Public Fields
    public string mobilePrefabConceptID;
    public string webglPrefabConceptID;
    public GameObject MobilePrefab;
    public GameObject WebGLPrefab;
    public GameObject IphoneXPrefab;
    #endregion
    
    private GameObject prefabInstance;
    
    /// <summary>
    /// Prefab choice order: iPhone X prefab when present on such a device, then the direct mobile
    /// or WebGL prefab, and last an asset bundle load by concept ID.
    /// </summary>
    void Awake()
    {
        //if we don't have an instance selected yet
        if(prefabInstance == null)
        {
            //check if our platform is mobile
            if(UnityPlatform.StaticUnityPlatform.Get().IsMobile())
            {
                //first check if we are iphone X
                if (App.Instance.PlugIns.IsDeviceiPhoneX() && IphoneXPrefab != null) {
                    SetPrefabInstance(IphoneXPrefab);
                }

                //Normal mobile setup (not iphoneX)
                //are we native mobile. Should never have to be potential bundle since Native has all art in base assetlist
                else if (MobilePrefab != null) {
                    SetPrefabInstance(MobilePrefab);
                } else {
                    // The bundle load finishes asynchronously, so prefabInstance stays null until
                    // OnPrefabLoaded runs.
                    AssetBundleManager.Instance.LoadAsset<GameObject>(mobilePrefabConceptID, OnPrefabLoaded);
                }
            }
            else if (WebGLPrefab != null)
            {
                SetPrefabInstance(WebGLPrefab);
            }
            else
            {
                AssetBundleManager.Instance.LoadAsset<GameObject>(webglPrefabConceptID, OnPrefabLoaded);
            }
        }
    }
    
    public T SelectPrefab<T>()
    {
        // Throws if called before the prefab is instantiated, which can happen while a bundle load
        // is still pending.
        return prefabInstance.GetComponent<T>();
    }
    
    private void SetPrefabInstance(GameObject activePrefab)
    {
        prefabInstance = UIUtils.InstantiatePrefab(activePrefab, transform);
        prefabInstance.SetActive(true);
    }
    
    private void OnPrefabLoaded(string receivedConceptID, UnityEngine.Object loadedResource)
    {
        GameObject activePrefab = loadedResource as GameObject;
        SetPrefabInstance(activePrefab);
    }
}
