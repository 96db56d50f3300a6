// Stand-in for the Google Play games plugin (sign-in, saved-game snapshots, leaderboards): a local player and a file beside PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class GooglePlayConnectionResult {
	public bool IsSuccess;
	public int code;	// 0 when signed in
}

public class GooglePlayResult {
	public bool IsSucceeded;
	public string Message;
}

public class GP_Leaderboard {
	public string Id;
}

public class GP_LeaderboardResult : GooglePlayResult {
	public GP_Leaderboard Leaderboard;
}

public class GP_Player {
	public string playerId;
}

public class GP_SnapshotMeta {
	public long LastModifiedTimestamp;	// unix milliseconds
}

public class GP_Snapshot {
	public string stringData;
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}

public class GP_SpanshotLoadResult : GooglePlayResult {
	public GP_Snapshot Snapshot;
}

public class GP_SnapshotConflict {
	public GP_Snapshot Snapshot;			// the one kept on this device
	public GP_Snapshot ConflictingSnapshot;	// the one on the server
	internal string name;

	public void Resolve(GP_Snapshot snapshot) {
		GP_Store.Edit(d => {
			GP_Store.Saved saved;
			if (!d.snapshots.TryGetValue(name, out saved)) d.snapshots[name] = saved = new GP_Store.Saved();
			saved.data = snapshot.stringData;
			saved.modified = snapshot.meta.LastModifiedTimestamp;
		});
		Debug.Log("GooglePlay : conflict on '" + name + "' resolved");
	}
}

/// <summary>The play-services side: state, the later-frame answers and the file. Reset with the world.</summary>
static class GP_Store {
	public class Saved {
		public string description;
		public string data;
		public long playedTime;
		public long modified;
	}
	public class Data {
		public Dictionary<string, Saved> snapshots = new Dictionary<string, Saved>();
		public Dictionary<string, long> scores = new Dictionary<string, long>();
	}

	/// <summary>
	/// Every run uses the same fixed player id. Google Play gives each signed-in account its own
	/// id.
	/// </summary>
	public const string playerId = "local_player";
	public static bool connected;
	static int generation;

	static GP_Store() {
		Engine.WorldReset += () => {
			generation++;
			connected = false;
		};
	}

	/// <summary>Runs a on the next frame, unless the world is reset before.</summary>
	public static void Later(Action a) {
		int g = generation;
		Engine.NextFrame(() => { if (g == generation) a(); });
	}

	static string FilePath {
		get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)), "googleplay.json"); }
	}

	public static Data Read() {
		string path = FilePath;
		if (!File.Exists(path)) return new Data();
		return JsonConvert.DeserializeObject<Data>(File.ReadAllText(path)) ?? new Data();
	}

	public static void Edit(Action<Data> change) {
		Data d = Read();
		change(d);
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(d, Formatting.Indented));
	}

	public static long Now() {
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public static GP_Snapshot ToSnapshot(Saved s) {
		var snap = new GP_Snapshot { stringData = s.data };
		snap.meta.LastModifiedTimestamp = s.modified;
		return snap;
	}
}

public class GooglePlayConnection {
	static GooglePlayConnection ins;
	static GooglePlayConnection() { Engine.WorldReset += Reset; }
	public static GooglePlayConnection Instance {
		get { return ins ?? (ins = new GooglePlayConnection()); }
	}
	public static implicit operator bool(GooglePlayConnection o) { return o != null; }

	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public bool IsConnected { get { return GP_Store.connected; } }

	/// <summary>Signs in the local player; the answer comes on the next frame.</summary>
	public void Connect() {
		GP_Store.Later(() => {
			if (GP_Store.connected) return;
			// Sign-in always succeeds here. With Google Play it can fail or be cancelled by the
			// player.
			GP_Store.connected = true;
			GooglePlayManager.Instance.player = new GP_Player { playerId = GP_Store.playerId };
			Debug.Log("GooglePlay : signed in as " + GP_Store.playerId);
			ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { IsSuccess = true, code = 0 });
			ActionPlayerConnected?.Invoke();
		});
	}

	static void Reset() {
		ins = null;
		ActionPlayerConnected = null;
		ActionPlayerDisconnected = null;
		ActionConnectionResultReceived = null;
	}
}

public class GooglePlaySavedGamesManager {
	static GooglePlaySavedGamesManager ins;
	static GooglePlaySavedGamesManager() { Engine.WorldReset += Reset; }
	public static GooglePlaySavedGamesManager Instance {
		get { return ins ?? (ins = new GooglePlaySavedGamesManager()); }
	}
	public static implicit operator bool(GooglePlaySavedGamesManager o) { return o != null; }

	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action ActionNewGameSaveRequest;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
	public static event Action<GP_SnapshotConflict> ActionConflict;

	/// <summary>Creates or overwrites the snapshot called name (the cover image is not kept); ActionGameSaveResult answers on the next frame.</summary>
	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime) {
		GP_Snapshot snap = null;
		if (GP_Store.connected) {
			var saved = new GP_Store.Saved { description = description, data = data, playedTime = playedTime, modified = GP_Store.Now() };
			GP_Store.Edit(d => d.snapshots[name] = saved);
			snap = GP_Store.ToSnapshot(saved);
		}
		GP_Store.Later(() => ActionGameSaveResult?.Invoke(snap != null
			? new GP_SpanshotLoadResult { IsSucceeded = true, Message = "snapshot '" + name + "' saved", Snapshot = snap }
			: new GP_SpanshotLoadResult { IsSucceeded = false, Message = "not signed in" }));
	}

	/// <summary>ActionGameSaveLoaded answers on the next frame; a name never saved fails.</summary>
	public void LoadSpanshotByName(string name) {
		GP_Store.Later(() => {
			GP_Store.Saved saved;
			GP_SpanshotLoadResult result;
			if (!GP_Store.connected)
				result = new GP_SpanshotLoadResult { IsSucceeded = false, Message = "not signed in" };
			else if (!GP_Store.Read().snapshots.TryGetValue(name, out saved))
				result = new GP_SpanshotLoadResult { IsSucceeded = false, Message = "no snapshot named '" + name + "'" };
			else
				result = new GP_SpanshotLoadResult { IsSucceeded = true, Message = "snapshot '" + name + "' loaded", Snapshot = GP_Store.ToSnapshot(saved) };
			ActionGameSaveLoaded?.Invoke(result);
		});
	}

	/// <summary>Host side (tests): the server holds another version of the snapshot called name. ActionConflict fires on the next
	/// frame with the stored snapshot and the server's; Resolve stores the chosen one under name.</summary>
	public static void RaiseConflict(string name, string serverData, long serverTimestamp) {
		GP_Store.Saved saved;
		if (!GP_Store.Read().snapshots.TryGetValue(name, out saved))
			throw new ArgumentException("no stored snapshot named '" + name + "' to conflict with", "name");
		var server = new GP_Snapshot { stringData = serverData };
		server.meta.LastModifiedTimestamp = serverTimestamp;
		var conflict = new GP_SnapshotConflict { name = name, Snapshot = GP_Store.ToSnapshot(saved), ConflictingSnapshot = server };
		GP_Store.Later(() => ActionConflict?.Invoke(conflict));
	}

	static void Reset() {
		ins = null;
		ActionGameSaveLoaded = null;
		ActionNewGameSaveRequest = null;
		ActionGameSaveResult = null;
		ActionConflict = null;
	}
}

public class GooglePlayManager {
	static GooglePlayManager ins;
	static GooglePlayManager() { Engine.WorldReset += Reset; }
	public static GooglePlayManager Instance {
		get { return ins ?? (ins = new GooglePlayManager()); }
	}
	public static implicit operator bool(GooglePlayManager o) { return o != null; }

	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;

	public GP_Player player;	// set when signed in

	/// <summary>Keeps the best score of the leaderboard; ActionScoreSubmited answers on the next frame.</summary>
	public void SubmitScore(string leaderboardId, long score, string tag) {
		GP_Store.Later(() => {
			var result = new GP_LeaderboardResult { Leaderboard = new GP_Leaderboard { Id = leaderboardId } };
			if (!GP_Store.connected) {
				result.IsSucceeded = false;
				result.Message = "not signed in";
			} else {
				long best = score;
				GP_Store.Edit(d => {
					long old;
					// The larger score is always kept. A Google Play leaderboard can instead be
					// set so that the smaller score is best.
					if (d.scores.TryGetValue(leaderboardId, out old) && old > best) best = old;
					d.scores[leaderboardId] = best;
				});
				result.IsSucceeded = true;
				result.Message = "score " + score + " submitted, best " + best;
			}
			ActionScoreSubmited?.Invoke(result);
		});
	}

	public void LoadLeaderBoards() {
		GP_Store.Later(() => ActionLeaderboardsLoaded?.Invoke(GP_Store.connected
			? new GooglePlayResult { IsSucceeded = true, Message = GP_Store.Read().scores.Count + " leaderboard(s) loaded" }
			: new GooglePlayResult { IsSucceeded = false, Message = "not signed in" }));
	}

	/// <summary>Prints the kept scores.</summary>
	public void ShowLeaderBoardsUI() {
		// Google Play opens its leaderboard screen. This stub only logs the scores kept in the
		// local file, and it does so even when not signed in.
		var scores = GP_Store.Read().scores;
		Debug.Log("GooglePlay : leaderboards (" + GP_Store.playerId + ")" + (scores.Count == 0 ? " - no scores" : ""));
		foreach (var kv in scores.OrderBy(x => x.Key))
			Debug.Log("GooglePlay :   " + kv.Key + " = " + kv.Value);
	}

	static void Reset() {
		ins = null;
		ActionScoreSubmited = null;
		ActionLeaderboardsLoaded = null;
	}
}
