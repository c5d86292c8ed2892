/*
 * Stands in for a real ad network: init and every preload report success at once, and each show
 * request is displayed as a message box. HandleAdRequest treats every request as a rewarded ad, so
 * one choice reports closing without a reward and the other reports the reward before closing.
 */
using System.Collections.Generic;

using Cydalor.Core.UI;

namespace Cydalor.Core.Ads
{
    public class MockAdProvider : AdProvider
    {
        #region AdProvider

        public override void Init()
        {
            initCompleteDelegate(this);
        }

        public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            adPreloadSucceededDelegate(preloadRequestToken);
        }

        public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            var success = true;
            var isRewardAd = true;

            if (!success)
            {
                adUnavailableDelegate(requestToken);
                return;
            }

            adDisplayedDelegate(requestToken);

            var acceptButton = "OK";
            var closeButton = null as string;

            if (isRewardAd)
            {
                acceptButton = "Close";
                closeButton = "Reward";
            }

            // Closed is reported only after MessageMenu finishes hiding the message, with false
            // for the reward.
            System.Action accept = () => MessageMenu.Main.HideMessage(() => adClosedDelegate(requestToken, false, null));
            System.Action close = null;
            if (isRewardAd)
            {
                close =
                    () =>
                    {
                        // The reward is reported before the hide starts, so the reward callback
                        // always runs ahead of the closed callback that carries true.
                        adRewardReceievedDelegate(requestToken, adRequestParams);
                        MessageMenu.Main.HideMessage(() => adClosedDelegate(requestToken, true, null));
                    };
            }

            MessageMenu.Main.ShowMessage(string.Format("Mock Ad Type: '{0}' [{1}]", adType, ProviderKey), requestToken, acceptButton, closeButton, accept, close);
        }

        #endregion
    }
}
