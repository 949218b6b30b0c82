using LanroNix.Utilities;

namespace LanroNix.DraperClient
{
	/// <summary>
	/// An ad with tracking URLs: each Track call sends one GET to its URL, and an empty URL sends
	/// nothing. Show, IsLoaded and HasReward forward to the wrapped ad; without one the ad is not
	/// loaded and has no reward.
	/// </summary>
	public class TrackAd : IAd
	{
		protected string clickTrackUrl;
		protected string viewTrackUrl;
		protected string installTrackUrl;
		protected IHttp http;
		protected ILog log;
		protected IAd adToWrap;

		public virtual void Show(ShowCompletedDelegate showCompleted)
		{
			adToWrap.Show(showCompleted);
		}

		public virtual bool IsLoaded
		{
			get { return null != adToWrap && adToWrap.IsLoaded; }
		}

		public virtual bool HasReward
		{
			get { return null != adToWrap && adToWrap.HasReward; }
		}

		protected void TrackView()
		{
			Track(viewTrackUrl);
		}

		protected void TrackClick()
		{
			Track(clickTrackUrl);
		}

		protected void TrackInstall()
		{
			Track(installTrackUrl);
		}

		private void Track(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			http.Get(url, delegate(int status, string responseBody)
			{
				if (200 != status && null != log)
				{
					log.Warning("Tracking failed (" + status + "): " + url);
				}
			});
		}
	}
}
