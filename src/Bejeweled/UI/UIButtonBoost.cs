/*
 * Drives one boost button. It shows the boost's icon and quantity, a plus button when none are
 * owned or a badge otherwise, and three display modes with color and scale tweens. A click on an
 * affordable boost either invokes it at once or, if it needs board cells, toggles hammer mode and
 * reports selection through OnSelectionChanged when the mode changes. A click on an unaffordable
 * boost sends a crafting deeplink event instead. Inventory changes and network data loads refresh
 * the shown quantity.
 */
using System;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.View;
using UnityEngine;
using UnityEngine.UI;

namespace Bejeweled.Ui
{
    public class UIButtonBoost : MonoBehaviour
    {
        public Text QuantityLabel;
        public Image Icon;
        public Image NormalBackground;
        public Image SelectedBackground;
        public Image Badge;
        public GameObject PlusButton;

        /// <summary>
        /// Not serialized; the code that creates the button assigns it at runtime, and Start
        /// destroys the button if it is still null.
        /// </summary>
        [NonSerialized]
        public BoostDescription Boost;

        /// <summary>
        /// Scale used in GRAYED mode; SELECTED uses selectedScaleFactor and DEFAULT uses 1, all
        /// tweened over selectionTransitionTime.
        /// </summary>
        public float notSelectedScaleFactor;
        public float selectionTransitionTime;
        public float selectedScaleFactor;

        /// <summary>
        /// Raised with true when the board enters hammer mode after this button's click, and with
        /// false when it leaves it.
        /// </summary>
        public SelctionChangedDelegate OnSelectionChanged;

        private Image PlusButtonImage;

        public enum DisplayMode
        {
            DEFAULT,
            SELECTED,
            GRAYED
        }

        private void Start()
        {
            if (Boost != null)
            {
                Icon.sprite = Boost.SpriteSupplemental();

                // SetColors writes to this cached image, so it must be set before the
                // SetDisplayMode call below.
                PlusButtonImage = PlusButton.GetComponent<Image>();

                if (Boost.Passive)
                {
                    QuantityLabel.text = string.Empty;
                    Button btn = GetComponent<Button>();
                    // Passive boosts show no quantity and cannot be clicked.
                    btn.interactable = false;
                }
                else
                {
                    UpdateQuantity(Quantity());
                }

                SetDisplayMode(UIButtonBoost.DisplayMode.DEFAULT);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnEnable()
        {
            App.LocalPlayer.Profile.GetInventory().OnInventoryChanged += HandleOnInventoryChanged;
            App.Instance.EventManager.RegisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
            if (Boost != null)
            {
                // Boost can still be null when the button is first enabled; in that case Start
                // fills in the quantity. On later enables this catches changes missed while
                // disabled.
                HandleOnInventoryChanged(Boost, App.LocalPlayer.Profile.GetInventory().QuantityInInventory(Boost));
            }
        }

        private void OnDisable()
        {
            App.LocalPlayer.Profile.GetInventory().OnInventoryChanged -= HandleOnInventoryChanged;
            App.Instance.EventManager.UnregisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
        }

        private void HandleOnInventoryChanged(IInventoryItem inventoryType, int newQuantity)
        {
            // Only events for this button's own boost, matched by reference, change the label.
            if (inventoryType == Boost)
            {
                UpdateQuantity(newQuantity);
                // Pops the label to 115% size and eases it back to normal over 0.35 seconds.
                QuantityLabel.transform.localScale = 1.15f * Vector3.one;
                LeanTween.scale(QuantityLabel.rectTransform, Vector3.one, 0.35f).setEase(LeanTweenType.easeOutCubic);
            }
        }
        private void HandleNetworkDataLoadEvent(NetworkDataLoaded param)
        {
            HandleOnInventoryChanged(Boost, App.LocalPlayer.Profile.GetInventory().QuantityInInventory(Boost));
        }

        private void UpdateQuantity(int newQuantity)
        {
            QuantityLabel.text = string.Format("{0}", newQuantity);
            // A quantity of zero or less shows the plus button and hides the badge; one or more
            // does the reverse.
            if (newQuantity < 1)
            {
                PlusButton.SetActive(true);
                Badge.gameObject.SetActive(false);
            }
            else
            {
                PlusButton.SetActive(false);
                Badge.gameObject.SetActive(true);
            }
        }

        private void OnTouchControllerModeChange(BoardTouchControl.Mode newMode, BoostDescription pendingBoost)
        {
            bool boostSelected;

            // Hammer mode means this boost is selected. Any other mode deselects it and
            // unsubscribes, so each click's subscription is removed once the mode leaves hammer.
            if (newMode == BoardTouchControl.Mode.Hammer)
                boostSelected = true;
            else
            {
                boostSelected = false;
                BoardTouchControl.Instance.OnModeChange -= OnTouchControllerModeChange;
            }

            if (OnSelectionChanged != null)
            {
                OnSelectionChanged(this, boostSelected);
            }
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            Button btn = GetComponent<Button>();
            // A boost that cannot act on the current board is drawn GRAYED even when DEFAULT is
            // asked for; SELECTED and GRAYED pass through unchanged.
            if (!Boost.Effect().CanAct(View.ViewBoard.Instance, null) && (mode == UIButtonBoost.DisplayMode.DEFAULT))
                mode = UIButtonBoost.DisplayMode.GRAYED;

            switch (mode)
            {
                case UIButtonBoost.DisplayMode.DEFAULT:
                    SelectedBackground.gameObject.SetActive(false);
                    NormalBackground.gameObject.SetActive(true);
                    SetColors(Color.white);
                    SetScale(1, selectionTransitionTime);
                    btn.interactable = true;
                    break;
                case UIButtonBoost.DisplayMode.GRAYED:
                    SelectedBackground.gameObject.SetActive(false);
                    NormalBackground.gameObject.SetActive(true);
                    SetColors(Color.gray);
                    SetScale(notSelectedScaleFactor, selectionTransitionTime);
                    btn.interactable = false;
                    break;
                case UIButtonBoost.DisplayMode.SELECTED:
                    SelectedBackground.gameObject.SetActive(true);
                    NormalBackground.gameObject.SetActive(false);
                    SetColors(Color.white);
                    SetScale(selectedScaleFactor, selectionTransitionTime);
                    btn.interactable = true;
                    break;
            }
        }

        private void SetScale(float scaleFactor, float scaleTime)
        {
            // Tweens the button's RectTransform toward the uniform scale, e.g. selectedScaleFactor
            // 1.2 gives (1.2, 1.2, 1.2).
            LeanTween.scale(transform as RectTransform, Vector3.one * scaleFactor, scaleTime);
        }
        private void SetColors(Color color)
        {
            NormalBackground.color = color;
            PlusButtonImage.color = color;
            QuantityLabel.color = color;
            Icon.color = color;
            Badge.color = color;
        }

        public void OnClick()
        {
            // Clicks on passive boosts do nothing.
            if (!Boost.Passive)
            {
                if (App.LocalPlayer.Profile.GetInventory().CanSpendInventory(Boost))
                {
                    // Does this boost require cells?
                    if (Boost.Effect().ActiveCellsRequired() != 0)
                    {
                        // Subscribes before toggling, so the mode change that ToggleHammerMode
                        // causes reaches OnTouchControllerModeChange.
                        BoardTouchControl.Instance.OnModeChange += OnTouchControllerModeChange;
                        BoardTouchControl.Instance.ToggleHammerMode(Boost);
                        return;
                    }

                    // A boost that needs no cells is invoked immediately with no target cells.
                    View.ViewBoard.Instance.InvokeActiveBoost(Boost, null);
                }
                else
                {
                    // With nothing to spend, a crafting deeplink is sent for this boost, flagged
                    // as coming from the boost wheel.
                    CraftingDeeplink data = new CraftingDeeplink()
                    {
                        boostDescription = Boost,
                        fromBoostWheel = true
                    };
                    App.Instance.EventManager.SendEvent<CraftingDeeplink>(data);
                }
            }
        }

        private int Quantity()
        {
            return App.LocalPlayer.Profile.GetInventory().QuantityInInventory(Boost);
        }

        public delegate void SelctionChangedDelegate(UIButtonBoost boostButton, bool selected);
    }
}
