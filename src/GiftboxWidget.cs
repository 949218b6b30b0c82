/*
 * Plays named states on the giftbox animator for idle, open and ready-to-collect, and can stop its
 * sparkle particles. Each enable plays idle, so re-enabling the box resets its animation.
 */
using UnityEngine;

public class GiftboxWidget : MonoBehaviour 
{
    [SerializeField] private ParticleSystem sparkles = null;
    [SerializeField] private Animator giftboxAnimator;

    private const string readyToCollectAnimName = "GiftBox_Llama_Collect";
    private const string idleAnimName = "GiftBox_Llama_Idle";
    private const string openAnimName = "GiftBox_Llama_Open";

    public void StopParticles() 
    {
        sparkles.Stop();
    }

    private void OnEnable() 
    {
        PlayIdle();
    }

    public void PlayAnimation(string animName) 
    {
        // A missing animator or an empty name makes the call do nothing.
        if (giftboxAnimator != null && !string.IsNullOrEmpty(animName)) 
        {
            giftboxAnimator.Play(animName);
        }
    }

    public void PlayIdle() 
    {
        PlayAnimation(idleAnimName);
    }

    public void PlayOpen() 
    {
        PlayAnimation(openAnimName);
    }

    public void PlayReady() 
    {
        PlayAnimation(readyToCollectAnimName);
    }
}
