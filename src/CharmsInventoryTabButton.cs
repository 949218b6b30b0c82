/*
 * Switches a tab between its on and off objects; each tab carries a charm color.
 */
using UnityEngine;

public class CharmsInventoryTabButton : MonoBehaviour
{

    public GameObject OnObject;
    public GameObject OffObject;

    public CharmColor Color;
    
    private bool active;

    /// <summary>
    /// Skips unchanged states; since active starts false, an initial SetActive(false) leaves both
    /// objects as authored.
    /// </summary>
    public void SetActive(bool on)
    {
        if (active != on)
        {
            active = on;
            OnObject.SetActive(active);
            OffObject.SetActive(!active);
        }
    }
}
