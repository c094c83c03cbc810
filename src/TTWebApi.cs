/*
 * Sends JSON requests with BestHTTP and passes the parsed reply to a callback. The generic Call
 * serializes the request object to UTF-8 JSON, adds a Content-Type header and hands the bytes to
 * the byte-level Call, which posts them; Get sends a GET with no body. Both handlers treat a
 * Finished request as success only when the body parses to a non-null A and the response reports
 * success; otherwise they call failureCallback. A request that ends in any other state is logged
 * and resent while retries remain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using Newtonsoft.Json;

public class TTWebApi
{
	public static void Call<Q, A>(string url, Q requestObject, Action<A> successCallback, Action failureCallback, int numRetries = 0)
	{
		string body = JsonConvert.SerializeObject(requestObject);
		byte[] bytes = Encoding.UTF8.GetBytes(body);

		var headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");

		Call(url, bytes, headers, successCallback, failureCallback, numRetries);
	}

	public static void Call<A>(string url, byte[] payload, IDictionary<string, string> headers, Action<A> successCallback, Action failureCallback, int numRetries = 0)
	{
		Logger.Debug("Making web post to "+url);
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
			{
				if (req.State == HTTPRequestStates.Finished)
				{
					Logger.Info("Request Finished Successfully!", "cyan");
					Logger.Debug("Received response: "+resp.DataAsText);
					// A parse exception is logged and leaves webResponse at its default, which is
					// null for a reference type, so failureCallback runs.
					A webResponse = default(A);
					try
					{
						webResponse = JsonConvert.DeserializeObject<A>(resp.DataAsText);
					}
					catch (Exception e)
					{
						Logger.Exception(e);
					}
					// A finished request with a non-success status is never retried and goes
					// straight to failureCallback.
					if (webResponse == null || !resp.IsSuccess)
					{
						failureCallback();
					}
					else
					{
						successCallback(webResponse);
					}
				}
				else
				{ 
					switch (req.State)
					{
					case HTTPRequestStates.Aborted:
						Logger.Warning("Request Aborted!");
						break;
					case HTTPRequestStates.Error:
						if (req.Exception == null)
						{
							Logger.Error("Request Finished with Error!");
						}
						else
						{
							Logger.Exception(req.Exception);
						}
						break;
					case HTTPRequestStates.ConnectionTimedOut:
						Logger.Error("Connection Timed Out!");
						break;
					case HTTPRequestStates.TimedOut:
						Logger.Error("Processing the request Timed Out!");
						break;
					}
					// The lambda captures numRetries, so every resend of the same request
					// decrements one shared count. With numRetries 2, a request is sent at most
					// three times before failureCallback runs once.
					if (numRetries > 0)
					{
						numRetries--;
						req.Send();
					}
					else
					{
						failureCallback();
					}
				}
			});

		foreach (var item in headers)
		{
			request.AddHeader(item.Key, item.Value);
		}

		request.RawData = payload;
		request.Send();
	}

	public static void Get<A>(string url, Action<A> successCallback, Action failureCallback, int numRetries = 0)
	{
		Logger.Debug("Making web get to "+url);
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
			{
				if (req.State == HTTPRequestStates.Finished)
				{
					Logger.Info("Request Finished Successfully!", "cyan");
					Logger.Debug("Received response: "+resp.DataAsText);
					A webResponse = default(A);
					try
					{
						webResponse = JsonConvert.DeserializeObject<A>(resp.DataAsText);
					}
					catch (Exception e)
					{
						Logger.Exception(e);
					}
					if (webResponse == null || !resp.IsSuccess)
					{
						failureCallback();
					}
					else
					{
						successCallback(webResponse);
					}
				}
				else
				{ 
					switch (req.State)
					{
					case HTTPRequestStates.Aborted:
						Logger.Warning("Request Aborted!");
						break;
					case HTTPRequestStates.Error:
						if (req.Exception == null)
						{
							Logger.Error("Request Finished with Error!");
						}
						else
						{
							Logger.Exception(req.Exception);
						}
						break;
					case HTTPRequestStates.ConnectionTimedOut:
						Logger.Error("Connection Timed Out!");
						break;
					case HTTPRequestStates.TimedOut:
						Logger.Error("Processing the request Timed Out!");
						break;
					}
					if (numRetries > 0)
					{
						numRetries--;
						req.Send();
					}
					else
					{
						failureCallback();
					}
				}
			});
		// Handles the reply the same way as the POST Call, with the same shared retry count, but
		// sets no headers or body.
		request.Send();
	}
}
