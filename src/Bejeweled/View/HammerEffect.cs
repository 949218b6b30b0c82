/*
 * Boost effect that takes one picked cell and clears its gem.
 */
namespace Bejeweled.View
{
    /// <summary>Smashes the gem in the cell the player picks.</summary>
    public class HammerEffect : BoostEffect
    {
        public override int ActiveCellsRequired()
        {
            return 1;
        }

        public override bool CanAct(ViewBoard board, ViewCell[] cells)
        {
            if (board == null)
            {
                return false;
            }
            // With no selection, the hammer is usable while any cell on the board has a gem. With
            // a selection, exactly one cell is required, and it must hold a gem.
            if (cells == null)
            {
                return System.Array.Exists(board.Cells(), cell => cell.HasGem());
            }
            return cells.Length == 1 && cells[0].HasGem();
        }

        public override void InvokeActive(ViewBoard board, ViewCell[] cells)
        {
            foreach (ViewCell cell in cells)
            {
                cell.Gem = null;
            }
        }
    }
}
