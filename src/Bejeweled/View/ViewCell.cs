using UnityEngine;
using UnityEngine.EventSystems;

namespace Bejeweled.View
{
    /// <summary>One cell of the board and the gem in it (none when empty); a touch goes to the board's touch control.</summary>
    public class ViewCell : MonoBehaviour, IPointerClickHandler
    {
        public const string Butterfly = "Butterfly";

        public string Gem;

        public bool HasGem()
        {
            return !string.IsNullOrEmpty(Gem);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            BoardTouchControl.Instance.OnCellTouched(this);
        }
    }
}
