/*
 * Boost effect that needs no picked cells and clears every butterfly gem from the board.
 */
namespace Bejeweled.View
{
    /// <summary>Pulls every butterfly off the board before it can escape.</summary>
    public class ButterflyMagnetEffect : BoostEffect
    {
        public override int ActiveCellsRequired()
        {
            return 0;
        }

        public override bool CanAct(ViewBoard board, ViewCell[] cells)
        {
            // Usable only when a board exists and at least one of its cells holds the butterfly
            // gem; the cells argument is ignored.
            return board != null && System.Array.Exists(board.Cells(), cell => cell.Gem == ViewCell.Butterfly);
        }

        public override void InvokeActive(ViewBoard board, ViewCell[] cells)
        {
            foreach (ViewCell cell in board.Cells())
            {
                if (cell.Gem == ViewCell.Butterfly)
                {
                    cell.Gem = null;
                }
            }
        }
    }
}
