#region Using Declarations
using Bejeweled;
using Bejeweled.Content;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#endregion

public sealed class PromotionTokenCounter : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI counterLabel;
    [SerializeField] private Image counterImage;

    private int counterValue;
    private int displayTotal;

    public void Awake() {
        // The counter and icon only show when some other code has subscribed to the static
        // providers.
        if (GetPromotionCounter != null && counterLabel != null) {
            IPlayerProfile profile = App.LocalPlayer.Profile;
            IPlayerStats stats = profile.GetStats();
            StatDescription target = GetPromotionCounter();
            counterValue = stats.Value(target);

            var metaGame = (Bejeweled.Meta.Metagame)App.LocalPlayer.Metagame;

            // check for double stars here, if we just beat a level and 2 stars are awarded, we need to discard the most recent stat event before we display the persisted stat count
            if (metaGame.justWon && metaGame.latestWinStars == 2) {
                counterValue = counterValue - 1;
            }

            App.Localizer.UpdateTextWithString(counterLabel, counterValue.ToString());
        }

        if (GetPromotionIcon != null && counterImage != null) {
            counterImage.sprite = GetPromotionIcon();
        }
    }

    //show number like 10 * 2 x
    public void ShowMultiplier(int multiplier) {
        // The displayed total comes from counterValue each time, so repeated calls do not stack: 5
        // with multiplier 2 always shows 10.
        displayTotal = counterValue * multiplier;
        App.Localizer.UpdateTextWithString(counterLabel, displayTotal.ToString());
    }

    //Delegate events for text and image of dialogs
    public static event GetPromotionCounterDelegate GetPromotionCounter;
    public delegate StatDescription GetPromotionCounterDelegate();


    public static event GetPromotionIconDelegate GetPromotionIcon;
    public delegate Sprite GetPromotionIconDelegate();
}
