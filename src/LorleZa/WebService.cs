/*
 * Calls a web service action through TTAwsApiGateway and routes the outcome to one of two optional
 * callbacks. Call fixes the host, the prod stage path and https, then RawCall wraps the request
 * object with its action name. On success the payload is converted to A, and a conversion error
 * reports SYSTEM with an empty message. A non-success response passes on its own error type and
 * message, and a transport failure also reports SYSTEM.
 */
using System;

namespace LorleZa {
	public class WebService {
		public static void Call<Q, A>(string service, string action, Q requestObject, Action<A> successCallback = null, Action<string, string> failureCallback = null, int numRetries = 0) {
			string stage = "prod";
			string host = "webservices-api.example";
			string canonicalUri = "/" + stage + "/" + service;

			RawCall<Q, A>(host, canonicalUri, action, requestObject, successCallback, failureCallback, numRetries, "https");
		}

		public static void RawCall<Q, A>(string host, string canonicalUri, string action, Q requestObject, Action<A> successCallback, Action<string, string> failureCallback, int numRetries, string scheme) {
			Logger.Debug(string.Format("Calling webservice {0} at host: {1} url: {2}", action, host, canonicalUri));

			Request request = new Request();
			request.action = action;
			request.payload = requestObject;

			TTAwsApiGateway.Call<Request, Response>(
				host,
				canonicalUri,
				request,
				(Response response) => {
					if (response.errorType == ErrorTypes.SUCCESS) {
						try {
							A payload = response.payload.ToObject<A>();
							if (successCallback != null) {
								// Exceptions thrown by the success callback are logged here, so
								// they don't also trigger the failure callback.
								try {
									successCallback(payload);
								} catch (Exception e) {
									Logger.Error(string.Format("Success callback for {0} threw exception", canonicalUri));
									Logger.Exception(e);
								}
							}
						} catch (Exception e) {
							Logger.Error("Could not parse response to service: " + canonicalUri);
							Logger.Exception(e);
							if (failureCallback != null) {
								failureCallback(ErrorTypes.SYSTEM, string.Empty);
							}
						}
					} else {
						if (failureCallback != null) {
							failureCallback(response.errorType, response.errorMessage);
						}
					}
				},
				() => {
					if (failureCallback != null) {
						failureCallback(ErrorTypes.SYSTEM, string.Empty);
					}
				},
				numRetries,
				scheme);
		}
	}
}
