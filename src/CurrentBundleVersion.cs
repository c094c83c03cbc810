// The app's version, as plain values.
// buildNumber is compared with the remote config's latestAndroidVersion to offer updates.
public static class CurrentBundleVersion
{
	public static readonly string version = "1.0.0";
	public static readonly int buildNumber = 1;
}
