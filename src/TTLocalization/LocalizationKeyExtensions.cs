// Localization helpers for LocalizationKey (ScreenManager imports this namespace for key.T()).
namespace TTLocalization
{
	public static class LocalizationKeyExtensions
	{
		/// <summary>
		/// The key's text in the current language (same as iLoc.T(key)).
		/// </summary>
		public static LocalizedString T(this LocalizationKey key)
		{
			return iLoc.T(key);
		}
	}
}
