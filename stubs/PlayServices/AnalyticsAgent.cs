// Stands in for the analytics service's agent: each event, timed event and error is written to the
// log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayServices
{
    public static class AnalyticsAgent
    {
        public static void Init(Action<bool> done)
        {
            Debug.Log("Analytics: started");
            done(true);
        }

        public static void LogEvent(string name, Dictionary<string, string> parameters)
        {
            Debug.Log("Analytics: event " + name + Format(parameters));
        }

        public static void StartTimedEvent(string name, Dictionary<string, string> parameters)
        {
            Debug.Log("Analytics: timed event started " + name + Format(parameters));
        }

        public static void EndTimedEvent(string name, Dictionary<string, string> parameters)
        {
            Debug.Log("Analytics: timed event ended " + name + Format(parameters));
        }

        public static void LogError(string text, Exception e)
        {
            Debug.Log("Analytics: error " + text + (e != null ? " (" + e.Message + ")" : ""));
        }

        private static string Format(Dictionary<string, string> parameters)
        {
            return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
