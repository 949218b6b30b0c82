/*
 * Shows the time left on the free chicken treat temporal item, refreshed once per second by a
 * coroutine while enabled. The text is blank once no time remains.
 */
using Bejeweled;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TemporalItemText : MonoBehaviour
{
    public TextMeshProUGUI timerText;
    private IPlayerTemporals _playerTemporals;

    private void OnEnable()
    {
        _playerTemporals = App.Instance.LocalPlayer.Profile.GetTemporals();
        // Stopping first ensures that re-enabling never leaves two refresh loops running.
        StopAllCoroutines();
        StartCoroutine(RefreshTimer());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator RefreshTimer()
    {
        while (gameObject != null && enabled)
        {
            var timeLeft = _playerTemporals.TimeRemaining(TemporalItems.FreeChickenTreat);
            // Zero or negative time left clears the text instead of showing a countdown.
            timerText.text = timeLeft.TotalSeconds > 0 ? String.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds) : string.Empty;
            yield return new WaitForSeconds(1f);
        }
    }
}
