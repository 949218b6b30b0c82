using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The live hub dialog: pages side by side in a scroll view, one nav button per page. It starts
/// at InitialPage and scrolls to the page asked for.
/// </summary>
public class LiveHub : Dialog
{
    [SerializeField] private LiveHubPage[] pages;
    [SerializeField] private LiveHubNavButton[] navButtons;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private int scrollFrames = 10;

    public event Action OnClosed;

    /// <summary>Read in Start, so it may be set after the dialog is shown.</summary>
    public int InitialPage { get; set; }

    private void Start()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].Initialize(this);
        }
        for (int i = 0; i < navButtons.Length; i++)
        {
            navButtons[i].Initialize(this, i);
        }
        GotoPage(InitialPage, true);
    }

    /// <summary>
    /// Activates the page and its nav button; the scroll moves at once when instant, otherwise over
    /// a few frames with the nav buttons blocked.
    /// </summary>
    public void GotoPage(int pageIndex, bool instant)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetAsActive(i == pageIndex);
            pages[i].OnPageChange(i == pageIndex);
        }
        for (int i = 0; i < navButtons.Length; i++)
        {
            navButtons[i].SetAsActiveNav(i == pageIndex);
        }

        float target = pages.Length > 1 ? (float)pageIndex / (pages.Length - 1) : 0f;
        StopAllCoroutines();
        if (instant)
        {
            scrollRect.horizontalNormalizedPosition = target;
            SetNavigation(true);
        }
        else
        {
            StartCoroutine(ScrollTo(target));
        }
    }

    public void OnBackButtonPress()
    {
        Close();
    }

    public override void OnCloseClick()
    {
        Close();
    }

    public new void Close()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].OnClose();
        }
        base.Close();
        if (OnClosed != null)
        {
            OnClosed();
        }
    }

    private IEnumerator ScrollTo(float target)
    {
        SetNavigation(false);
        float start = scrollRect.horizontalNormalizedPosition;
        for (int frame = 1; frame <= scrollFrames; frame++)
        {
            yield return null;
            scrollRect.horizontalNormalizedPosition = start + (target - start) * frame / scrollFrames;
        }
        SetNavigation(true);
    }

    private void SetNavigation(bool active)
    {
        for (int i = 0; i < navButtons.Length; i++)
        {
            navButtons[i].SetActiveNavigation(active);
        }
    }
}
