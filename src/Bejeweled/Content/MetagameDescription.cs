using UnityEngine;

namespace Bejeweled.Content
{
    public class MetagameDescription : ScriptableObject
    {
        public CampaignDescription MainCampaign;
        /// <summary>
        /// The loading tips; tip i is shown through its string id.
        /// </summary>
        public string[] LoadingMessages;

        public string GenerateLoadingMessageStringID(int index)
        {
            return name + "_LoadingMessage_" + index;
        }
    }
}
