/*
 * Fills an error dialog's labels from Initialize, hiding the second button when its label is null
 * or empty, and runs the given close callback when the dialog closes.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The error pop-up of DialogManager.ShowGenericErrorDialog: a title, a message and one or two
/// buttons that close it.
/// </summary>
public class GenericErrorDialog : Dialog
{
    /// <summary>
    /// Assigned in the inspector; Initialize uses all five.
    /// </summary>
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private TextMeshProUGUI button1Text;
    [SerializeField] private TextMeshProUGUI button2Text;
    [SerializeField] private GameObject button2;

    private Action onClose;

    public void Initialize(string title, string message, string button1Label, string button2Label, Action onClose)
    {
        titleText.text = title;
        messageText.text = message;
        button1Text.text = button1Label;
        button2Text.text = button2Label;
        button2.SetActive(!string.IsNullOrEmpty(button2Label));
        this.onClose = onClose;
    }

    /// <summary>
    /// The callback runs at most once per Initialize, because it is cleared after it runs and
    /// before the base close.
    /// </summary>
    protected override void Close()
    {
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }
        base.Close();
    }
}
