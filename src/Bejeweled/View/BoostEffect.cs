using UnityEngine;

namespace Bejeweled.View
{
    /// <summary>
    /// What a boost does to the board. Cells of null ask whether it can act on the board at all.
    /// </summary>
    public abstract class BoostEffect : ScriptableObject
    {
        /// <summary>0: the effect fires at once; otherwise the player picks that many cells.</summary>
        public abstract int ActiveCellsRequired();

        public abstract bool CanAct(ViewBoard board, ViewCell[] cells);

        public abstract void InvokeActive(ViewBoard board, ViewCell[] cells);
    }
}
