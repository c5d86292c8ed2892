using System.Collections.Generic;

// Base class for 3rd party ads
namespace Cydalor.Core.Ads
{
	/// <summary>
	/// Base for ad network adapters. Each must answer every request token through exactly one
	/// terminal event: closed or unavailable for shows, succeeded or failed for preloads.
	/// </summary>
	public abstract class AdProvider
	{
		#region Declarations
		public delegate void AdPreloadRequestFailedDelegate(string requestToken);
		public delegate void AdPreloadRequestSucceededDelegate(string requestToken);
		public delegate void AdProviderClosedDelegate(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams);
		public delegate void AdProviderDisplayedDelegate(string requestToken);
		public delegate void AdProviderInitComplete(AdProvider provider);
		public delegate void AdProviderInitFailed(AdProvider provider);
		public delegate void AdProviderPreloadCompleteDelegate(string preloadRequestToken);
		public delegate void AdProviderPreloadFailedDelegate(string preloadRequestToken);
		public delegate void AdProviderUnavailableDelegate(string requestToken);
		public delegate void AdRewardReceivedDelegate(string requestToken, Dictionary<string, object> rewardParams);
		
		public string ProviderKey;
		
		/// <summary>
		/// The empty default delegates let a provider raise events without a null check, even while
		/// nothing is subscribed.
		/// </summary>
		public AdProviderInitComplete initCompleteDelegate = delegate {};
		public AdProviderInitFailed initFailedDelegate = delegate {};
		
		public AdProviderDisplayedDelegate adDisplayedDelegate = delegate {};
		public AdProviderUnavailableDelegate adUnavailableDelegate = delegate {};
		public AdProviderClosedDelegate adClosedDelegate = delegate {};
		/// <summary>
		/// Firing the reward before the close lets a rewarded ad close at once; otherwise AdManager
		/// holds the close for 2 seconds.
		/// </summary>
		public AdRewardReceivedDelegate adRewardReceievedDelegate = delegate {};
		
		public AdPreloadRequestSucceededDelegate adPreloadSucceededDelegate = delegate {};
		public AdPreloadRequestFailedDelegate adPreloadFailedDelegate = delegate {};
		#endregion
		
		#region Base providers
		// Provider availability. Defaults to true, can be overridden in derived classes.
		public virtual bool IsAvailable()
		{
			// Returning false makes AdManager treat the provider as missing for preloads and
			// shows.
			return true;
		}
		
		// Inits the provider.
		public abstract void Init();

		// Returns true if the ad is preloaded. Defaults to false, can be overridden in derived classes.
		public virtual bool IsPreloaded(string adType)
		{
			return false;
		}
		
		// Handles an ad preload request from a client.
		public abstract void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams);
		
		// Handles an ad request from a client.
		public abstract void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams);
		#endregion
	}
}
