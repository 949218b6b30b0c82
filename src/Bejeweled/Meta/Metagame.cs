using Bejeweled.Content;
using UnityEngine;

namespace Bejeweled.Meta
{
    /// <summary>
    /// The game's structure (from the "Metagame" resource) seen through the local player's
    /// progress.
    /// </summary>
    public class Metagame : IMetagame
    {
        private const string DescriptionFile = "Metagame";

        private readonly IPlayerProfile _profile;
        private readonly MetagameDescription _description;

        /// <summary>
        /// Set when a level has just been won, with the stars it earned.
        /// </summary>
        public bool justWon;
        public int latestWinStars;

        public Metagame(IPlayerProfile profile)
        {
            _profile = profile;
            _description = UnityEngine.Resources.Load<MetagameDescription>(DescriptionFile);
        }

        public CampaignDescription MainCampaign
        {
            get { return _description.MainCampaign; }
        }

        /// <summary>
        /// Only the main campaign is played.
        /// </summary>
        public CampaignDescription ActiveCampaign
        {
            get { return MainCampaign; }
        }

        public MetagameDescription Description()
        {
            return _description;
        }

        public int IndexFromDescription(LevelDescription level)
        {
            return ActiveCampaign.AllLevelDescriptions.IndexOf(level);
        }

        /// <summary>
        /// Level progress is kept for the main campaign only.
        /// </summary>
        public int GetHighestLevelCompleted(CampaignDescription campaign)
        {
            if (campaign != MainCampaign)
            {
                return 0;
            }
            for (int level = campaign.AllLevelDescriptions.Count; level > 0; level--)
            {
                if (_profile.GetLevelProgress().HasWonLevel(level - 1))
                {
                    return level;
                }
            }
            return 0;
        }

        public bool IsInfiniteLivesActiveThisGame()
        {
            return _profile.GetTemporals().TimeRemaining(TemporalItems.InfiniteLives) > System.TimeSpan.Zero;
        }
    }
}
