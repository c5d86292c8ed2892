using System;
using System.Collections.Generic;

/// <summary>
/// Base class for analytics backends. Each provider must eventually invoke exactly one of the two
/// init callbacks.
/// </summary>
public abstract class AnalyticsProvider
{
    // Callbacks that the provider can use to notify the Analytics class of their init status.
    public delegate void AnalyticsProviderInitComplete(AnalyticsProvider provider);
    public delegate void AnalyticsProviderInitFailed(AnalyticsProvider provider);

    // Callbacks for the Provider class to set to respond when providers report init success or failure.
    // The Provider class will handle removing themselves before continuing.
    public AnalyticsProviderInitComplete initSucceededCallback;
    public AnalyticsProviderInitFailed initFailedCallback;

    // Initialize the provider.
    public abstract void Init();

    // Log an analytics event, with optional parameters
    public abstract void LogEvent(string eventName, Dictionary<string, string> parameters);

    // Start a timed event, with optional parameters
    public abstract void StartTimedEvent(string eventName, Dictionary<string, string> parameters);

    // End a timed event, with optional parameters
    public abstract void EndTimedEvent(string eventName, Dictionary<string, string> parameters);

    // Log an error, with an optional exception
    public abstract void LogError(string errorText, Exception e);
}
