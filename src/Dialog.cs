using UnityEngine;

/// <summary>
/// Base of the dialogs shown through DialogManager. It declares no Awake, Start or OnDestroy, so
/// that the dialogs' own are the ones the engine calls.
/// </summary>
public class Dialog : MonoBehaviour
{
    protected virtual void Close()
    {
        Destroy(gameObject);
    }

    public virtual void OnCloseClick()
    {
        Close();
    }
}
