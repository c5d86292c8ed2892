/*
 * Records one pending ad display by token with the caller's callbacks and parameters, plus the
 * per-type config naming a provider key and display count.
 */
using System.Collections.Generic;

namespace Cydalor.Core.Ads
{
	public class AdRequest
	{
		public string requestToken;
		public string adType;
		public AdManager.AdDisplayedDelegate adDisplayed;
		public AdManager.AdClosedDelegate adClosed;
		public AdManager.AdUnavailableDelegate adUnavailable;
		public AdManager.AdRewardReceived adRewardReceived;
		public Dictionary<string, object> requestParams;
	}

	public class AdTypeConfig
	{
		public string ProviderId;
		public int DisplayCount;
	}
}
