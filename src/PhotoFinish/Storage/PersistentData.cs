// The player's save. Every RecordWriter (registered managers plus the scene's
// MonoBehaviour writers) writes its part of one MainRecord, kept as JSON in
// <persistentDataPath>/save.json. Changes mark the data dirty; a hidden ticker writes it about once
// a second (not during gameplay), a forced sync on the next frame (the setters mark before they assign). Load() reads it back at start.
// A sign-in (AWSManager identity change) takes the Facebook profile into the user, synchronizes, lifts
// the sign-in's input lock and raises OnSynchronize.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace PhotoFinish.Storage
{
	public static class PersistentData
	{
		public delegate void SynchronizeHandler();
		public static event SynchronizeHandler OnSynchronize;

		private const string FILE_NAME = "save.json";
		private const float SYNC_INTERVAL = 1f;

		private static readonly List<RecordWriter> _registered = new List<RecordWriter>();
		private static readonly HashSet<RecordWriter> _known = new HashSet<RecordWriter>();
		private static MainRecord _record;
		private static bool _isDirty;
		private static bool _forceSync;
		private static bool _isLoaded;
		private static bool _isGameplayActive;
		private static bool _isSyncStopped;
		private static bool _isBusy;
		private static float _lastSyncTime;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
		}

		/// <summary>
		/// Adds a writer that is not a scene MonoBehaviour (the static managers). If the save is
		/// already loaded, the writer reads its part at once.
		/// </summary>
		public static void Register(RecordWriter writer)
		{
			if (writer == null || _registered.Contains(writer))
				return;
			_registered.Add(writer);
			if (_isLoaded)
				Feed(writer);
		}

		/// <summary>
		/// Reads save.json (if any) into every writer and raises OnSynchronize.
		/// </summary>
		public static void Load()
		{
			_record = null;
			if (File.Exists(FilePath))
			{
				try
				{
					_record = JsonConvert.DeserializeObject<MainRecord>(File.ReadAllText(FilePath));
				}
				catch (Exception e)
				{
					Logger.Error("Could not read the save, starting fresh: " + e.Message);
				}
			}
			if (_record == null)
				_record = new MainRecord();

			_isLoaded = true;
			_isDirty = false;
			_isBusy = true;
			try
			{
				_known.Clear();
				foreach (RecordWriter writer in Writers())
					Feed(writer);
			}
			finally
			{
				_isBusy = false;
			}
			_lastSyncTime = Time.unscaledTime;

			AWSManager.OnIdentityChange -= HandleIdentityChange;
			AWSManager.OnIdentityChange += HandleIdentityChange;
			EnsureTicker();
			RaiseSynchronize();
		}

		/// <summary>
		/// Marks the data as changed. forceSync writes it now instead of at the next periodic check.
		/// </summary>
		public static void SetDirty(bool forceSync)
		{
			_isDirty = true;
			_forceSync |= forceSync;
		}

		/// <summary>
		/// While gameplay is active the periodic save waits; forced syncs still write.
		/// </summary>
		public static void SetIsGameplayActive(bool isActive)
		{
			_isGameplayActive = isActive;
		}

		public static void DebugStopSyncing()
		{
			_isSyncStopped = true;
		}

		public static void DebugResumeSyncing()
		{
			_isSyncStopped = false;
		}

		private static void Tick()
		{
			if (_isDirty && (_forceSync || !_isGameplayActive && Time.unscaledTime - _lastSyncTime >= SYNC_INTERVAL))
				Sync();
		}

		private static void Sync()
		{
			if (!_isLoaded || _isSyncStopped || _isBusy)
				return;

			_isBusy = true;
			try
			{
				foreach (RecordWriter writer in Writers())
				{
					if (!_known.Contains(writer))
						Feed(writer);
					writer.WriteRecord(_record);
				}

				string path = FilePath;
				File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(_record, Formatting.Indented,
					new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
				File.Move(path + ".tmp", path, true);
				_isDirty = _forceSync = false;
			}
			finally
			{
				_isBusy = false;
			}
			_lastSyncTime = Time.unscaledTime;
		}

		// A writer seen for the first time (e.g. from a newly loaded scene) first takes the saved
		// state, so its defaults do not overwrite it.
		private static void Feed(RecordWriter writer)
		{
			_known.Add(writer);
			writer.ReadRecord(_record);
		}

		private static List<RecordWriter> Writers()
		{
			List<RecordWriter> writers = new List<RecordWriter>(_registered);
			foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (mb is RecordWriter && !writers.Contains((RecordWriter)mb))
					writers.Add((RecordWriter)mb);
			}
			_known.RemoveWhere(w => w is UnityEngine.Object && (UnityEngine.Object)w == null);
			return writers;
		}

		private static void HandleIdentityChange()
		{
			FacebookManager.GraphData fb = FacebookManager.Instance != null ? FacebookManager.Instance.graphData : null;
			if (fb != null && UserDataManager.Instance != null)
			{
				User user = UserDataManager.Instance.userData;
				user.facebookId = fb.id;
				user.firstName = fb.firstName;
				user.lastName = fb.lastName;
				user.email = fb.email;
			}
			if (InputThief.Instance != null)
				InputThief.Instance.Deactivate();
			Sync();
			RaiseSynchronize();
		}

		private static void RaiseSynchronize()
		{
			if (OnSynchronize != null)
				OnSynchronize();
		}

		private static void EnsureTicker()
		{
			if (UnityEngine.Object.FindObjectOfType<PersistentDataTicker>() != null)
				return;
			GameObject go = new GameObject("PersistentDataTicker");
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.AddComponent<PersistentDataTicker>();
		}

		private class PersistentDataTicker : MonoBehaviour
		{
			void Update()
			{
				Tick();
			}
		}
	}
}
