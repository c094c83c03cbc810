/*
 * Keeps a list of pending local notifications saved in PlayerPrefs and copies it into
 * DravaRio.DravaRioSDK. Initialize creates the single instance, which subscribes to
 * DeviceSettings: turning the notifications setting on schedules the retention set, and turning it
 * off cancels everything. Each Schedule call loads the JSON list, replaces or appends one entry,
 * clears all platform notifications, reschedules the entries that are still in the future, and
 * saves those entries back. Initialize has to run before Schedule, because Schedule goes through
 * the static instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class LocalNotifications
{
	private enum RetentionNotificationType { COME_BACK_D1, COME_BACK_D2, COME_BACK_D3, COME_BACK_D7, COME_BACK_D14, COME_BACK_D21, COME_BACK_D30 }

	private static readonly string NotificationsSettingKey = "setting.notifications";
	private static readonly string ScheduleNotificationsKey = "notifications.scheduledNotifs";
	private string _title;

	private class Notification
	{
		public string type;
		public string title;
		public string message;
		public string time;
		public string sound;
	}
	
	public static void Initialize(string notificationTitles)
	{
		// Only the first call builds the instance; a title passed in a later call is ignored.
		if (_instance == null)
		{
			_instance = new LocalNotifications(notificationTitles);
		}
	}
	
	public LocalNotifications(string notificationTitles)
	{
		_title = notificationTitles;
		DeviceSettings.OnSettingChanged += HandleOnSettingChanged;
	}

	~LocalNotifications ()
	{
		DeviceSettings.OnSettingChanged -= HandleOnSettingChanged;
	}

	public static bool AreNotificationsEnabled()
	{
		return DeviceSettings.IsEnabled(NotificationsSettingKey);
	}

	void HandleOnSettingChanged (string settingName, bool settingValue)
	{
		if (settingName == NotificationsSettingKey)
		{
			// Turning notifications on schedules the whole retention set; turning them off clears
			// both the platform queue and the stored list.
			if (settingValue)
			{
				ScheduleRetentionNotifications();
			}
			else
			{
				CancelAll();
			}
		}
	}
	
	public static void Schedule(string message, int timeInSecs, string notificationType)
	{
		_instance._Schedule(message, timeInSecs, notificationType);
	}
	
	void _Schedule(string message, int timeInSecs, string notificationType)
	{
		// While notifications are disabled, nothing is scheduled and the stored list stays as it
		// is.
		if (AreNotificationsEnabled())
		{
			Logger.Info(string.Format("Replacing local notif of type {0} with: {1} ({2})",
									  notificationType, _title, message), "orange");
			List<Notification> allNotifs = new List<Notification>();
			if (PlayerPrefs.HasKey(ScheduleNotificationsKey))
			{
				string allSerialized = PlayerPrefs.GetString(ScheduleNotificationsKey);
				allNotifs = JsonConvert.DeserializeObject<List<Notification>>(allSerialized);
			}
			
			// The target time is stored as a "u"-format UTC string, so timeInSecs 86400 becomes
			// now plus one day, to the second.
			string timeToSend = RecordUtils.Serialize(TTDateTime.Now.AddSeconds(timeInSecs));
			
			bool addNewNotif = true;
			
			// A null type always appends a new entry. A named type overwrites the first stored
			// entry of that type, so repeated calls with the same type move that reminder instead
			// of stacking copies.
			if (notificationType != null)
			{
				foreach (Notification n in allNotifs)
				{
					if (n.type == notificationType)
					{
						n.title = _title;
						n.message = message;
						n.time = timeToSend;
						n.sound = null;
		
						addNewNotif = false;
						break;
					}
				}
			}
			
			if (addNewNotif)
			{
				Notification notif = new Notification();
				notif.type = notificationType;
				notif.title = _title;
				notif.message = message;
				notif.time = timeToSend;
				notif.sound = null;

				allNotifs.Add(notif);
			}

			// The SDK takes delays relative to now, so every stored entry is cleared and then
			// rescheduled with the time it has left.
			DravaRio.DravaRioSDK.Instance.ClearAllLocalNotifications();
			
			List<Notification> keepScheduled = new List<Notification>();
			foreach (Notification n in allNotifs)
			{
				TTDateTime nullTime = TTDateTime.FromUnixTime(0);
				// A missing or unparseable time falls back to the Unix epoch, which is in the
				// past, so that entry is dropped. For example, an entry due 300 seconds ago gives
				// a timeToGo of -300 and is neither rescheduled nor kept.
				TTDateTime nTime = RecordUtils.GetValueOrDefault(n.time, nullTime);
				int timeToGo = (int)(nTime - TTDateTime.Now).TotalSeconds;
				if (timeToGo > 0)
				{
					DravaRio.DravaRioSDK.Instance.ScheduleLocalNotification(n.title,
		 				                                                       			  n.message,
			                                                                          timeToGo,
			                                                                          null);
					keepScheduled.Add(n);
				}
			}
			
			// Only future entries are written back, so the stored list is pruned on every call.
			string sendAll = JsonConvert.SerializeObject(keepScheduled);
			PlayerPrefs.SetString(ScheduleNotificationsKey, sendAll);
		}
	}
	
	public static void Schedule(string message, int timeInSecs)
	{
		Schedule(message, timeInSecs, null);
	}

	public static void CancelAll()
	{
		DravaRio.DravaRioSDK.Instance.ClearAllLocalNotifications();
		PlayerPrefs.DeleteKey(ScheduleNotificationsKey);
 	}

	/// <summary>
	/// Each of the seven calls runs the full load, clear, reschedule and save cycle, and the type
	/// names keep a second run from duplicating reminders. The 30-day delay is 60*60*24*30 =
	/// 2,592,000 seconds.
	/// </summary>
	public static void ScheduleRetentionNotifications()
	{
		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayOne), Helpers.SecondSpans.ONE_DAY,
		         RetentionNotificationType.COME_BACK_D1.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayTwo), Helpers.SecondSpans.TWO_DAYS,
		         RetentionNotificationType.COME_BACK_D2.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayThree), Helpers.SecondSpans.THREE_DAYS,
		         RetentionNotificationType.COME_BACK_D3.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DaySeven), Helpers.SecondSpans.SEVEN_DAYS,
		         RetentionNotificationType.COME_BACK_D7.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayFourteen), Helpers.SecondSpans.FOURTEEN_DAYS,
		         RetentionNotificationType.COME_BACK_D14.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayTwentyOne), Helpers.SecondSpans.TWENTYONE_DAYS,
		         RetentionNotificationType.COME_BACK_D21.ToString());

		Schedule(iLoc.T(LocalizationKey.LocalRetentionNotif_DayThirty), 60 * 60 * 24 * 30,
		         RetentionNotificationType.COME_BACK_D30.ToString());
	}

	private static LocalNotifications _instance;
}
