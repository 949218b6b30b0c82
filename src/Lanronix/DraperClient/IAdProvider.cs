using System;
using System.Collections;

namespace LanroNix.DraperClient
{
	/// <summary>
	/// Makes ads of one AdType from the ad server's payloads; the callback gets the ad, loaded or not.
	/// </summary>
	public interface IAdProvider
	{
		string AdType { get; }

		void CreateAd(Hashtable payload, Action<IAd> createAdCallback);
	}
}
