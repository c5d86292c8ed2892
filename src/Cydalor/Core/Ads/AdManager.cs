/*
 * Routes ad preload and display requests to registered providers and relays their events back to
 * the caller's callbacks. Providers are registered by key, then Init starts each one and reports
 * success once all have answered and at least one succeeded; until then every request fails at
 * once. Each request gets a GUID token kept in a dictionary and passed to the provider; its events
 * are matched back by token and become callbacks queued for LateUpdate. For reward ads, a close
 * that comes before the reward is held for two seconds so a late reward still closes the ad as
 * rewarded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.Ads
{
	/// <summary>
	/// Its LateUpdate drives the callback queue, so queued callbacks run only while this component
	/// is active in a scene.
	/// </summary>
	public class AdManager : SingletonBehaviour<AdManager>
	{
		#region Declarations
		/// <summary>
		/// Called once per request when the ad closes, with the provider's reward flag and
		/// parameters; for a reward ad whose close beat the reward by under two seconds, the flag
		/// arrives as true with the reward's parameters.
		/// </summary>
		public delegate void AdClosedDelegate(bool rewardReceived, Dictionary<string, object> rewardParams);
		public delegate void AdDisplayedDelegate();
		public delegate void AdPreloadCompletedDelegate();
		public delegate void AdPreloadFailedDelegate();
		public delegate void AdProviderInitializeFailedDelegate();
		public delegate void AdProviderInitializedDelegate();
		public delegate void AdRewardReceived(Dictionary<string, object> rewardParams);
		public delegate void AdUnavailableDelegate();
		
		/// <summary>
		/// Display requests in flight, keyed by GUID token; an entry lives from ShowAd until the
		/// provider reports close or unavailable, and survives the displayed event.
		/// </summary>
		Dictionary<string, AdRequest> mAdRequests = new Dictionary<string, AdRequest>();
		/// <summary>
		/// Preload requests in flight, keyed the same way and removed on either preload result.
		/// </summary>
		Dictionary<string, AdPreloadRequest> mAdPreloadRequests = new Dictionary<string, AdPreloadRequest>();
		Dictionary<string, AdProvider> mAdProviders = new Dictionary<string, AdProvider>();
		/// <summary>
		/// Failed display count per ad type string, raised by each unavailable event.
		/// </summary>
		Dictionary<string, int> adTypeFailureCount = new Dictionary<string, int>();
		/// <summary>
		/// Provider events only queue caller callbacks here; LateUpdate flushes it each frame.
		/// </summary>
		Async.ActionQueue mActionQueue = new Async.ActionQueue();
		/// <summary>
		/// Counts of providers that have reported from Init; once their sum reaches the provider
		/// count, the outcome is decided.
		/// </summary>
		int providersSucceeded;
		int providersFailed;
		AdProviderInitializedDelegate initSucceededCallback;
		AdProviderInitializeFailedDelegate initFailedCallback;
		/// <summary>
		/// Gate for preload, show and IsPreloaded; while false they fail or return false at once.
		/// </summary>
		bool initialized;
		/// <summary>
		/// Reward deferral state: isReward and rewardReceived describe the latest ShowAd, and the
		/// isDefer fields hold a single parked close with the token and arguments to replay.
		/// </summary>
		bool isReward = false;
		bool rewardReceived = false;
		bool isDeferClose = false;
		bool isDeferAdReward = false;
		string isDeferReqToken = string.Empty;
		Dictionary<string, object> isDeferRewardParam = null;
		#endregion

		#region Init
		/// <summary>
		/// Initializes all registered ad providers. Provider.Init is called on each registered provider, but the callbacks specified
		/// to this function are the ones that are hooked up.
		/// </summary>
		/// <param name="initSucceededDelegate">Init succeeded delegate. You can call Ad methods from this callback.</param>
		/// <param name="initFailedDelegate">Init failed delegate.</param>
		public void Init(AdProviderInitializedDelegate initSucceededDelegate, AdProviderInitializeFailedDelegate initFailedDelegate) {
			Logger.Log("Initializing ad providers");
			
			// Callbacks are stored before any provider starts, so a provider that reports
			// synchronously from inside Init already finds them.
			initSucceededCallback = initSucceededDelegate;
			initFailedCallback = initFailedDelegate;
			
			// With no providers no report would ever arrive, so fail straight away; here
			// initFailedDelegate is invoked directly, so it must not be null.
			if(mAdProviders.Count <= 0) {
				initFailedDelegate();
				return;
			}

			// Handlers are attached before Init so each provider's report, synchronous or later,
			// reaches the counters.
			foreach (AdProvider provider in mAdProviders.Values) {
				Logger.Log("Initializing provider: " + provider.GetType());
				
				provider.initCompleteDelegate += ProviderCompletedInit;
				provider.initFailedDelegate += ProviderFailedInit;
				
				provider.Init();
			}
		}
		
		/// <summary>
		/// Counts one success and, if this is the last provider to report, completes init;
		/// detaching both handlers first means a second report from the same provider is not
		/// counted.
		/// </summary>
		void ProviderCompletedInit(AdProvider provider)
		{
			Logger.Log("Provider initialized successfully: " + provider.GetType());
			
			provider.initCompleteDelegate -= ProviderCompletedInit;
			provider.initFailedDelegate -= ProviderFailedInit;
			
			providersSucceeded++;
			// Example: three providers, two already failed; this success makes 1+2 = 3, so init
			// completes as a success even though most failed.
			if (providersSucceeded + providersFailed >= mAdProviders.Count)
			{
				if (initSucceededCallback != null)
				{
					initialized = true;
					Logger.Log(String.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mAdProviders.Count));
					initSucceededCallback();
				}
			}
		}
		
		/// <summary>
		/// Counts one failure; on the last report, init succeeds if any provider succeeded and
		/// fails only when none did.
		/// </summary>
		void ProviderFailedInit(AdProvider provider)
		{
			Logger.Log("Provider failed to initialize: " + provider.GetType());
			
			provider.initCompleteDelegate -= ProviderCompletedInit;
			provider.initFailedDelegate -= ProviderFailedInit;
			
			providersFailed++;
			if (providersSucceeded + providersFailed >= mAdProviders.Count)
			{
				Logger.Log(String.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mAdProviders.Count));
				
				// Example: two providers, one succeeded earlier; this failure gives 1+1 = 2 with
				// one success, so the success callback still runs.
				if (providersSucceeded > 0)
				{
					if (initSucceededCallback != null)
					{
						initialized = true;
						initSucceededCallback();
					}
				}
				else
				{
					if (initFailedCallback != null)
					{
						initFailedCallback();
					}
				}
			}
		}
		#endregion
		
		#region Providers
		public bool IsProviderRegistered(string providerKey)
		{
			return mAdProviders.ContainsKey(providerKey);
		}
		
		/// <summary>
		/// Registers an ad provider with the AdManager.
		/// </summary>
		/// <param name="provider">Provider.</param>
		/// <param name="providerKey">Provider key.</param>
		public void RegisterAdProvider(AdProvider provider, string providerKey)
		{
			// Both switches default to true when absent from config; turning off either the global
			// or the per-provider flag skips registration with only a log line.
			bool providersEnabled = AppConfig.Get<bool>("Ads.Enabled", true);
			bool adProviderEnabled = AppConfig.Get<bool>("Ads.Providers." + providerKey + ".Enabled", true);
			if (!providersEnabled || !adProviderEnabled)
			{
				Logger.Log("Registering provider " + providerKey + " failed because that provider is disabled.");
				return;
			}
			
			
			// A duplicate key is logged and ignored, keeping the first provider and its
			// subscriptions.
			if (IsProviderRegistered(providerKey))
			{
				Logger.Err("Attempted to register more than one ad provider with the same key: " + providerKey);
				return;
			}
			
			// The provider learns its key, and the manager subscribes to all six request events so
			// results route back by token.
			provider.ProviderKey = providerKey;
			mAdProviders.Add(providerKey, provider);

			provider.adDisplayedDelegate += OnAdDisplayed;
			provider.adUnavailableDelegate += OnAdUnavailable;
			provider.adClosedDelegate += OnAdClosed;
			provider.adRewardReceievedDelegate += OnAdRewardReceived;
			provider.adPreloadSucceededDelegate += OnAdPreloadRequestSucceeded;
			provider.adPreloadFailedDelegate += OnAdPreloadRequestFailed;
		}
		
		/// <summary>
		/// Detaches the same six handlers added on registration, then drops the key; unknown keys
		/// only log a warning. Requests already pending for that provider stay in the dictionaries.
		/// </summary>
		public void UnregisterAdProvider(string providerKey)
		{
			if (!IsProviderRegistered(providerKey))
			{
				Logger.Warn(String.Format("Attempted to unregister ad provider that was not registered '{0}'", providerKey));
				return;
			}
			
			AdProvider provider = mAdProviders[providerKey];
			provider.adDisplayedDelegate -= OnAdDisplayed;
			provider.adUnavailableDelegate -= OnAdUnavailable;
			provider.adClosedDelegate -= OnAdClosed;
			provider.adRewardReceievedDelegate -= OnAdRewardReceived;
			provider.adPreloadSucceededDelegate -= OnAdPreloadRequestSucceeded;
			provider.adPreloadFailedDelegate -= OnAdPreloadRequestFailed;
			mAdProviders.Remove(providerKey);
		}
		
		/// <summary>
		/// Gets an instance of a registered ad provider.
		/// </summary>
		/// <returns>The ad provider for the key. If no provider is found for the key, null is returned.</returns>
		/// <param name="providerKey">Provider key.</param>
		public AdProvider GetAdProvider(string providerKey)
		{
			// Returns null for unknown keys and also for registered providers whose IsAvailable
			// reports false, so callers treat both as unusable.
			if (!IsProviderRegistered(providerKey) || mAdProviders.Count <= 0 || !mAdProviders.ContainsKey(providerKey))
			{
				Logger.Log("Ad provider not registered: " + providerKey);
				return null;
			}

			AdProvider provider = mAdProviders[providerKey];
			if (provider.IsAvailable() == false)
			{
				Logger.Log("Ad provider registered but is unavailable: " + providerKey);
				return null;
			}
			
			return provider;
		}
		#endregion
		
		#region Preloading
		/// <summary>
		/// Preloads an ad for future display.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		public void PreloadAd(AdType adType)
		{
			// Enum overloads convert the type to its name and forward, so enum and string callers
			// share one path and one config lookup.
			PreloadAd(adType.ToString());
		}
		
		/// <summary>
		/// Preloads an ad for future display, sepcifying callbacks
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="preloadComplete">Preload complete.</param>
		/// <param name="preloadFailed">Preload failed.</param>
		/// <param name="requestParams">Request parameters.</param>
		public void PreloadAd(AdType adType, AdPreloadCompletedDelegate preloadComplete, AdPreloadFailedDelegate preloadFailed, Dictionary<string, object> requestParams = null)
		{
			PreloadAd(adType.ToString(), preloadComplete, preloadFailed, requestParams);
		}
		
		/// <summary>
		/// Returns true if an ad is preloaded for future display.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		public bool IsPreloaded(AdType adType)
		{
			return IsPreloaded(adType.ToString());
		}
		#endregion

		#region Requests
		/// <summary>
		/// Displays an ad using a given type. Ad type mappings must be registered for that ad type.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="adDisplayed">Ad displayed.</param>
		/// <param name="adClosed">Ad closed.</param>
		/// <param name="adUnavailable">Ad unavailable.</param>
		public void ShowAd(AdType adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable)
		{
			// Forwards with no reward callback and null params; defaults are added further down.
			ShowAd(adType.ToString(), adDisplayed, adClosed, adUnavailable, null);
		}
		
		/// <summary>
		/// Displays an ad using a given type, with additional request parameters. Ad type mappings must be registered for that ad type.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="adDisplayed">Ad displayed.</param>
		/// <param name="adClosed">Ad closed.</param>
		/// <param name="adUnavailable">Ad unavailable.</param>
		/// <param name="adParams">Ad parameters.</param>
		public void ShowAd(AdType adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, Dictionary<string, object> adParams)
		{
			ShowAd(adType.ToString(), adDisplayed, adClosed, adUnavailable, null, adParams);
		}
		
		/// <summary>
		/// Full enum form; adRewardReceived is only invoked if the provider reports a reward for
		/// this token.
		/// </summary>
		public void ShowAd(AdType adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, AdRewardReceived adRewardReceived, Dictionary<string, object> requestParams)
		{
			ShowAd(adType.ToString(), adDisplayed, adClosed, adUnavailable, adRewardReceived, requestParams);
		}
		
		/// <summary>
		/// Preloads an ad for future display.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		public void PreloadAd(string adType)
		{
			// With null callbacks a failed preload is reported only through logs.
			PreloadAd(adType, null, null, null);
		}
		
		/// <summary>
		/// Preloads an ad for future display, sepcifying callbacks
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="preloadComplete">Preload complete.</param>
		/// <param name="preloadFailed">Preload failed.</param>
		/// <param name="requestParams">Request parameters.</param>
		public void PreloadAd(string adType, AdPreloadCompletedDelegate preloadComplete, AdPreloadFailedDelegate preloadFailed, Dictionary<string, object> requestParams)
		{
			// Before init finishes, the failure callback fires synchronously rather than through
			// the queue, so callers must tolerate being called back from inside this call.
			if (!initialized)
			{
				if (preloadFailed != null)
				{
					preloadFailed();
				}
				return;
			}

			// The type-to-provider mapping returns a fixed provider key whatever the type, so
			// every type goes to that one provider.
			AdTypeConfig adTypeConfig = GetAdProviderConfig(adType);
			string providerKey = adTypeConfig.ProviderId;

			// A null or unregistered key is logged as an error and the failure callback runs at
			// once.
			if (providerKey == null || !IsProviderRegistered(providerKey))
			{
				Logger.Err("Cannot preload ad of type: " + adType + " because that type is not mapped to a registered provider.");
				
				if (preloadFailed != null)
				{
					preloadFailed();
				}
				return;
			}

			// Reached when the key is registered but the provider reports itself unavailable.
			AdProvider provider = GetAdProvider(providerKey);
			if (provider == null)
			{
				Logger.Log("Cannot preload ad on provider " + providerKey + " because that provider is not registered.");
				if (preloadFailed != null)
				{
					preloadFailed();
				}
				return;
			}
			
			// When the caller passed a dictionary, it is modified in place to carry the Uid entry.
			requestParams = AddDefaultRequestParams(requestParams);
			
			AdPreloadRequest preloadRequest = new AdPreloadRequest();
			// The token is stored before the provider is called, so a provider that answers
			// synchronously can still be matched.
			preloadRequest.preloadRequestToken = Guid.NewGuid().ToString();
			preloadRequest.requestParams = requestParams;
			preloadRequest.preloadComplete = preloadComplete;
			preloadRequest.preloadFailed = preloadFailed;
			
			mAdPreloadRequests[preloadRequest.preloadRequestToken] = preloadRequest;
			provider.HandleAdPreloadRequest(preloadRequest.preloadRequestToken, adType, requestParams);
		}
		
		/// <summary>
		/// Returns true if an ad is preloaded for future display.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		public bool IsPreloaded(string adType)
		{
			// Returns false rather than failing when not initialized, unmapped or unavailable;
			// otherwise the provider decides, and the base provider answers false.
			if (!initialized)
			{
				return false;
			}

			AdTypeConfig adTypeConfig = GetAdProviderConfig(adType);
			string providerKey = adTypeConfig.ProviderId;
			
			if (providerKey == null || !IsProviderRegistered(providerKey))
			{
				return false;
			}
			
			AdProvider provider = GetAdProvider(providerKey);
			return provider != null && provider.IsPreloaded(adType);
		}

		/// <summary>
		/// Displays an ad using a given type. Ad type mappings must be registered for that ad type.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="adDisplayed">Ad displayed.</param>
		/// <param name="adClosed">Ad closed.</param>
		/// <param name="adUnavailable">Ad unavailable.</param>
		public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable)
		{
			// String overloads chain down to the six-argument form with a null reward callback and
			// null params.
			ShowAd(adType, adDisplayed, adClosed, adUnavailable, null);
		}

		/// <summary>
		/// Displays an ad using a given type, with additional request parameters. Ad type mappings must be registered for that ad type.
		/// </summary>
		/// <param name="adType">Ad type.</param>
		/// <param name="adDisplayed">Ad displayed.</param>
		/// <param name="adClosed">Ad closed.</param>
		/// <param name="adUnavailable">Ad unavailable.</param>
		/// <param name="adParams">Ad parameters.</param>
		public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, Dictionary<string, object> adParams)
		{
			ShowAd(adType, adDisplayed, adClosed, adUnavailable, null, adParams);
		}

		public void ShowAd(string adType, AdManager.AdDisplayedDelegate adDisplayed, AdManager.AdClosedDelegate adClosed, AdManager.AdUnavailableDelegate adUnavailable, AdManager.AdRewardReceived adRewardReceived, Dictionary<string, object> requestParams)
		{
			// As with preload, pre-init and lookup failures call adUnavailable synchronously
			// instead of queueing it.
			if (!initialized)
			{
				if (adUnavailable != null)
				{
					adUnavailable();
				}
				return;
			}

			AdTypeConfig adTypeConfig = GetAdProviderConfig(adType);
			string providerKey = adTypeConfig.ProviderId;
			
			if (providerKey == null || !IsProviderRegistered(providerKey))
			{
				Logger.Err("Cannot display ad of type: " + adType + " because that type is not mapped to a registered provider.");
				
				if (adUnavailable != null)
				{
					adUnavailable();
				}
				return;
			}
			
			AdProvider provider = GetAdProvider(providerKey);
			if (provider == null)
			{
				Logger.Log("Cannot show ad on provider " + providerKey + " because that provider is not registered.");
				if (adUnavailable != null)
				{
					adUnavailable();
				}
				return;
			}
			
			// Uid is set here too, replacing any Uid the caller supplied.
			requestParams = AddDefaultRequestParams(requestParams);

			// Reward mode comes from comparing the type string with the Reward enum name; starting
			// a reward ad resets rewardReceived so a reward from an earlier ad cannot release this
			// close, while other ads leave it as it was.
			isReward = adType == AdType.Reward.ToString();
			if (isReward) rewardReceived = false;

			AdRequest adRequest = new AdRequest();
			adRequest.requestToken = Guid.NewGuid().ToString();
			adRequest.adType = adType;
			adRequest.adDisplayed = adDisplayed;
			adRequest.adClosed = adClosed;
			adRequest.adUnavailable = adUnavailable;
			adRequest.adRewardReceived = adRewardReceived;
			adRequest.requestParams = requestParams;
			
			// Registered before HandleAdRequest for the same reason as preloads: a synchronous
			// provider event must find the token.
			mAdRequests[adRequest.requestToken] = adRequest;
			provider.HandleAdRequest(adRequest.requestToken, adType, adRequest.requestParams);
		}
		#endregion
		
		#region Callbacks
		/// <summary>
		/// Queues the displayed callback but keeps the request, since close or unavailable still
		/// has to arrive for it.
		/// </summary>
		void OnAdDisplayed(string requestToken)
		{
			AdRequest request = GetAdRequest(requestToken);
			if (request != null)
			{
				Logger.Log("OnAdDisplayed called for requestToken " + requestToken);
				if (request.adDisplayed != null)
				{
					mActionQueue.QueueAction(() => {
						request.adDisplayed();
					});
				}
			}
			else
			{
				Logger.Log("OnAdDisplayed called for requestToken " + requestToken + " but that request token was not found.");
			}
		}
		
		/// <summary>
		/// Ends the request: queues the caller's callback, drops the token so later events for it
		/// are ignored, and adds one to its type's count, e.g. a second failure for Reward takes 1
		/// to 2.
		/// </summary>
		void OnAdUnavailable(string requestToken)
		{
			AdRequest request = GetAdRequest(requestToken);
			if (request != null)
			{
				Logger.Log("OnAdUnavailable called for requestToken " + requestToken);
				if (request.adUnavailable != null)
				{
					mActionQueue.QueueAction(() => {
						request.adUnavailable();
					});
				}
				RemoveAdRequest(request);
				int count = 0;
				if (adTypeFailureCount.ContainsKey(request.adType))
				{
					// Counts are kept per ad type, not per provider.
					count = adTypeFailureCount[request.adType];
				}
				count++;
				adTypeFailureCount[request.adType] = count;
			}
			else
			{
				Logger.Log("OnAdUnavailable called for requestToken " + requestToken + " but that request token was not found.");
			}
		}
		
		/// <summary>
		/// A reward ad closing before its reward is parked and replayed by DeferClose after two
		/// seconds; otherwise the closed callback is queued and the request removed. Example: close
		/// at 0 s and reward at 0.5 s, and OnAdRewardReceived cancels the timer and closes at once
		/// as rewarded; no reward by 2 s, and DeferClose replays the close with the stored flag.
		/// </summary>
		void OnAdClosed(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams)
		{
			AdRequest request = GetAdRequest(requestToken);
			if (request != null)
			{
				if (isReward && !rewardReceived) {
					Logger.Log("Deferring ad close event for token " + requestToken);
					isDeferClose = true;
					isDeferReqToken = requestToken;
					isDeferAdReward = adRewarded;
					isDeferRewardParam = rewardParams;
					// Invoke is Unity's delayed call by method name, so renaming DeferClose breaks
					// this and the CancelInvoke below.
					Invoke("DeferClose", 2f);
				} else {
					Logger.Log("OnAdClosed called for requestToken " + requestToken);
					if (request.adClosed != null)
					{
						mActionQueue.QueueAction(() => {
							request.adClosed(adRewarded, rewardParams);
						});
					}
					RemoveAdRequest(request);
				}
			}
			else
			{
				Logger.Log("OnAdClosed called for requestToken " + requestToken + " but that request token was not found.");
			}
		}

		/// <summary>
		/// Runs when two seconds pass without a reward: setting rewardReceived sends OnAdClosed
		/// down the normal branch so it cannot park again, and the stored state is cleared
		/// afterwards without CancelInvoke since this is the call that fired.
		/// </summary>
		void DeferClose()
		{
			rewardReceived = true;
			OnAdClosed(isDeferReqToken, isDeferAdReward, isDeferRewardParam);
			DeferCloseClear(false);
		}

		/// <summary>
		/// Resets the parked close and, by default, cancels a pending DeferClose so the close is
		/// not delivered twice.
		/// </summary>
		void DeferCloseClear(bool doCancel = true) {
			isDeferClose = false;
			isDeferReqToken = string.Empty;
			isDeferAdReward = false;
			isDeferRewardParam = null;

			if(doCancel) CancelInvoke("DeferClose");
		}
		
		/// <summary>
		/// Marks the reward as arrived and queues the caller's reward callback before any release
		/// of a parked close, so in that case the queue holds reward then close.
		/// </summary>
		void OnAdRewardReceived(string requestToken, Dictionary<string, object> rewardParams)
		{
			AdRequest request = GetAdRequest(requestToken);
			if (request != null)
			{
				Logger.Log("OnAdRewardReceived called for requestToken " + requestToken);
				rewardReceived = true;

				isDeferAdReward = true;
				
				if (request.adRewardReceived != null)
				{
					mActionQueue.QueueAction(() => {
						request.adRewardReceived(rewardParams);
					});
				}

				// A close parked for this reward ad is released now: clearing first cancels the
				// timer, and since rewardReceived is true OnAdClosed takes the normal path with
				// the flag true, using this reward's token rather than the parked one.
				if (isReward && isDeferClose) {
					DeferCloseClear();
					OnAdClosed(requestToken, true, rewardParams);
				}
			}
			else
			{
				Logger.Log("OnAdRewardReceived called for requestToken " + requestToken + " but that request token was not found.");
			}

		}
		
		/// <summary>
		/// Preload results are one-shot: either outcome queues its callback and removes the token,
		/// so a second report for it is logged and ignored.
		/// </summary>
		void OnAdPreloadRequestSucceeded(string preloadRequestToken)
		{
			AdPreloadRequest preloadRequest = GetAdPreloadRequest(preloadRequestToken);
			if (preloadRequest != null)
			{
				Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken);
				if (preloadRequest.preloadComplete != null)
				{
					mActionQueue.QueueAction(() => {
						preloadRequest.preloadComplete();
					});
				}
				RemoveAdPreloadRequest(preloadRequest);
			}
			else
			{
				Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken + " but that request token was not found.");
			}
		}
		
		/// <summary>
		/// Same flow as the success handler, for the failure callback.
		/// </summary>
		void OnAdPreloadRequestFailed(string preloadRequestToken)
		{
			AdPreloadRequest preloadRequest = GetAdPreloadRequest(preloadRequestToken);
			if (preloadRequest != null)
			{
				Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken);
				if (preloadRequest.preloadFailed != null)
				{
					mActionQueue.QueueAction(() => {
						preloadRequest.preloadFailed();
					});
				}
				RemoveAdPreloadRequest(preloadRequest);
			}
			else
			{
				Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken + " but that request token was not found.");
			}
		}
		#endregion
		
		#region Helpers
		/// <summary>
		/// Unknown tokens are logged as errors and yield null; each display event handler checks
		/// for that and stops.
		/// </summary>
		AdRequest GetAdRequest(string requestToken)
		{
			if (!mAdRequests.ContainsKey(requestToken))
			{
				Logger.Err(String.Format("No ad request in progress for request token: {0}", requestToken));
				return null;
			}

			return mAdRequests[requestToken];
		}
		
		/// <summary>
		/// Removal is by the request's own token; later events carrying it find nothing.
		/// </summary>
		void RemoveAdRequest(AdRequest request)
		{
			Logger.Log("Ad request finalized. Removing requestToken from active requests: " + request.requestToken);
			mAdRequests.Remove(request.requestToken);
		}
		
		AdPreloadRequest GetAdPreloadRequest(string preloadRequestToken)
		{
			if (!mAdPreloadRequests.ContainsKey(preloadRequestToken))
			{
				Logger.Err(String.Format("No ad preload request in progress for preload request token: {0}", preloadRequestToken));
				return null;
			}
			
			return mAdPreloadRequests[preloadRequestToken];
		}
		
		void RemoveAdPreloadRequest(AdPreloadRequest request)
		{
			Logger.Log("Ad preload request finalized. Removing requestToken from active preload requests: " + request.preloadRequestToken);
			mAdPreloadRequests.Remove(request.preloadRequestToken);
		}
		#endregion
		
		/// <summary>
		/// Runs the callbacks queued during the frame, so caller code runs from this component's
		/// frame loop and not inside provider events.
		/// </summary>
		void LateUpdate()
		{
			mActionQueue.Flush();
		}
		
		/// <summary>
		/// The type argument is not consulted: every type maps to the same provider key with a
		/// display count of 2.
		/// </summary>
		AdTypeConfig GetAdProviderConfig(string type) {
			AdTypeConfig adConfig = new AdTypeConfig() {
				ProviderId = "AdMob",
				DisplayCount = 2,
			};
			
			return adConfig;
		}
		
		/// <summary>
		/// Reads the provider settings block from app config, or null when missing; the type
		/// argument is not consulted.
		/// </summary>
		Config GetAdSettings(string type) {
			return AppConfig.Get<Config>("Ads.AdMob.Settings", null);
		}
		
		/// <summary>
		/// Creates a dictionary when none was given, otherwise writes into the caller's; the Uid
		/// key is set on every call to Unity's device identifier, replacing any earlier value.
		/// </summary>
		Dictionary<string, object> AddDefaultRequestParams(Dictionary<string, object> requestParams)
		{
			if (requestParams == null)
			{
				requestParams = new Dictionary<string, object>();
			}
			requestParams["Uid"] = SystemInfo.deviceUniqueIdentifier;
			return requestParams;
		}
	}
}
