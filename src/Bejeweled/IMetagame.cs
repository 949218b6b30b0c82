using Bejeweled.Content;

namespace Bejeweled
{
    public interface IMetagame
    {
        CampaignDescription MainCampaign { get; }
        CampaignDescription ActiveCampaign { get; }
        MetagameDescription Description();
        /// <summary>
        /// The level's 0-based index in the active campaign, negative when it is not there.
        /// </summary>
        int IndexFromDescription(LevelDescription level);
        /// <summary>
        /// The number of the highest level won in the campaign, 0 when none.
        /// </summary>
        int GetHighestLevelCompleted(CampaignDescription campaign);
        bool IsInfiniteLivesActiveThisGame();
    }
}
