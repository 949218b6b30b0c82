using Bejeweled;
using Bejeweled.Content;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the player's balance of one currency. A purchase freezes the shown balance until its
/// outcome is shown; enabling the widget again always shows the live balance.
/// </summary>
public class CurrencyWidget : MonoBehaviour
{
    [SerializeField] private InventoryItem currency;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private Animator collectAnimator;

    private bool updatesDisabled;

    /// <summary>
    /// The widget enabled most recently (it may have been disabled since).
    /// </summary>
    public static CurrencyWidget LastInstance { get; private set; }

    void OnEnable()
    {
        LastInstance = this;
        updatesDisabled = false;
        App.LocalPlayer.Profile.GetInventory().OnInventoryChanged += HandleInventoryChanged;
        ShowBalance();
    }

    void OnDisable()
    {
        App.LocalPlayer.Profile.GetInventory().OnInventoryChanged -= HandleInventoryChanged;
    }

    public void DisableUpdates(bool disable)
    {
        updatesDisabled = disable;
        if (!disable)
        {
            ShowBalance();
        }
    }

    /// <summary>
    /// Plays the coins arriving and shows the new balance.
    /// </summary>
    public void PlayCollectAnimation()
    {
        if (collectAnimator != null)
        {
            collectAnimator.SetTrigger("Collect");
        }
        DisableUpdates(false);
    }

    private void HandleInventoryChanged(IInventoryItem item, int newQuantity)
    {
        if (item == currency && !updatesDisabled)
        {
            ShowBalance();
        }
    }

    private void ShowBalance()
    {
        amountText.text = App.Localizer.FormatNumber(App.LocalPlayer.Profile.GetInventory().QuantityInInventory(currency));
    }
}
