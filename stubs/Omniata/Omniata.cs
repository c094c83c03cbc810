// Stand-in for the Omniata analytics SDK (OmniataSDK.Omniata): events are written to the log with their fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OmniataSDK
{
    public class Omniata
    {
        public enum LogLevel { Debug, Error }

        static Omniata instance;
        public static Omniata Instance { get { return instance ?? (instance = new Omniata()); } }

        string userId;

        /// <summary>
        /// apiKey is ignored here, unlike the real SDK, which sends it with the events it uploads;
        /// only the user id is kept for the log lines.
        /// </summary>
        public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
        {
            this.userId = userId;
            Debug.Log("[Omniata] launched org=" + org + " uid=" + userId + " log=" + logLevel);
        }

        public void EnablePushNotificationsFromTokenBytes(byte[] deviceToken)
        {
            Debug.Log("[Omniata] push enabled, token " + (deviceToken == null ? "none" : BitConverter.ToString(deviceToken).Replace("-", "")));
        }

        public void AutoEnableOmPushNotifications(string gcmSenderId) { Debug.Log("[Omniata] push enabled, GCM sender " + gcmSenderId); }

        public void TrackOm(string eventType, Dictionary<string, string> parameters)
        {
            Debug.Log("[Omniata] " + eventType + " uid=" + userId + Fields(parameters));
        }

        public void TrackOmRevenue(double total, string currencyCode, Dictionary<string, string> additionalParams)
        {
            Debug.Log("[Omniata] om_revenue uid=" + userId + " total=" + total + " currency_code=" + currencyCode + Fields(additionalParams));
        }

        static string Fields(Dictionary<string, string> d)
        {
            return d == null ? "" : string.Concat(d.Select(p => " " + p.Key + "=" + p.Value));
        }
    }
}
