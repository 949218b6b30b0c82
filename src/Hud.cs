using System.Collections;
using UnityEngine;

/// <summary>
/// The screen's frame around the map and levels: the title sequence and the steps of the first
/// launch.
/// </summary>
public class Hud : MonoBehaviour
{
    [SerializeField] private float titleScreenSequenceTime = 1f;
    [SerializeField] private GameObject storeDialogPrefab;

    /// <summary>The tutorial highlights on the HUD's live hub tabs.</summary>
    public Bejeweled.FUE.FUEHelper fueHelper = new Bejeweled.FUE.FUEHelper();

    private bool showedPregameDialog;

    /// <summary>The Hud of the scene; null when the scene has none.</summary>
    public static Hud Instance { get; private set; }

    public bool FinishedLoadingTitleScreenSequence { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>Runs the title slide-in; FinishedLoadingTitleScreenSequence is set when it ends.</summary>
    public void DoTitleScreenSequence()
    {
        FinishedLoadingTitleScreenSequence = false;
        StartCoroutine(TitleScreenSequence());
    }

    private IEnumerator TitleScreenSequence()
    {
        yield return new WaitForSeconds(titleScreenSequenceTime);
        FinishedLoadingTitleScreenSequence = true;
    }

    /// <summary>Opens the store on the coins tab (or the chests tab).</summary>
    public void ShowCoinStore(string metricsSource, bool showCoinTab)
    {
        StoreDialog.Create(storeDialogPrefab, null, metricsSource, showCoinTab);
    }

    /// <summary>Marks the pregame dialog step of the first launch as done.</summary>
    public void ShowedPregameDialog()
    {
        showedPregameDialog = true;
    }

    /// <summary>Shows the promotion's interstitial as a dialog; nothing without a prefab.</summary>
    public void ShowInterstitial(Promotion promotion, GameObject interstitialPrefab)
    {
        GameObject dialog = DialogManager.Instance.ShowDialog(interstitialPrefab);
        if (dialog != null)
        {
            dialog.GetComponent<PromotionInterstitial>().Setup(promotion);
        }
    }
}
