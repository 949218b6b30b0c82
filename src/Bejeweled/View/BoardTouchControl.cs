using Bejeweled.Content;
using UnityEngine;

namespace Bejeweled.View
{
    /// <summary>
    /// The player's touches on the board. In hammer mode the next touched cell the pending boost can
    /// act on receives it; disabled, touches are ignored.
    /// </summary>
    public class BoardTouchControl : MonoBehaviour
    {
        public enum Mode
        {
            Normal,
            Hammer
        }

        public delegate void ModeChangeDelegate(Mode newMode, BoostDescription pendingBoost);

        public event ModeChangeDelegate OnModeChange;

        private Mode mode = Mode.Normal;
        private BoostDescription pendingBoost;

        public static BoardTouchControl Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>Enters targeting for the boost, or leaves it when that boost is already pending.</summary>
        public void ToggleHammerMode(BoostDescription boost)
        {
            if (mode == Mode.Hammer && pendingBoost == boost)
            {
                SetMode(Mode.Normal, null);
            }
            else
            {
                SetMode(Mode.Hammer, boost);
            }
        }

        public void OnCellTouched(ViewCell cell)
        {
            if (!enabled || mode != Mode.Hammer)
            {
                return;
            }
            ViewCell[] cells = { cell };
            if (!pendingBoost.Effect().CanAct(ViewBoard.Instance, cells))
            {
                return;
            }
            ViewBoard.Instance.InvokeActiveBoost(pendingBoost, cells);
            SetMode(Mode.Normal, null);
        }

        private void SetMode(Mode newMode, BoostDescription boost)
        {
            mode = newMode;
            pendingBoost = boost;
            if (OnModeChange != null)
            {
                OnModeChange(newMode, boost);
            }
        }
    }
}
