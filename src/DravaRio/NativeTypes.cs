/*
 * Data that comes from the Android side: the device info JSON of NativeAppInfo.getCompleteDeviceInfo and the
 * runtime permission answers (RawStatus is Android's value: 0 granted, -1 denied).
 */
namespace DravaRio
{
	public class AndroidNativeInfo
	{
		public string packageName;
		public string versionName;
		public string versionCode;
		public string androidId;
		public string deviceFamily;
		public string osVersionRelease;
	}

	public enum AndroidPermissionStatus
	{
		Granted,
		Denied
	}

	public enum AndroidPermissionStatusResponse
	{
		Success,
		Denied,
		Error
	}

	public class AndroidPermissionRequestResult
	{
		public string Permission;
		public AndroidPermissionStatus Status;
		public int RawStatus;
		public bool NeverAskAgain;
	}
}
