/*
 * Sells a charm chest as a store cell. On Start, the offer key becomes a chest color and rarity, a
 * chest object is created against the icon's transform, and the info text gets the rarity name and
 * the loot-table size. Buying checks only that charm downloads have not failed, then calls the
 * profile's purchase directly, without network checks or an in-progress dialog. On success, a
 * reward is drawn from the chest's loot table, shown in a reward-moment dialog and awarded. The
 * chest is then rebuilt so the cell can sell again. Two public methods show and hide the info
 * panel with a dark overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled.Events;
using Bejeweled.Content;
using Bejeweled;
using Bejeweled.Platform;
using UnityEngine.SceneManagement;
using TMPro;

public class StoreChestCell : StoreCell
{
    public GameObject rewardMomentPrefab;
    public GameObject treasureChestPrefab;
    public TextMeshProUGUI emojiInfoText;
    public GameObject darkOverlay;
    /// <summary>
    /// Set by StoreChestsPage to the slot index right after Create.
    /// </summary>
    public int chestNumber;
    
    /// <summary>
    /// Rebuilt by every CreateChest; ShowPrizeRewardDialog reads its color and rarity to find the
    /// loot table.
    /// </summary>
    private TreasureChestSpawner.TreasureChestInstance chestInstance;
    private SurpriseLootDescription pendingLoot;
    private TreasureChest treasureChest;
    private CharmRewardChest chest;
    private int rarity;
    
    /// <summary>
    /// Runs after Create has set offer, because Create assigns it right after Instantiate, before
    /// Unity calls Start.
    /// </summary>
    void Start()
    {
        CreateChest();
    }

    /// <summary>
    /// KeyToChest has to run first because it fills chest and rarity. rarity is then an index into
    /// both rarityStringIDs and the color's lootTables, so an out-of-range value throws there.
    /// {TOTAL} is the number of entries in that loot table.
    /// </summary>
    private void CreateChest()
    {
        chestInstance = new TreasureChestSpawner.TreasureChestInstance();
        KeyToChest(this.offer.Key());
        chestInstance.chestDescription = this.chest;
        chestInstance.rarity = this.rarity;
        chestInstance.inInventory = false;
        chestInstance.fueChest = false;
        chestInstance.inStore = true;

        Dictionary<string, string> args = new Dictionary<string, string>();
        args["{RARITY}"] = App.Localizer.GetLocalizedString(TreasureChestSpawner.TreasureChestInstance.rarityStringIDs[rarity], null);
        args["{TOTAL}"] = chestInstance.chestDescription.chestColor.lootTables[chestInstance.rarity].SurpriseLootTable.Count.ToString();

        if (emojiInfoText != null)
        {
            App.Localizer.UpdateTextWithLocalizedString(emojiInfoText, "EmojiChestInfo", args);
        }

        // The icon's fill is zeroed, and the chest object is initialised with the icon's
        // transform.
        ItemIcon.fillAmount = 0;
        var chestObject = Instantiate(treasureChestPrefab);
        treasureChest = chestObject.GetComponent<TreasureChest>();
        treasureChest.Initialize(chestInstance, ItemIcon.transform, null);
    }

    /// <summary>
    /// The key is split on underscores; the second part names the color and the third is parsed as
    /// rarity. For chest_blue_1_base, the color is looked up as blue and rarity is 1. A key with
    /// fewer than three parts falls back to the first color at rarity 0. A non-numeric third part
    /// makes Int32.Parse throw.
    /// </summary>
    private void KeyToChest(string keyString)
    {
        char[] delimiter = { '_' };
        string[] words;
        words = keyString.Split(delimiter);
        if (words.Length < 3)
        {
            chest = CharmChestList.instance.GetChestForColor(CharmColorList.instance.Items[0]);
            rarity = 0;
            return;
        }

        CharmColor color = CharmColorList.instance.GetCharmColor(words[1]);
        chest = CharmChestList.instance.GetChestForColor(color);
        rarity = System.Int32.Parse(words[2]);
    }

    private void ConfigureForUpsellType(StoreItem.UpsellType upsellType)
    {
        if (upsellType == StoreItem.UpsellType.None) //Normal item
        {
            NormalBackground.SetActive(true);
            PromotionBackground.SetActive(false);
            UpsellBadge.gameObject.SetActive(false);
            UpsellText.gameObject.SetActive(false);
        }
        else //Upsell item
        {
            NormalBackground.SetActive(false);
            PromotionBackground.SetActive(true);
            UpsellBadge.gameObject.SetActive(true);
            UpsellText.gameObject.SetActive(true);

            int numUpsellConfigurations = UpsellConfigurations.Count;
            for (int i = 0; i < numUpsellConfigurations; i++)
            {
                if (UpsellConfigurations[i].upsellType == upsellType)
                {
                    UpsellBadge.sprite = UpsellConfigurations[i].upsellBadgeSprite;
                    UpsellText.text = App.Localizer.GetLocalizedString(UpsellConfigurations[i].upsellTextID);

                    return;
                }
            }
        }
    }

    private void OnDialogResultDelegate(StoreConfirmationDialog.Result result)
    {
        if (result != StoreConfirmationDialog.Result.Retry && InProgressDialog != null)
        {
            GameObject.Destroy(InProgressDialog);
            InProgressDialog = null;
        }
        if (OnConfirmation != null)
        {
            OnConfirmation(result);
        }
    }

    /// <summary>
    /// The reward is drawn and awarded before the Success dialog opens; that dialog gets a null
    /// prefab and no purchase callbacks.
    /// </summary>
    private void OnOfferSuccessful(IOffer offer)
    {
        if (OnSuccess != null)
        {
            OnSuccess(offer);
        }

        ShowPrizeRewardDialog();

        StoreConfirmationDialog.Create(null, StoreConfirmationDialog.Type.Success,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), offer, null, null, null);
    }

    /// <summary>
    /// Same mapping as the base cell, except that 20001 is not listed here and so gives
    /// FailedWithGeneralError.
    /// </summary>
    private void OnOfferFailed(IOffer offer, int code)
    {
        if (OnCancelled != null)
        {
            OnCancelled(offer, code);
        }
        StoreConfirmationDialog.Type type = StoreConfirmationDialog.Type.FailedWithGeneralError;
        switch (code)
        {
            case 666:
                type = StoreConfirmationDialog.Type.FailedWithAlreadyClaimed;
                break;
            case 20003:
                type = StoreConfirmationDialog.Type.FailedWithUserCancellation;
                break;
            case 100:
                type = StoreConfirmationDialog.Type.FailedWithInternalError;
                break;
            case 20000:
                type = StoreConfirmationDialog.Type.FailedWithNoGoogleAccount;
                break;
            case 0:
                type = StoreConfirmationDialog.Type.FailedWithInsufficientCoins;
                break;
            default:
                break;
        }
        StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, type,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), offer, this.OnOfferSuccessful, this.OnOfferFailed, this.OnOfferDeferred);
    }

    private void OnOfferDeferred(IOffer offer)
    {
        if (OnDeferred != null)
        {
            OnDeferred(offer);
        }

        StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, StoreConfirmationDialog.Type.PurchaseDeferred,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), null, null, null, null);
    }

    /// <summary>
    /// Subtype2 is always "Chest" and ignores SubtypeOverride.
    /// </summary>
    public override void HandleBuyButtonClicked()
    {
        App.Instance.EventManager.SendEvent<Bejeweled.Events.UIBehavior>(new Bejeweled.Events.UIBehavior
        {
            Source = this.sourceForMetrics,
            Subtype = "Store",
            Subtype2 = "Chest",
            EventType = "Purchase " + offer.Name() + " / " + offer.CostString()
        });

        // Let's prevent chest purchasing if something has gone wrong with Charm's downloadadble asset bundles
        if (CharmWidget.GetAllCharmsDownloadFailure())
        {
            // The purchase is stopped before it starts, with a generic error dialog and a continue
            // button.
            ILocalizer localizer = App.Localizer;
            DialogManager.Instance.ShowGenericErrorDialog(
                localizer.GetLocalizedString("AssetBundleStandardErrorTitle", null),
                localizer.GetLocalizedString("AssetBundleStandardErrorMessage", null),
                localizer.GetLocalizedString("ButtonContinue", null), string.Empty, null);

            return;
        }

        App.LocalPlayer.Profile.PurchaseOffer(offer, this.OnOfferSuccessful, this.OnOfferFailed, this.OnOfferDeferred);
    }

    /// <summary>
    /// The loot table is picked by the current chest's color and rarity, and ChooseReward(false)
    /// draws one item. The reward dialog is loaded with that item and the current chest object. The
    /// item is expected to be a CharmDescription and is awarded once as a purchased-chest charm.
    /// </summary>
    private void ShowPrizeRewardDialog()
    {
        GameObject model = DialogManager.Instance.ShowDialog(rewardMomentPrefab, null);
        CharmPrizeReward prize = model.GetComponent<CharmPrizeReward>();

        //find loot
        SurpriseLootTableDescription loot = chestInstance.chestDescription.chestColor.lootTables[chestInstance.rarity];
        pendingLoot = loot.ChooseReward(false);

        prize.Load(pendingLoot, treasureChest);

        //give loot
        CharmDescription item = pendingLoot.LootItem as CharmDescription;
        item.AwardThisCharm(1, CharmAwarded.Type.PurchasedChest);

        //Topup
        CreateChest();
    }

    /// <summary>
    /// Turns on the info text's parent panel and the overlay. Moving the cell to the last sibling
    /// draws it above the other cells in its parent.
    /// </summary>
    public void ActivateEmojiInfo()
    {
        emojiInfoText.transform.parent.gameObject.SetActive(true);
        darkOverlay.SetActive(true);
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Hides the panel and overlay but keeps the cell's sibling order.
    /// </summary>
    public void DeactivateEmojiInfo()
    {
        emojiInfoText.transform.parent.gameObject.SetActive(false);
        darkOverlay.SetActive(false);
    }
}
