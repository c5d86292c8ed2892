using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cydalor.Core.Analytics
{
    /// <summary>
    /// Fans events, timed events and errors out to all registered providers, and collects their
    /// init results into one success or failure callback.
    /// </summary>
    public class Analytics : SingletonBehaviour<Analytics>
    {
        // Callbacks for initialization completion
        public delegate void AnalyticsInitializedDelegate();
        public delegate void AnalyticsInitializeFailedDelegate();

        // Keep track of client's initialization callbacks
        private AnalyticsInitializedDelegate initSucceededCallback;
        private AnalyticsInitializeFailedDelegate initFailedCallback;

        // Keep track of initialization running count
        private int providersSucceeded;
        private int providersFailed;

        // List of all registered providers
        private List<AnalyticsProvider> mProviders = new List<AnalyticsProvider>();

        /// <summary>
        /// Creates a parameter dictionary for the given parameters. Paramters must be supplied in
        /// key,value,key,value pairs, and must have an even number of total values.
        /// </summary>
        /// <returns>The params.</returns>
        /// <param name="paramsKvpList">Parameters in key,value,key,value format.</param>
        public static Dictionary<string, string> MakeParams(params string[] paramsKvpList)
        {
            // Builds a dictionary from key,value pairs, e.g. ("a","1","b") gives a=1 and b="".
            // Adding a duplicate key throws.
            var pdict = new Dictionary<string, string>();
            for (var i = 0; i + 1 < paramsKvpList.Length; i += 2)
            {
                pdict.Add(paramsKvpList[i], paramsKvpList[i + 1]);
            }
            if (paramsKvpList.Length % 2 != 0)
            {
                pdict.Add(paramsKvpList[paramsKvpList.Length - 1], string.Empty);
            }
            return pdict;
        }

        public void InitProviders(AnalyticsInitializedDelegate initSucceededDelegate, AnalyticsInitializeFailedDelegate initFailedDelegate)
        {
            Logger.Log("Initializing analytics providers");
            initSucceededCallback = initSucceededDelegate;
            initFailedCallback = initFailedDelegate;

            // With no providers, init counts as a success, and every later log call does nothing.
            if (mProviders.Count <= 0)
            {
                Logger.Log("No Analytics providers found. Analytics will be disabled.");
                initSucceededCallback();
                return;
            }

            // Attempt to init all providers
            foreach (var provider in mProviders)
            {
                Logger.Log("Initializing provider: " + provider.GetType());
                // Providers report back through these callbacks, which may fire synchronously
                // inside Init.
                provider.initSucceededCallback += ProviderCompletedInit;
                provider.initFailedCallback += ProviderFailedInit;
                provider.Init();
            }
        }

        #region Provider Management

        private void ProviderCompletedInit(AnalyticsProvider provider)
        {
            Logger.Log("Provider initialized successfully: " + provider.GetType());

            // Remove callback delegates
            provider.initSucceededCallback -= ProviderCompletedInit;
            provider.initFailedCallback -= ProviderFailedInit;

            // Mark success
            providersSucceeded++;

            // If all providers have responded, tell the client
            if ((providersSucceeded + providersFailed) >= mProviders.Count && initSucceededCallback != null)
            {
                Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mProviders.Count));
                initSucceededCallback();
            }
        }

        private void ProviderFailedInit(AnalyticsProvider provider)
        {
            Logger.Log("Provider failed to initialize: " + provider.GetType());

            // Remove callback delegates
            provider.initSucceededCallback -= ProviderCompletedInit;
            provider.initFailedCallback -= ProviderFailedInit;

            // Mark failure
            providersFailed++;

            // If all providers have responded, tell the client
            if ((providersSucceeded + providersFailed) >= mProviders.Count)
            {
                Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mProviders.Count));
                // The overall result is a success if at least one provider succeeded; it fails
                // only when every provider failed.
                if (providersSucceeded > 0)
                {
                    if (initSucceededCallback != null)
                    {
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

        /// <summary>
        /// Register an analytics provider. Must be called before use.
        /// </summary>
        /// <param name="provider">Provider.</param>
        public void RegisterProvider(AnalyticsProvider provider)
        {
            // Uses reference equality unless the provider overrides Equals. Providers registered
            // after InitProviders are never initialized.
            if (mProviders.Contains(provider))
            {
                Logger.Err("Attempted to register the same provider twice: " + provider.GetType());
                return;
            }
            Logger.Log("Registered provider: " + provider.GetType());
            mProviders.Add(provider);
        }

        #endregion

        /// <summary>
        /// Logs an analytics event without any parameters
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public void LogEvent(string eventName)
        {
            LogEvent(eventName, null);
        }

        /// <summary>
        /// Logs an analytics event with parameters
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="parameters">Parameters.</param>
        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (BuildConfig.LoggingEnabled)
            {
                Logger.Log("Logging Event: " + eventName + " [" + GetParametersString(parameters) + "]");
            }
            // Events go to every registered provider, whether or not its init succeeded.
            foreach (var provider in mProviders)
            {
                provider.LogEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Starts a timed event without any parameters
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public void StartTimedEvent(string eventName)
        {
            StartTimedEvent(eventName, null);
        }

        /// <summary>
        /// Starts a timed event with parameters.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="parameters">Parameters.</param>
        public void StartTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (BuildConfig.LoggingEnabled)
            {
                Logger.Log("Starting Timed Event: " + eventName + " [" + GetParametersString(parameters) + "]");
            }
            foreach (var provider in mProviders)
            {
                provider.StartTimedEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Ends a timed event without any parameters.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public void EndTimedEvent(string eventName)
        {
            EndTimedEvent(eventName, null);
        }

        /// <summary>
        /// Ends a timed event with parameters.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="parameters">Parameters.</param>
        public void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (BuildConfig.LoggingEnabled)
            {
                Logger.Log("Ending Timed Event: " + eventName + " [" + GetParametersString(parameters) + "]");
            }
            foreach (var provider in mProviders)
            {
                provider.EndTimedEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Logs an error without an exception
        /// </summary>
        /// <param name="errorText">Error text.</param>
        public void LogError(string errorText)
        {
            LogError(errorText, null);
        }

        /// <summary>
        /// Logs an error and exception
        /// </summary>
        /// <param name="errorText">Error text.</param>
        /// <param name="e">Exception</param>
        public void LogError(string errorText, Exception e)
        {
            if (BuildConfig.LoggingEnabled)
            {
                Logger.Log("Logged error: " + errorText);
            }
            foreach (var provider in mProviders)
            {
                provider.LogError(errorText, e);
            }
        }

        private string GetParametersString(Dictionary<string, string> parameters)
        {
            if (parameters != null)
            {
                // Formats the parameters as key=value pairs joined by ";", e.g. "a=1;b=2".
                return string.Join(";", parameters.Select(x => x.Key + "=" + x.Value).ToArray());
            }
            return "No Parameters";
        }
    }
}
