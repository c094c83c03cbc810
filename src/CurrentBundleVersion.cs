// Game code: the app's version (a build-generated class in the original), plain values here.
// buildNumber is compared with the remote config's latestAndroidVersion to offer updates.
public static class CurrentBundleVersion
{
	public static readonly string version = "1.0.0";
	public static readonly int buildNumber = 1;
}
