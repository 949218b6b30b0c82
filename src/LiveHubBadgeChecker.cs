using System;
using UnityEngine;

/// <summary>
/// Tells whether one live hub page has something new; sits on the widget in page order.
/// </summary>
public abstract class LiveHubBadgeChecker : MonoBehaviour
{
    public event Action OnBadgeUpdate;

    public abstract bool CheckBadge();

    protected void RaiseBadgeUpdate()
    {
        if (OnBadgeUpdate != null)
        {
            OnBadgeUpdate();
        }
    }
}
