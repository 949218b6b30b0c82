/*
 * Passes a parameterless OnClick message on to OnClickCallback subscribers, and does nothing when
 * there are none.
 */
using UnityEngine;
using LanroNix.Audio;
using Bejeweled.impl;
using Bejeweled.View;

public class UIButtonDelegate : MonoBehaviour
{
    public event OnClickDelegate OnClickCallback;

    void OnClick()
    {
        if (OnClickCallback != null)
        {
            OnClickCallback();
        }
    }

    public delegate void OnClickDelegate();
}
