/*
 * Sends a purchase receipt as a JSON POST from a Unity coroutine. PostReceipt packs the
 * transaction ID, receipt payload, bundle ID and a fixed platform string into ReceiptData, then
 * starts PostReceiptRoutine on the given MonoBehaviour. That routine serializes the data, posts it
 * with an API-key header, waits for the reply and logs the outcome. The host sits in a static
 * field, so each call replaces the last one stored.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Experimental.Networking;

namespace DravaRio {
    public static class ReceiptUploader {
        const string _receiptPostEndpoint = "https://collector.example/receipts";
        static MonoBehaviour _host;

        public static void PostReceipt(MonoBehaviour host, string transactionId, string receiptPayload) {
            _host = host;

            var receiptData = new ReceiptData();
            receiptData.transaction = transactionId;
            receiptData.receipt = receiptPayload;
            // BundleId is assigned only by TPDeviceInfo.SetDeviceInfo, so it is null here unless
            // that ran first.
            receiptData.game = TPDeviceInfo.BundleId;
            receiptData.platform = "android";

            _host.StartCoroutine(PostReceiptRoutine(receiptData));
        }

        static IEnumerator PostReceiptRoutine(ReceiptData receiptData) {
            // create a form to attach header to the web request (this sets the content-type to application/x-www-form-urlencoded)
            WWWForm form = new WWWForm();
            form.AddField("placeholder", "none"); //IMPORTANT: content-type x-www-form-urlencoded cannot have an empty body or else the whole header is thrown out!

            byte[] transmitData = Encoding.UTF8.GetBytes(JsonUtility.ToJson(receiptData));

            using (UnityWebRequest webRequest = UnityWebRequest.Post(ReceiptUploader._receiptPostEndpoint, form)) {
                var uploadHandler = new UploadHandlerRaw(transmitData);
                // The raw handler replaces the body built from the form, so the JSON bytes are
                // what gets uploaded.
                webRequest.uploadHandler = uploadHandler;
                webRequest.SetRequestHeader("x-api-key", DravaRioSDK.Instance.AppConfig.TpApiKey);

                // Request and wait for the desired page.
                yield return webRequest.Send();

                if (webRequest.isError) {
                    TPLogger.LogWarning("Receipt upload failed:\n" + webRequest.error, false);
                } else {
                    TPLogger.Log($"Receipt for transaction ID {receiptData.transaction} posted", false);
                }
            }
        }

        class ReceiptData {
            public string transaction;
            public string receipt;
            public string platform;
            public string game;
        }
    }
}
