using UnityEngine;

/// <summary>What a gift box reveals: loaded hidden under this object, shown by the open animation.</summary>
public class RewardMoment : MonoBehaviour
{
    [SerializeField] private GameObject rewardPrefab = null;
    [SerializeField] private ParticleSystem particles = null;

    private GameObject reward;

    public void LoadRewardMoment()
    {
        reward = UIUtils.InstantiatePrefab(rewardPrefab, transform);
        reward.SetActive(false);
    }

    public void PlayOpenAnim()
    {
        reward.SetActive(true);
    }

    public void StopParticles()
    {
        particles.Stop();
    }
}
