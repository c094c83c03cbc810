// Client for the game's web services behind the API gateway: Call sends the request as JSON to
// scheme://host + canonicalUri (POST) and hands the parsed JSON answer
// to onSuccess. A transport failure or an unreadable error answer is retried numRetries times, then
// onFailure runs.
using System;
using System.Text;
using BestHTTP;
using Newtonsoft.Json;

public static class TTAwsApiGateway
{
	public static void Call<Q, A>(string host, string canonicalUri, Q requestObject, Action<A> onSuccess, Action onFailure, int numRetries = 0, string scheme = "https")
	{
		Uri uri = new Uri(scheme + "://" + host + canonicalUri);
		int retriesLeft = numRetries;

		HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
		{
			if (req.State == HTTPRequestStates.Finished && resp != null)
			{
				A answer = default(A);
				try
				{
					answer = JsonConvert.DeserializeObject<A>(resp.DataAsText);
				}
				catch (Exception e)
				{
					Logger.Error("Unreadable answer from " + uri + " (HTTP " + resp.StatusCode + ")");
					Logger.Exception(e);
				}
				if (answer != null)
				{
					if (onSuccess != null)
					{
						onSuccess(answer);
					}
					return;
				}
				if (resp.IsSuccess)
				{
					// a well-delivered answer that does not parse will not parse on a retry either
					if (onFailure != null)
					{
						onFailure();
					}
					return;
				}
			}
			else
			{
				Logger.Error("Request to " + uri + " failed: " + req.State + (req.Exception != null ? " " + req.Exception.Message : string.Empty));
			}

			if (retriesLeft > 0)
			{
				retriesLeft--;
				req.Send();
			}
			else if (onFailure != null)
			{
				onFailure();
			}
		});

		request.AddHeader("Accept", "application/json");
		request.AddHeader("Content-Type", "application/json");
		request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestObject));
		request.Send();
	}
}
