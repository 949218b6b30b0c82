using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows dialogs on top of each other under its own object and keeps the open ones; dialogs that
/// destroy themselves drop out of the list.
/// </summary>
public class DialogManager : MonoBehaviour
{
    [SerializeField] private GameObject genericErrorDialogPrefab;

    private readonly List<GameObject> dialogs = new List<GameObject>();

    public static DialogManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Instantiates the prefab, active, as the last child of parent (or of the dialog root) and
    /// returns it; its Awake has run, its Start runs on the next frame. Null for a null prefab.
    /// </summary>
    public GameObject ShowDialog(GameObject prefab, Transform parent = null)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject dialog = Instantiate(prefab);
        dialog.transform.SetParent(parent != null ? parent : transform, false);
        dialog.transform.SetAsLastSibling();
        dialog.SetActive(true);
        dialogs.RemoveAll(d => d == null);
        dialogs.Add(dialog);
        return dialog;
    }

    public void CloseAllDialogs()
    {
        foreach (GameObject dialog in dialogs)
        {
            Destroy(dialog);
        }
        dialogs.Clear();
    }

    /// <summary>
    /// The generic error pop-up: the second button is hidden when its text is empty, and
    /// onClose runs when either button closes it.
    /// </summary>
    public GameObject ShowGenericErrorDialog(string title, string message, string button1Text, string button2Text, Action onClose)
    {
        GameObject dialog = ShowDialog(genericErrorDialogPrefab);
        if (dialog != null)
        {
            dialog.GetComponent<GenericErrorDialog>().Initialize(title, message, button1Text, button2Text, onClose);
        }
        return dialog;
    }

    /// <summary>Closes the most recently shown dialog that is still open, as its close button would.</summary>
    internal void CloseTopDialog()
    {
        dialogs.RemoveAll(d => d == null);
        if (dialogs.Count == 0)
        {
            return;
        }
        GameObject top = dialogs[dialogs.Count - 1];
        Dialog dialog = top.GetComponent<Dialog>();
        if (dialog != null)
        {
            dialog.OnCloseClick();
        }
        else
        {
            Destroy(top);
        }
    }
}
