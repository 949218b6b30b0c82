/*
 * Wraps another ad so that showing it also tracks a view and, when the user clicks, redeems the
 * payload's claim token through GameService. The claim_token and reward entries are read from the
 * payload at construction, and a missing reward makes HasReward false.
 */
using System.Collections;
using UnityEngine;
using LanroNix.Utilities;
using Bejeweled;
using Bejeweled.Content;

namespace LanroNix.DraperClient
{
	public class AdWithReward : TrackAd
	{
		Hashtable reward;
		string claimToken;

		public AdWithReward(IAd AdToWrap, IHttp Http, string ViewTrackUrl, string ClickTrackUrl, string InstallTrackUrl, Hashtable Payload, ILog Log)
		{
			clickTrackUrl = ClickTrackUrl;
			viewTrackUrl = ViewTrackUrl;
			installTrackUrl = InstallTrackUrl;
			http = Http;
			log = Log;
			adToWrap = AdToWrap;

            claimToken = Payload["claim_token"] as string;
            reward = Payload["reward"] as Hashtable;
		}		

		public Hashtable GetReward()
		{			
			return reward;
		}

		public override bool HasReward
		{
			get 
			{
				return (null != reward);
			}
		}

		public override void Show(ShowCompletedDelegate ShowCompleted)
		{
			TrackView ();

			// The redemption request is started but not awaited, so ShowCompleted runs before the
			// server replies.
			var adCompleted = new ShowCompletedDelegate (delegate(bool WasClicked) 
				{
					if (WasClicked)
					{
						var gameService = new GameService(http);
						gameService.RedeemClaimToken(Bejeweled.impl.PlugIns.Instance.GetVendorID(), claimToken);
					}						
					ShowCompleted (WasClicked);
				}
			);

			adToWrap.Show (adCompleted);
		}
	}
}
