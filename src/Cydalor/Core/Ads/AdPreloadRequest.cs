/*
 * Holds one pending preload: its token, the caller's completion and failure callbacks, and the
 * parameters sent to the provider.
 */
using System.Collections.Generic;

namespace Cydalor.Core.Ads
{
	public class AdPreloadRequest
	{
		public string preloadRequestToken;
		public AdManager.AdPreloadCompletedDelegate preloadComplete;
		public AdManager.AdPreloadFailedDelegate preloadFailed;
		public Dictionary<string, object> requestParams;
	}

}
