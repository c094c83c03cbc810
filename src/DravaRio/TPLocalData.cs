/*
 * Keeps SDK state in Unity PlayerPrefs under fixed "dravario.sdk." keys so it survives restarts:
 * the running spend total and currency, the current level, Tpdid, a first-launch marker, a
 * test-device flag and per-key generated GUIDs. Changing any key string makes existing devices
 * read the default value again.
 */
using System;

namespace DravaRio
{
	/// <summary>
	/// TPLocalData - local data container for data to be persited into the device
	/// </summary>
	public static class TPLocalData
	{
		/// <summary>
		/// Gets the local spend amount in base currency unit
		/// </summary>
		public static float LocalSpendAmount
		{
			// Returns 0 until a purchase has been recorded.
			get { return UnityEngine.PlayerPrefs.GetFloat("dravario.sdk.local_spend_amount",0f); }
		}

		public static float UpdateLocalSpendAmount(float newSpendAmount)
		{
			// Read, add, write: a stored 20 plus 4.99 stores and returns 24.99, and a negative
			// amount lowers the total.
			float localSpend = UnityEngine.PlayerPrefs.GetFloat("dravario.sdk.local_spend_amount",0f);
			float totalSpendAmount = localSpend + newSpendAmount;
			UnityEngine.PlayerPrefs.SetFloat("dravario.sdk.local_spend_amount",totalSpendAmount);
			return totalSpendAmount;
		}

		/// <summary>
		/// Gets or sets the local currency iso code.
		/// </summary>
		/// <value>The local currency iso code.</value>
		public static string LocalCurrencyIsoCode
		{
			get { return UnityEngine.PlayerPrefs.GetString("dravario.sdk.local_currency_iso_code",String.Empty); }
			set { UnityEngine.PlayerPrefs.SetString("dravario.sdk.local_currency_iso_code", value); }
		}

		/// <summary>
		/// Gets or sets the current level.
		/// </summary>
		/// <value>The current level.</value>
		public static string CurrentLevel
		{
			get { return UnityEngine.PlayerPrefs.GetString("dravario.sdk.current_level",String.Empty); }
			set { UnityEngine.PlayerPrefs.SetString("dravario.sdk.current_level", value); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is first launch.
		/// </summary>
		/// <value><c>true</c> if this instance is first launch; otherwise, <c>false</c>.</value>
		public static bool IsFirstLaunch
		{
			get 
			{ 
				// The first read on a device writes the marker and returns true; every later read,
				// even in the same session, returns false, so only the first caller sees true.
				if(UnityEngine.PlayerPrefs.HasKey("dravario.sdk.game_previously_lanched"))
				{
					return false;
				}
				else
				{
					// The key string is used exactly as written; existing installs are recognised
					// by it.
					UnityEngine.PlayerPrefs.SetInt("dravario.sdk.game_previously_lanched",1);
					return true;
				}
			}
		}
		
		public static string Tpdid
		{
			get { return UnityEngine.PlayerPrefs.GetString("dravario.sdk.tpdid",String.Empty); }
			set { UnityEngine.PlayerPrefs.SetString("dravario.sdk.tpdid", value); }
		}

        public static bool HasPersistedTestDeviceFlag
        {
            get 
            { 
                // Only the key's presence counts; the stored 1 is never read.
                if(UnityEngine.PlayerPrefs.HasKey("dravario.sdk.is_test_device"))
                {
                    return true;
                }
                return false;
            }
            set 
            { 
                if(value)
                {
                    UnityEngine.PlayerPrefs.SetInt("dravario.sdk.is_test_device", 1);
                }
                else
                {
                    // Clearing deletes the key rather than storing 0, because any stored value
                    // would read as true.
                    UnityEngine.PlayerPrefs.DeleteKey("dravario.sdk.is_test_device");
                }
            }
        }

		public static string GetLocalGuidWithKey(string key)
		{
			if(UnityEngine.PlayerPrefs.HasKey(key))
			{
				return UnityEngine.PlayerPrefs.GetString(key);
			}
			else
			{
				// The first call for a key stores a new GUID and every later call returns that
				// same string; a key that already holds any other string returns it unchanged.
				string newGuid = Guid.NewGuid().ToString();
				UnityEngine.PlayerPrefs.SetString(key, newGuid);
				return newGuid;
			}
		}
	}
}
