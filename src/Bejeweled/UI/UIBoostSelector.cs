/*
 * Builds a grid of buttons, one per non-passive boost the player has unlocked, each cloned from a
 * template. The grid is rebuilt when the component is re-enabled, when network data loads and when
 * a profile-reset event arrives. An inventory change adds a button for that boost if it has become
 * unlocked. The class also manages display modes across the buttons: selecting one grays the rest,
 * and the board's boost-active event grays or restores them all.
 */
using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.View;
using UnityEngine;
using UnityEngine.UI;

namespace Bejeweled.Ui
{
    public class UIBoostSelector : MonoBehaviour
    {
        public GameObject BoostIconTemplate;
        public LayoutGroup Grid;

        private bool isInitialized = false;

        private List<UIButtonBoost> boostButtonList;

        private void Start()
        {
            // OnEnable runs before Start, and the list is still null then. So the first enable
            // skips the rebuild, and this call does the first build.
            boostButtonList = new List<UIButtonBoost>();

            InitializeBoosts();

            // Subscribed here and removed in OnDestroy, so it survives disabling, unlike the
            // inventory and event-manager listeners tied to enable and disable.
            ViewBoard.BoostActiveEvent += OnBoostActiveEvent;
        }

        private void InitializeBoosts()
        {
            // A rebuild destroys and forgets every existing button first, so repeated calls never
            // stack duplicates in the grid.
            if (boostButtonList != null && boostButtonList.Count > 0)
            {
                foreach (UIButtonBoost btn in boostButtonList)
                {
                    Destroy(btn.gameObject);
                }
                boostButtonList.Clear();
            }

            foreach (BoostDescription boost in Boosts.All.AllItems)
            {
                // Passive boosts never get a button in this grid.
                if (boost.Passive)
                {
                    continue;
                }

                CreateBoostIfNonExistant(boost);
            }
        }

        private void OnDestroy()
        {
            ViewBoard.BoostActiveEvent -= OnBoostActiveEvent;
        }

        private void OnDisable()
        {
            App.LocalPlayer.Profile.GetInventory().OnInventoryChanged -= HandleOnInventoryChanged;
            App.Instance.EventManager.UnregisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
            App.Instance.EventManager.UnregisterListenerForEvent<ResetPlayerProfileCheat>(HandleResetPlayerProfileCheatEvent);
        }

        private void OnEnable()
        {
            if(boostButtonList != null)
            {
                InitializeBoosts();
            }

            App.LocalPlayer.Profile.GetInventory().OnInventoryChanged += HandleOnInventoryChanged;
            App.Instance.EventManager.RegisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
            App.Instance.EventManager.RegisterListenerForEvent<ResetPlayerProfileCheat>(HandleResetPlayerProfileCheatEvent);
        }

        private void HandleResetPlayerProfileCheatEvent(ResetPlayerProfileCheat eventData)
        {
            InitializeBoosts();
        }

        private void HandleOnInventoryChanged(IInventoryItem inventoryType, int newQuanity)
        {
            foreach (BoostDescription boost in Boosts.All.AllItems)
            {
                IInventoryItem temp = boost;
                // Compares references, so only the boost whose inventory entry changed is
                // considered.
                if (temp != inventoryType)
                {
                    continue;
                }
                // Existing buttons are left alone here; each button refreshes its own quantity
                // from the same inventory event.
                CreateBoostIfNonExistant(boost);
            }
        }

        private void HandleNetworkDataLoadEvent(NetworkDataLoaded param)
        {
            InitializeBoosts();
        }

        private void CreateBoostIfNonExistant(BoostDescription boost)
        {
            // Locked boosts get no button. An unlocked boost already shown is skipped; destroyed
            // buttons compare equal to null under Unity's equality and are ignored.
            if (App.LocalPlayer.Profile.GetInventory().IsUnlocked(boost))
            {
                foreach (UIButtonBoost btn in boostButtonList)
                {
                    if (btn != null && btn.Boost == boost)
                    {
                        return;
                    }
                }
                CreateBoost(boost);
            }
        }
        private void CreateBoost(BoostDescription boost)
        {
            GameObject boostIconGameObject = Instantiate<GameObject>(BoostIconTemplate);
            if (boostIconGameObject != null)
            {
                boostIconGameObject.SetActive(true);
                // After reparenting, local position and scale are reset, so the icon sits at the
                // grid's origin with unit scale and the layout group places it.
                boostIconGameObject.transform.SetParent(Grid.transform);
                boostIconGameObject.transform.localPosition = Vector3.zero;
                boostIconGameObject.transform.localScale = Vector3.one;
            }

            UIButtonBoost boostButton = boostIconGameObject.GetComponent<UIButtonBoost>();
            if (boostButton != null)
            {
                boostButton.Boost = boost;
                boostButton.OnSelectionChanged += OnBoostSelectionChanged;
                // Only clones carrying a UIButtonBoost are tracked, hooked to selection changes
                // and reached by later mode changes.
                boostButtonList.Add(boostButton);
            }             
        }

        void OnBoostActiveEvent(bool boostActive)
        {
            // While a boost is active every button is grayed. Afterwards all return to DEFAULT,
            // though SetDisplayMode still grays any boost that cannot act on the board.
            UIButtonBoost.DisplayMode mode = boostActive ? UIButtonBoost.DisplayMode.GRAYED : UIButtonBoost.DisplayMode.DEFAULT;

            foreach (UIButtonBoost boostButton in boostButtonList)
            {
                boostButton.SetDisplayMode(mode);
            }
        }

        private void OnBoostSelectionChanged(UIButtonBoost boostButton, bool selected)
        {
            // On selection, the chosen button becomes SELECTED and every other one GRAYED. On
            // deselection, all buttons return to DEFAULT.
            foreach (UIButtonBoost btn in boostButtonList)
            {
                if (selected)
                {
                    if (btn != boostButton)
                    {
                        btn.SetDisplayMode(UIButtonBoost.DisplayMode.GRAYED);
                    }
                    else
                    {
                        btn.SetDisplayMode(UIButtonBoost.DisplayMode.SELECTED);
                    }
                }
                else
                {
                    btn.SetDisplayMode(UIButtonBoost.DisplayMode.DEFAULT);
                }
            }
        }

        /// <summary>
        /// Returns the object of the first button whose Boost matches by reference, or null if none
        /// does.
        /// </summary>
        public GameObject GetButtonObjectForBoost(BoostDescription boost)
        {
            foreach(UIButtonBoost boostButton in boostButtonList)
            {
                if (boostButton.Boost == boost)
                {
                    return boostButton.gameObject;
                }
            }
            return null;
        }
    }
}
