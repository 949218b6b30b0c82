using System;
using System.Collections;
using UnityEngine;

public static class DelayActionExtensions
{
    /// <summary>Runs action on owner after the given seconds (stopped with owner's coroutines).</summary>
    public static Coroutine DelayAction(this MonoBehaviour owner, float seconds, Action action)
    {
        return owner.StartCoroutine(Delay(seconds, action));
    }

    private static IEnumerator Delay(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
