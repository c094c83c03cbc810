/*
 * Wraps the Helpshift help desk. The SDK is installed lazily on first use, seeded with the
 * player's id, name and email, and then shows FAQs or a rating prompt. Player tags live in a
 * static list shared by every instance and are sent, lowercased, with the metadata each time help
 * is shown.
 */
using System;
using System.Collections.Generic;
using Helpshift;
using UnityEngine;

namespace DravaRio
{
	public class CustomerSupportManager
	{
        private HelpshiftSdk _help;
		/// <summary>
		/// Static, so tags added through any instance or the static methods are seen by all; each
		/// constructor call appends another "android".
		/// </summary>
		private static List<string> _playerTags;

		public CustomerSupportManager()
        {
            AddPlayerTags(new List<string>{"android"});
        }

        public bool Installed { get { return _help != null; } }
        
        /// <summary>
        /// Installing reads the id, name and email from DravaRioSDK once; later changes go through
        /// SetPlayerID or SetPlayerNameAndEmail, which do nothing until installed.
        /// </summary>
        public void InstallHelpshift()
        {
            if(_help == null)
            {
                _help = HelpshiftSdk.getInstance();
				_help.install();

                if (!string.IsNullOrEmpty(DravaRioSDK.Instance.PlayerID))
                {
                    _help.setUserIdentifier(DravaRioSDK.Instance.PlayerID);
                }

                // Runs when either value is present, so the other may be passed empty.
                if (!string.IsNullOrEmpty(DravaRioSDK.Instance.PlayerFullName) || !string.IsNullOrEmpty(DravaRioSDK.Instance.PlayerEmail))
                {
					_help.setNameAndEmail(DravaRioSDK.Instance.PlayerFullName, DravaRioSDK.Instance.PlayerEmail);
                }
                               
				_help.registerDelegates();
            }
            else
            {
                TPLogger.Log("Helpshift already installed", true);    
            }
        }

		public bool ShowHelp(Dictionary<string, string> playerMetadata)
        {
            if(!Installed)
            {
                InstallHelpshift();
            }

			UpdateMetaData(playerMetadata);
            _help.showFAQs();
            // Always true here, because InstallHelpshift has set _help if it was missing.
            return Installed;
        }

		public void ShowAppRatingDialog(string reviewUrl)
		{			
			if(!Installed)
            {
                InstallHelpshift();
            }

			_help.showAlertToRateAppWithURL(reviewUrl);
		}

        private void UpdateMetaData(Dictionary<string, string> playerMetadata)
        {
            Dictionary<string, object> additionalParams = new Dictionary<string, object>();
            if(playerMetadata != null)
            {
                foreach(KeyValuePair<string, string> pair in playerMetadata)
                {
                    additionalParams.Add(pair.Key, pair.Value);
                }

                // sandbox_mode is added only when playerMetadata is non-null.
                if (DravaRioSDK.Instance.SandboxMode)
                {
                    additionalParams.Add("sandbox_mode", true);
                }
            }
            if(_playerTags != null)
            {
                List<string> realTags = new List<string>();
                foreach(string tag in _playerTags)
                {
                    // Example: stored tags "Android" and "local_payer" are sent as ["android",
                    // "local_payer"]; the stored list keeps its original case.
                    realTags.Add(tag.ToLowerInvariant());
                }
				additionalParams.Add("hs-tags", realTags.ToArray());
            }
			// Nothing is sent when there is no metadata and no tag list.
			if(additionalParams.Count > 0)
			{
				_help.updateMetaData(additionalParams);
			}
        }
        
        public void GetNotificationCount()
        {
            
            if(Installed)
            {
                _help.getNotificationCount(true);
            }
            else
            {
                Debug.Log("Can't get notification count, please call InstallHelpshift or ShowHelp first");    
            }
            
        }
        
        public void SetPlayerID(string id)
        {
            if(Installed)
            {
                 _help.setUserIdentifier(id);            
            }
        }
        
        public void SetPlayerNameAndEmail(string name, string email)
        {
            if(Installed)
            {
				_help.setNameAndEmail(name, email);
            }
        }

		public static void AddPlayerTags(List<string> tags)
        {
			if(_playerTags == null)
			{
				_playerTags = new List<string>();
			}
            // Duplicates are kept, so a tag added twice appears twice in hs-tags.
            _playerTags.AddRange(tags);
        }
        
        public static void RemovePlayerTags(List<string> tags)
        {
			if(_playerTags != null)
			{
				foreach(string tag in tags)
	            {
	                try
	                {
	                    // List.Remove drops only the first match, so a tag added twice must be
	                    // removed twice.
	                    _playerTags.Remove(tag);   
	                }
	                catch(Exception)
	                {
	                
	                }
	            }
			}
        }
        
    }
}
