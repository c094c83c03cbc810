/*
 * Holds the analytics organisation, a production flag and paired iOS and Android development and
 * production API keys. The constructor fixes the organisation and mode, the two setters fill the
 * key pairs, and GetApiKey picks one key from them.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace DravaRio
{
	public class OmniataConfig
	{
		public OmniataConfig(string omOrg, bool productionMode)
		{
			Org = omOrg;
			ProductionMode = productionMode;
		}

		public string IosDevelopmentApiKey { get; private set; }
		public string IosProductionApiKey { get; private set; }

		public string AndroidDevelopmentApiKey { get; private set; }
		public string AndroidProductionApiKey { get; private set; }

		public string UserId { get; set; }
		public string Org { get; private set; }

		public bool ProductionMode { get; private set; }

		public void SetDevelopmentApiKeys(string iosKey, string androidKey)
		{
			IosDevelopmentApiKey = iosKey;
			AndroidDevelopmentApiKey = androidKey;
		}

		public void SetProductionApiKeys(string iosKey, string androidKey)
		{
			IosProductionApiKey = iosKey;
			AndroidProductionApiKey = androidKey;
		}

		/// <summary>
		/// Chooses between the two Android keys by ProductionMode; the iOS keys set above are not
		/// consulted here.
		/// </summary>
		public string GetApiKey()
		{
			return ProductionMode ? AndroidProductionApiKey : AndroidDevelopmentApiKey;
		}
	}
}
