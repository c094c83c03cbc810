/*
 * SDK version string, copied into the config whenever a setup key is decoded.
 */
namespace DravaRio {
	public static class TPSDKVersion {
		public static string version = "1.7.5";
	}
}
