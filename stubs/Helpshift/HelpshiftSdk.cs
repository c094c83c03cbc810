// Stand-in for the Helpshift help-desk SDK (Helpshift.HelpshiftSdk): calls are written to the log. Once
// registerDelegates() has run, the SDK's answers go out as Unity messages (as the native side's
// UnitySendMessage does) to the scene's root objects: showFAQs opens and at once closes a session
// (helpshiftSessionHasBegun, helpshiftSessionHasEnded); the notification count is 0
// (didReceiveNotificationCount "0" when asked asynchronously); the rate-app alert shows and is closed
// (alertToRateAppAction "close").
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;
        bool delegates;

        public static HelpshiftSdk getInstance() { return instance ?? (instance = new HelpshiftSdk()); }

        static void Log(string m) { Debug.Log("[Helpshift] " + m); }

        void Send(string method, string arg)
        {
            if (!delegates) return;
            BestHTTP.HTTPManager.Enqueue(() =>
            {
                foreach (GameObject go in Engine.Roots()) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            });
        }

        public void install() { Log("install"); }
        public void registerDelegates() { delegates = true; Log("registerDelegates"); }
        public void setUserIdentifier(string identifier) { Log("setUserIdentifier " + identifier); }
        public void setNameAndEmail(string userName, string email) { Log("setNameAndEmail " + userName + " <" + email + ">"); }
        public void showAlertToRateAppWithURL(string url)
        {
            Log("showAlertToRateAppWithURL " + url);
            Send("alertToRateAppAction", "close");
        }

        public void showFAQs()
        {
            Log("showFAQs");
            Send("helpshiftSessionHasBegun", "");
            Send("helpshiftSessionHasEnded", "");
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            Log("updateMetaData " + string.Join(", ", metaData.Select(p => p.Key + "=" + (p.Value is IEnumerable && !(p.Value is string) ? "[" + string.Join(",", ((IEnumerable)p.Value).Cast<object>()) + "]" : p.Value))));
        }

        public int getNotificationCount(bool isAsync)
        {
            Log("getNotificationCount async=" + isAsync);
            if (isAsync) Send("didReceiveNotificationCount", "0");
            return 0;
        }
    }
}
