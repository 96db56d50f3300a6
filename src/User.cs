/*
 * Holds the single persistent player profile and moves it between PlayerPrefs, Google Play saved
 * games and the game manager. The profile is the serialized S record plus a record-counter table
 * and a derived stat table. Awake keeps the first instance across scenes, subscribes to Google
 * Play events and starts sign-in, and the first connection event calls Load. Load reads the local
 * JSON save, or else asks for a cloud snapshot; each branch reaches OnLoadComplete, directly or
 * through ActionGameSaveLoaded. OnLoadComplete rebuilds records, initializes every saved entry and
 * recomputes stats before setting isInitLoadCompleted. Save writes JSON to PlayerPrefs and, when
 * connected, a cloud snapshot.
 */
using UnityEngine;

using System;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.Events;

public class User : SerializedMonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later User destroys its own GameObject, so other code reaches
	/// the profile through this field.
	/// </summary>
	public static User ins; //singleton instance

	private bool isEditor;
	[Button]
	public void DeleteAllSave()
	{
		PlayerPrefs.DeleteAll();
	}

	public string url;
	/// <summary>
	/// Everything persisted. Save serializes this whole object with Json.NET and Load replaces it
	/// wholesale, so references taken from the old s go stale after a load.
	/// </summary>
	public S s;

	[SerializeField] Texture2D dummySaveTex;

	[Serializable]
	public class S
	{
		public string id;
		public int curCraftBCnt;
		public int curStage;
		public bool isRemoveAd;
		public DateTime lastAdBoxOpenTime;
		public DateTime lastPlayTime;
		public List<Stat.S> statSs;
		public List<Skill.Battle.Active.S> skillBattleASs;
		public List<Skill.Battle.Passive.S> skillBattlePSs;
		public List<Skill.Craft.Active.S> skillCraftASs;
		public List<Skill.Craft.Passive.S> skillCraftPSs;
		public List<Skill.Craft.Enchant.S> skillCraftESs;
		public List<Item.Costume.S> costumeSs;
		public List<Item.Relic.S> relicSs;
		public List<Item.RelicAdv.S> relicAdvSs;
		public List<Record.S> records;
		public List<Quest.S> quests;
		public List<Present.S> presentSs;
		public List<Raid.S> bossSs;
		public List<Raid.S> defenseSs;
		public List<Boomerang.S> bSs;
		public List<bool> bLocks;
		/// <summary>
		/// AddMoney and UseMoney index this directly, so a save that lacks a currency key throws
		/// KeyNotFoundException there.
		/// </summary>
		public Dictionary<Money.Type, float> moneys;
	}

	public float version;

	//Stats
	[HideInInspector] public Dictionary<Stat.Type, Stat.S> stats = new Dictionary<Stat.Type, Stat.S>();
	/// <summary>
	/// Recomputes stats in a fixed order. It resets add and multi, then sums bonuses from battle
	/// and craft passives, costumes, relics and advanced relics into multi. Next it folds per-part
	/// and record-based bonuses into Pow, and finally computes each m. Every Find expects s.statSs
	/// to hold the referenced type; otherwise statS is null and a NullReferenceException follows. A
	/// duplicate type in statSs makes stats.Add throw.
	/// </summary>
	public void UpdateStats()
	{
		stats = new Dictionary<Stat.Type, Stat.S>();
		for (int i = 0; i < s.statSs.Count; i++)
		{
			var ss = s.statSs[i];
			ss.add = 0;
			ss.multi = 0;
			stats.Add(ss.t, ss);
		}
		//Battle-ball
		for (int i = 0; i < s.skillBattlePSs.Count; i++)
		{
			var ss = s.skillBattlePSs[i];
			var statS = s.statSs.Find(x => x.t == ss.ins.statType);
			// ApplyLv runs before val is read, so val matches the entry's saved lv.
			ss.ins.ApplyLv(ss.lv);
			var valType = ss.ins.valType;
			if (valType == ValType.Multiply)
				statS.i = ss.ins.val;
			else
				statS.multi += ss.ins.val;
		}
		//Craft
		for (int i = 0; i < s.skillCraftPSs.Count; i++)
		{
			var ss = s.skillCraftPSs[i];
			var statS = s.statSs.Find(x => x.t == ss.ins.statType);
			ss.ins.ApplyLv(ss.lv);
			var valType = ss.ins.valType;
			if (valType == ValType.Multiply)
				statS.i = ss.ins.val;
			else
				statS.multi += ss.ins.val;
		}
		//Costume
		for (int i = 0; i < s.costumeSs.Count; i++)
		{
			var cos = s.costumeSs[i];
			var statS = s.statSs.Find(x => x.t == cos.ins.statType);
			statS.multi += cos.ins.val;
		}
		//Relic
		for (int i = 0; i < s.relicSs.Count; i++)
		{
			var ss = s.relicSs[i];
			var statS0 = s.statSs.Find(x => x.t == ss.ins.stat0);
			var statS1 = s.statSs.Find(x => x.t == ss.ins.stat1);
			// Relic bonuses scale with q: statMulti0 of 0.05 with q of 3 adds 0.15 to the first
			// stat's multi.
			statS0.multi += ss.ins.statMulti0 * ss.q;
			statS1.multi += ss.ins.statMulti1 * ss.q;
		}
		//RelicAdv
		for (int i = 0; i < s.relicAdvSs.Count; i++)
		{
			var ss = s.relicAdvSs[i];
			var statS = s.statSs.Find(x => x.t == ss.ins.statType);
			statS.multi += ss.ins.val;
		}

		//나머지 공격력관련은 퍼센트 합해져서 루프문 밖에
		for (int i = 0; i < s.statSs.Count; i++)
		{
			var ss = s.statSs[i];
			switch (ss.t)
			{
				case Stat.Type.HeadPow:
					// A HeadPow multi of 0.02 with 5 Head costumes adds 0.1 to Pow's multi.
					var headPow = ss.multi * s.costumeSs.Count(x => x.type == Item.Costume.Type.Head);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.UBodyPow:
					headPow = ss.multi * s.costumeSs.Count(x => x.type == Item.Costume.Type.Upper);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.LBodyPow:
					headPow = ss.multi * s.costumeSs.Count(x => x.type == Item.Costume.Type.Lower);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.BagPow:
					headPow = ss.multi * s.costumeSs.Count(x => x.type == Item.Costume.Type.Bag);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.PetPow:
					headPow = ss.multi * s.costumeSs.Count(x => x.type == Item.Costume.Type.Pet);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_attendancePow:
					// Record-based bonuses are capped at 20 added to multi. For example,
					// ar_bossKillPow multi 0.1 with 3000 boss kills gives 0.1 * 3000 / 50 = 6.
					// These read records, which InitRecords must have filled first.
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.TotalAttendance].s.v);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_bossKillPow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.BossKill].s.v / 50f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_chestPow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.ChestOpen].s.v / 100f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_deathPow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.Death].s.v / 100f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_defensePow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.Defense].s.v / 50f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_dragonPow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.DragonEnter].s.v / 50f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.ar_dungeonPow:
					headPow = Mathf.Min(20, ss.multi * records[Record.Type.DungeonEnter].s.v / 50f);
					stats[Stat.Type.Pow].multi += headPow;
					break;
				case Stat.Type.Ar_dungeonRewardX2:
				case Stat.Type.Ar_moveSpeed:
					break;
			}
		}

		//셋된 값에다 퍼센트 한번에 곱하기. 셋 곱하기 나누기 하면 십의자리 이하 무시됨. 순서는 이 아래부터 정직하게 계산됨
		for (int i = 0; i < s.statSs.Count; i++)
		{
			var ss = s.statSs[i];
			// With add reset to 0 above, i of 100 and multi of 0.5 give m = 100 * 1.5 = 150, which
			// also becomes c.
			ss.m = ss.i * (1f + ss.multi) + ss.add;
			ss.c = ss.m;
		}

		// The notification is skipped while GM.ins is null, so stats can be computed before the
		// game manager exists.
		if (GM.ins)
			GM.ins.OnUserStatChanged();
	}

	//Records
	[SerializeField] Dictionary<Record.Type, Record> records = new Dictionary<Record.Type, Record>();
	void InitRecords()
	{
		records.Clear();
		for (int i = 0; i < s.records.Count; i++)
		{
			var ss = s.records[i];
			var record = new Record(ss);
			records.Add(record.s.t, record);
		}

	}

	//Money
	public void AddMoney(Money.Type type, float money)
	{
		s.moneys[type] += money;
		if (GM.ins)
			GM.ins.OnMoneyChanged(type, s.moneys[type]);
	}

	/// <summary>
	/// The balance is checked once, when the call is made. When it covers the cost and askUse is
	/// set, the deduction and actOnSuccess wait for the popup's Yes; otherwise they happen at once.
	/// On a shortfall, Gold only shows an error toast with duration 1.5. Other currencies get a
	/// popup whose Yes turns off the bottom toggle group and calls GM.ins.OnToggleOn(4).
	/// </summary>
	public void UseMoney(Money.Type type, float money, bool askUse, System.Action actOnSuccess)
	{
		if (s.moneys[type] >= money)
		{
			if (askUse)
			{
				Jui.ins.ShowPopupYesNo(JLang.Get("이 아이템을 구입하시겠습니까?", "Buy this item?"),
					() =>
					{
						// The balance is not checked again when Yes is chosen.
						s.moneys[type] -= money;
						if (GM.ins)
							GM.ins.OnMoneyChanged(type, s.moneys[type]);
						if (actOnSuccess != null)
							actOnSuccess();
					}, null);
			}
			else
			{
				s.moneys[type] -= money;
				if (GM.ins)
					GM.ins.OnMoneyChanged(type, s.moneys[type]);
				if (actOnSuccess != null)
					actOnSuccess();
			}
		}
		else
		{
			if (type == Money.Type.Gold)
			{
				Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("골드가 부족합니다.", "Nout enough gold"), 1.5f);
			}
			else
				Jui.ins.ShowPopupYesNo(JLang.Get(JLang.ToStr(Money.infos[type].name) + "가 부족합니다. 무료나 유료로 구입하시겠습니까?", "Not enough " + JLang.ToStr(Money.infos[type].name) + ". Get some free or buy?"), () =>
				{
					GM.ins.btmTglGroup.ToggleOffAll();
					GM.ins.OnToggleOn(4);
				}, () => { });
		}
	}

	public float GetRecordV(Record.Type type)
	{
		// Throws KeyNotFoundException if the loaded s.records had no entry of this type.
		return records[type].s.GetV();
	}

	public void SetRecord(Record.Type type, float val)
	{
		records[type].s.SetV(val);
	}

	void Awake()
	{
		if (ins == null)
		{
			ins = this;
			DontDestroyOnLoad(gameObject);
			isEditor = Application.platform == RuntimePlatform.WindowsEditor;

			// These are default balances set before any load; a loaded save replaces s, and this
			// dictionary with it.
			s.moneys = new Dictionary<Money.Type, float>()
			{
				{ Money.Type.Gold,    100},
				{ Money.Type.Ruby,    0},
				{ Money.Type.Emerald, 0},
				{ Money.Type.Dia,     0},
			};

			{ /* subscriptions */
				GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
				GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
				GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
				GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
				GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
				GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
				GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
				GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
				GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
			}

			// In the editor no sign-in is tried, and OnPlayerDisconnected loads at once. On a
			// device, Connect is called only when not already connected, and loading then comes
			// from the connection event handlers.
			if (isEditor) /* 구글로그인 초기화 */
				OnPlayerDisconnected();
			else
			{
				if (!GooglePlayConnection.Instance.IsConnected)
					GooglePlayConnection.Instance.Connect();
			}
		}
		else
			Destroy(gameObject);
	}

	public void ShowLeaderboard()
	{
		Debug.Log("UnityJ : ShowLeaderboard()");
		// Showing the board is a chain of callbacks: SubmitScore here, then OnScoreSubmited loads
		// the leaderboards, then OnLeaderBoardsLoaded opens the UI only on success.
		GooglePlayManager.Instance.SubmitScore("stage", ins.s.curStage, string.Empty);
	}

	public bool isInitLoadCompleted;
	void OnLoadComplete()
	{
		// Records must exist before the quest loop, since each quest's Init receives its Record
		// from records.
		InitRecords();
		//데이터 체크(초기화)
		for (int i = 0; i < s.skillBattleASs.Count; i++)
			s.skillBattleASs[i].Init(s.skillBattleASs[i].lv);
		for (int i = 0; i < s.skillBattlePSs.Count; i++)
			s.skillBattlePSs[i].Init(s.skillBattlePSs[i].lv);
		for (int i = 0; i < s.skillCraftASs.Count; i++)
			s.skillCraftASs[i].Init(s.skillCraftASs[i].lv);
		for (int i = 0; i < s.skillCraftPSs.Count; i++)
			s.skillCraftPSs[i].Init(s.skillCraftPSs[i].lv);
		// Enchant entries are initialized with their list index, while skill entries above get
		// their saved lv.
		for (int i = 0; i < s.skillCraftESs.Count; i++)
			s.skillCraftESs[i].Init(i);
		for (int i = 0; i < s.costumeSs.Count; i++)
			s.costumeSs[i].Init();
		for (int i = 0; i < s.relicSs.Count; i++)
			s.relicSs[i].Init();
		for (int i = 0; i < s.relicAdvSs.Count; i++)
			s.relicAdvSs[i].Init();
		for (int i = 0; i < s.quests.Count; i++)
			s.quests[i].Init(records[s.quests[i].recordType]);
		for (int i = 0; i < s.presentSs.Count; i++)
			s.presentSs[i].Init();
		// Stats are computed only after every entry is initialized, since UpdateStats reads each
		// entry's ins.
		UpdateStats();

		isInitLoadCompleted = true;
	}

	#region[Local]
	void OnApplicationFocus(bool focus)
	{
		// No save while the quit UI is active; otherwise a save happens only when focus is lost.
		if (UiQuit.ins && UiQuit.ins.isOnQuit)
			return;
		if (focus)
			return; //일단 다운시
		Debug.Log("UnityJ : OnApplicationFocus - " + focus);
		Save();                 //이거만 해줘도 될듯
	}
	void OnApplicationPause(bool pause)
	{
		if (!pause)
			return; //일단 다운시
		Debug.Log("UnityJ : OnApplicationPause - ");
		Save();
	}
	void OnApplicationQuit()
	{
		Debug.Log("UnityJ : OnApplicationQuit - ");
		Save();
	}

	public bool isSaving;

	/// <summary>
	/// Nothing is written while GM.ins is null. isSaving stays true until ActionGameSaveResult
	/// reports the cloud result, and is cleared at once when no cloud save is attempted.
	/// </summary>
	public void Save()
	{
		if (GM.ins == null)
			return;
		isSaving = true;
		string saveString = JsonConvert.SerializeObject(s);
		PlayerPrefs.SetString("save", saveString);  //로컬에 저장하는거 - UnityEngine.PlayerPrefs이거는 플레이프리팹스라고 보통 많이 쓰이는 로컬저장소라고 보면 됨
		Debug.Log("UnityJ : save " + s.bSs.Count);

		if (GooglePlaySavedGamesManager.Instance)
		{
			try
			{
				if (GooglePlayConnection.Instance.IsConnected)
				{
					Debug.Log("UnityJ : Cloud save (Connected) - cloud save " + saveString);
					GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("autoSave", "autoSave", dummySaveTex, saveString, 10L);
				}
				else
				{
					Debug.Log("UnityJ : Cloud save (Not Connected) - no cloud save " + saveString);
					isSaving = false;
				}
			}
			catch (Exception e)
			{
				Debug.Log("UnityJ : Save() exception - " + e.Message);
			}
		}
		else
		{
			Debug.Log("UnityJ : Cloud save (GooglePlaySavedGamesManager instance null) - no cloud save " + saveString);
			isSaving = false;
		}
	}

	public void Load()
	{
		Debug.Log("UnityJ : Load()");
		// A local save always wins over the cloud; the cloud snapshot is requested only when there
		// is no local save and the player is connected.
		if (PlayerPrefs.HasKey("save")) //로컬에 세이브파일이 있는경우
		{
			Debug.Log("UnityJ : 로컬세이브 파일 있음. 로컬세이브파일로 로드");
			s = JsonConvert.DeserializeObject<S>(PlayerPrefs.GetString("save"));
			OnLoadComplete();
		}
		else //로컬에 세이브파일이 없는경우
		{
			if (GooglePlayConnection.Instance.IsConnected) //이렇게 연결되었는지 검사해보는것도 있음
			{
				GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("autoSave");
			}
			else
			{
				if (isEditor)
					Debug.Log("UnityJ : 로컬 초기데이터로 진행 - 세이브파일 없고 에디터임.");
				else
					Debug.Log("UnityJ : 로컬 초기데이터로 진행 - 세이브파일 없고 구글릎레이서비스 커넥트 안됨");

				OnLoadComplete();
			}
		}
	}
	#endregion

	#region[Cloud]
	/// <summary>
	/// Lets only the first connection event, success or failure, trigger Load; later connections
	/// save instead.
	/// </summary>
	bool isFirstConnection = true;
	void OnPlayerConnected()
	{
		Debug.Log("UnityJ : OnPlayerConnected");
		if (isFirstConnection) //타이틀씬에서 첫 연결시
		{
			isFirstConnection = false;
			Debug.Log("UnityJ : OnPlayerConnected - first connection - load");
			Load(); // 타이틀에 있음
		}
		else
		{
			Debug.Log("UnityJ : OnPlayerConnected - not first connection - save");
			Save(); //인게임에서 씬넘어갈때마다 실행될거임
		}
	}

	void OnPlayerDisconnected()
	{
		// In the Windows editor every disconnect event calls Load, regardless of
		// isFirstConnection.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			Load();
			return;
		}
		if (isFirstConnection) //타이틀씬에서 첫 연결실패시
		{
			isFirstConnection = false;
			Debug.Log("UnityJ : OnPlayerDisconnected - first connection - load");
			Load(); // 타이틀에 있음
		}
		else
		{
			Debug.Log("UnityJ : OnPlayerDisconnected - not first connection - do nothing");
		}
	}

	void ActionConnectionResultReceived(GooglePlayConnectionResult result)
	{
		if (result.IsSuccess)
		{
			Debug.Log("UnityJ : Connected! id = " + GooglePlayManager.Instance.player.playerId);
		}
		else
		{
			Debug.Log("UnityJ : Connection failed with code: " + result.code);
		}
	}

	void OnLeaderBoardsLoaded(GooglePlayResult result)
	{
		Debug.Log("UnityJ : OnLeaderBoardsLoaded 0.09");
		if (result.IsSucceeded)
		{
			Debug.Log("UnityJ : OnLeaderBoardsLoaded succeed > " + result.Message);
			GooglePlayManager.Instance.ShowLeaderBoardsUI();
		}
		else
		{
			Debug.Log("UnityJ : OnLeaderBoardsLoaded fail > " + result.Message);
		}
	}

	void OnScoreSubmited(GP_LeaderboardResult result)
	{
		var lb = result.Leaderboard.Id;
		var message = result.Message;
		Debug.Log("UnityJ : Score Submit Result for leaderboard " + lb + " :" + message);
		GooglePlayManager.Instance.LoadLeaderBoards();
	}

	void ActionNewGameSaveRequest()
	{
		Debug.Log("UnityJ : ActionNewGameSaveRequest ");
	}

	void ActionGameSaveResult(GP_SpanshotLoadResult result)
	{
		if (result.IsSucceeded)
		{
			Debug.Log("UnityJ : ActionGameSaveResult 클라우드 세이브 성공 " + result.Message);
		}
		else
		{
			Debug.Log("UnityJ : ActionGameSaveResult 클라우드 세이브 실패 " + result.Message);
		}
		isSaving = false;
	}

	void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
	{
		if (result.IsSucceeded)
		{
			// A snapshot of 10 characters or fewer is treated as empty, and the current s is kept.
			if (result.Snapshot.stringData.Length > 10)
			{
				Debug.Log("UnityJ : a ActionGameSaveLoaded: 클라우드 로드 성공 - " + result.Snapshot.stringData);
				s = JsonConvert.DeserializeObject<S>(result.Snapshot.stringData);
			}
			else
			{
				Debug.Log("UnityJ : a ActionGameSaveLoaded: 클라우드 로드 실패 (result.Snapshot.stringData.Length <= 10). 초기데이터로 로드");
			}
		}
		else
		{
			Debug.Log("UnityJ : a ActionGameSaveLoaded: 클라우드 로드 실패. 초기데이터로 로드");
		}
		OnLoadComplete();
	}

	/// <summary>
	/// Picks between the two snapshots by LastModifiedTimestamp; when the timestamps are equal, the
	/// local one is kept.
	/// </summary>
	void ActionConflict(GP_SnapshotConflict result)
	{
		Debug.Log("UnityJ : Conflict Detected: " + result.Snapshot.stringData);
		GP_Snapshot local = result.Snapshot;
		GP_Snapshot server = result.ConflictingSnapshot;
		GP_Snapshot resolvedSnapshot = local; //일단 로컬로 하고 더 최신(largest lastmodifiedtimestamp)인경우 서버로 ㄱㄱ
		if (local.meta.LastModifiedTimestamp < server.meta.LastModifiedTimestamp)
		{
			resolvedSnapshot = server;
		}
		result.Resolve(resolvedSnapshot);
	}

	#endregion
}
