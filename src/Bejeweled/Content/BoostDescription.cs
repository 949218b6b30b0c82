using Bejeweled.View;
using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// A boost the player holds in the inventory. Passive boosts act by themselves; the others are
    /// used from the boost buttons and run their effect.
    /// </summary>
    public class BoostDescription : InventoryItem
    {
        public bool Passive;
        public Sprite _SpriteSupplemental;
        public BoostEffect _Effect;

        public Sprite SpriteSupplemental()
        {
            return _SpriteSupplemental;
        }

        public BoostEffect Effect()
        {
            return _Effect;
        }
    }
}
