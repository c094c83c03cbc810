using System.Collections.Generic;
using PhotoFinish.Storage;

// Saved part of AchievementManager: the ids of the achievements already earned.
[System.Serializable]
public class AchievementRecord
{
	public List<string> completed;
}

// Keeps the player's achievements ("ach_firstmajor", "ach_maxupgrade", ...). Each one is earned once;
// earning it is logged, reported to analytics and saved (MainRecord.achievementRecord). Created on
// first use, when it also registers with the save.
public class AchievementManager : RecordWriter
{
	private static AchievementManager _instance;
	public static AchievementManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AchievementManager();
				PersistentData.Register(_instance);
			}
			return _instance;
		}
	}

	private List<string> _completed = new List<string>();

	public void SetAchievementComplete(string id)
	{
		if (string.IsNullOrEmpty(id) || _completed.Contains(id))
		{
			return;
		}

		_completed.Add(id);
		Logger.Info("Achievement complete: " + id, "cyan");

		if (TTAnalyticsManager.Instance != null)
		{
			TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Info, "achievement", id);
		}
		PersistentData.SetDirty(false);
	}

	public void WriteRecord(MainRecord mainRecord)
	{
		AchievementRecord record = new AchievementRecord();
		record.completed = new List<string>(_completed);
		mainRecord.achievementRecord = record;
	}

	public void ReadRecord(MainRecord mainRecord)
	{
		_completed = new List<string>();
		if (mainRecord.achievementRecord != null && mainRecord.achievementRecord.completed != null)
		{
			_completed.AddRange(mainRecord.achievementRecord.completed);
		}
	}
}
