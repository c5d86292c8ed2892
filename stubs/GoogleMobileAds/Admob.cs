// Stands in for the admob plugin (namespace admob): initialises AdMob with the app and interstitial
// ids; no network.
using UnityEngine;

namespace admob
{
    public class Admob
    {
        private static Admob instance;

        public static Admob Instance()
        {
            if (instance == null)
            {
                instance = new Admob();
            }
            return instance;
        }

        public void initAdmob(string appId, string interstitialId)
        {
            Debug.Log("Admob: initialised app " + appId + ", interstitial " + interstitialId);
        }
    }
}
