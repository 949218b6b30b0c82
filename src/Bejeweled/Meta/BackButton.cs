using UnityEngine;

namespace Bejeweled.Meta
{
    /// <summary>
    /// While enabled, the device back key closes the top dialog.
    /// </summary>
    public class BackButton : MonoBehaviour
    {
        void OnGUI()
        {
            Event e = Event.current;
            if (e.isKey && e.keyCode == KeyCode.Escape && DialogManager.Instance != null)
            {
                DialogManager.Instance.CloseTopDialog();
            }
        }
    }
}
