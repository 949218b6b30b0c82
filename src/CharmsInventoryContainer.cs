/*
 * Raises OnContainerEnabled each time the object becomes enabled, if anything listens.
 */
using System;
using UnityEngine;

public class CharmsInventoryContainer : MonoBehaviour
{

    public event Action OnContainerEnabled;

    private void OnEnable()
    {
        if (OnContainerEnabled != null)
        {
            OnContainerEnabled();
        }
    }
}
