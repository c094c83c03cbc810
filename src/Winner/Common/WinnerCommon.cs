// The Winner.Common namespace, named by a using in TripleCrownIntroScreenScript; that file uses nothing
// from it, so it only declares this marker to make the namespace exist.
namespace Winner.Common
{
	internal static class WinnerCommon
	{
	}
}
