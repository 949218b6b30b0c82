// Stands in for the LeanTween tweening library: scale tweens over the engine's simulated time.
using UnityEngine;

public static class LeanTween
{
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return new LTDescr(rectTrans, to, time);
    }
}
