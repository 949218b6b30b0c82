using System;
using Bejeweled.Content;
using UnityEngine;

namespace Bejeweled.View
{
    /// <summary>
    /// The board of the level being played: its cells, the player's control over it and the boosts
    /// used on it.
    /// </summary>
    public class ViewBoard : MonoBehaviour
    {
        private static ViewBoard instance;

        /// <summary>Raised true while a boost acts on the board and false when it is done.</summary>
        public static event Action<bool> BoostActiveEvent;

        static ViewBoard()
        {
            EngineLoop.Resetting += () => BoostActiveEvent = null;
        }

        /// <summary>The live board; logs when there is none.</summary>
        public static ViewBoard Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogWarning("There is no board outside a level");
                }
                return instance;
            }
        }

        public static ViewBoard InstanceOrNull
        {
            get { return instance; }
        }

        /// <summary>The level the board plays, the navigator's current level when the board was built.</summary>
        public LevelDescription TheLevelDescription { get; private set; }

        void Awake()
        {
            instance = this;
            TheLevelDescription = App.SceneNavigator.CurrentLevel;
        }

        /// <summary>The listeners of this board's boosts go with it.</summary>
        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                BoostActiveEvent = null;
            }
        }

        public ViewCell[] Cells()
        {
            return GetComponentsInChildren<ViewCell>();
        }

        public void DisableControl()
        {
            BoardTouchControl.Instance.enabled = false;
        }

        public void EnableControl()
        {
            BoardTouchControl.Instance.enabled = true;
        }

        /// <summary>Spends one of the boost and runs its effect on the cells.</summary>
        public void InvokeActiveBoost(BoostDescription boost, ViewCell[] cells)
        {
            App.LocalPlayer.Profile.GetInventory().SpendInventory(boost, 1, boost.Key());
            if (BoostActiveEvent != null)
            {
                BoostActiveEvent(true);
            }
            boost.Effect().InvokeActive(this, cells);
            if (BoostActiveEvent != null)
            {
                BoostActiveEvent(false);
            }
        }
    }
}
