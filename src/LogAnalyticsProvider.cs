/*
 * Each method passes its arguments straight to PlayServices.AnalyticsAgent. Init alone adds logic:
 * it maps the agent's bool to the inherited success or failure callback and gives that callback
 * this provider.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Hands every analytics call to the device's analytics agent, which writes it to the log.
/// </summary>
public class LogAnalyticsProvider : AnalyticsProvider
{
    public override void Init()
    {
        // The agent's bool alone decides which callback runs. No result is kept here, so a later
        // caller can't ask whether Init worked.
        PlayServices.AnalyticsAgent.Init(delegate(bool succeeded)
        {
            if (succeeded)
            {
                initSucceededCallback(this);
            }
            else
            {
                initFailedCallback(this);
            }
        });
    }

    public override void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        PlayServices.AnalyticsAgent.LogEvent(eventName, parameters);
    }

    public override void StartTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        PlayServices.AnalyticsAgent.StartTimedEvent(eventName, parameters);
    }

    public override void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        PlayServices.AnalyticsAgent.EndTimedEvent(eventName, parameters);
    }

    public override void LogError(string errorText, Exception e)
    {
        PlayServices.AnalyticsAgent.LogError(errorText, e);
    }
}
