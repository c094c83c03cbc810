/*
 * Shared envelope types. Request pairs an action name with any payload object. Response carries an
 * errorType string, a message and a payload kept as a JObject so it can be turned into any type.
 * ErrorTypes holds the error type strings, SUCCESS among them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleZa
{
	public class ErrorTypes
	{
		public static readonly string SUCCESS = "SUCCESS";
		public static readonly string AUTHENTICATION = "AUTHENTICATION";
		public static readonly string AUTHORIZATION = "AUTHORIZATION";
		public static readonly string INVALID_ACTION = "INVALID_ACTION";
		public static readonly string INVALID_REQUEST = "INVALID_REQUEST";
		public static readonly string SYSTEM = "SYSTEM";
	}

	class Request
	{
		[JsonProperty(Required = Required.Always)]
		public string action;

		[JsonProperty(Required = Required.Always)]
		public object payload;
	} 
	
	class Response
	{
		[JsonProperty(Required = Required.Always)]
		public string errorType;

		[JsonProperty(Required = Required.Always)]
		public string errorMessage;
		
		[JsonProperty(Required = Required.Always)]
		public JObject payload;
	} 
}
