// Stands in for LeanTween's LTDescr: one running scale tween, stepped by the engine each frame until done or its target is destroyed.
using UnityEngine;

public class LTDescr
{
    private readonly RectTransform target;
    private readonly Vector3 to;
    private readonly float time;
    private LeanTweenType easeType = LeanTweenType.linear;
    private Vector3 from;
    private float passed;
    private bool started;

    internal LTDescr(RectTransform target, Vector3 to, float time)
    {
        this.target = target;
        this.to = to;
        this.time = time;
        EngineLoop.AddTween(Step);
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    private bool Step(float dt)
    {
        if (target == null)
        {
            return false;
        }
        // Like LeanTween, the start value is read on the first update.
        if (!started)
        {
            from = target.localScale;
            started = true;
        }
        passed += dt;
        float ratio = time > 0f && passed < time ? passed / time : 1f;
        target.localScale = from + (to - from) * Ease(ratio);
        return ratio < 1f;
    }

    private float Ease(float t)
    {
        switch (easeType)
        {
            case LeanTweenType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            default:
                return t;
        }
    }
}
