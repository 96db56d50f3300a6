/*
 * Builds a catalog of repeatable quests, one per listed Record.Type, each paying 10 ruby. S holds
 * the saved record type and target value; S.Init copies the catalog entry for that type and binds
 * the saved S and a Record to the copy. The title is rebuilt from a placeholder template and the
 * current target. Claiming a reward advances the target or spends the record, refreshes uiLi, then
 * pays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class Quest
{
	public S s;
	public float money;
	private string title_;
	private string titleI;
	public Money.Type moneyType;

	public Record record;
	public UiQuestLi uiLi;

	public static List<Quest> all;
	public Quest(Record.Type _recordType, string _titleKo, string _titleEn, Money.Type _moneyType, float _money)
	{
		s = new S();
		s.recordType = _recordType;
		// This goes through the setter into title_; titleI keeps the template with its
		// placeholders, which the getter reads.
		title = JLang.Get(_titleKo, _titleEn);
		titleI = JLang.Get(_titleKo, _titleEn);
		moneyType = _moneyType;
		money = _money;
	}

	public string title
	{
		get
		{
			float v = s.targetVal;
			switch (s.recordType)
			{
				case Record.Type.MaxStage:
					// Example: targetVal 23 gives chapter 3 and area "3-4 ", with the trailing
					// space.
					int chapter = (int)v / 10 + 1;
					string area = chapter + "-" + (v % 10 + 1) + " ";
					title_ = titleI.Replace("[v0]", area);
					break;
				default:
					// Example: targetVal 5 turns "Find Lv.[v0+1] boomerang" into "Find Lv.6
					// boomerang".
					title_ = titleI.Replace("[v0]", v.ToString());
					title_ = title_.Replace("[v0+1]", (v + 1).ToString());
					break;
			}
			return title_;
		}
		set
		{
			title_ = value;
		}
	}
	/// <summary>
	/// Stage and boomerang quests raise the target by one; Relic jumps to the next multiple of 10
	/// above the current record; other types subtract the target from the record. uiLi must be set.
	/// </summary>
	public void OnRecieveReward()
	{
		switch (s.recordType)
		{
			case Record.Type.MaxStage:
			case Record.Type.BIdxMax:
				s.targetVal++;
				break;
			case Record.Type.Relic:
				// Example: record 27 gives floor(2.7)+1 = 3, so target 30; a record of 30 gives
				// 40.
				s.targetVal = (Mathf.Floor(User.ins.GetRecordV(s.recordType) / 10) + 1) * 10;
				break;
			default:
				// Example: record 15 with target 10 leaves 5 counted toward the next claim.
				User.ins.SetRecord(s.recordType, User.ins.GetRecordV(s.recordType) - s.targetVal);
				break;
		}
		uiLi.UpdateUi();
		User.ins.AddMoney(moneyType, money);
	}

	static Quest()
	{
		List<Quest> all = new List<Quest>();

		Record.Type t = Record.Type.BIdxMax;
		all.Add(new Quest(t, "[v0+1]번째 부메랑 획득", "Find Lv.[v0+1] boomerang", Money.Type.Ruby, 10));
		t = Record.Type.MaxStage;
		all.Add(new Quest(t, "[v0]스테이지 달성", "Succeed stage [v0]", Money.Type.Ruby, 10));
		t = Record.Type.Relic;
		all.Add(new Quest(t, "[v0]개 유물 보유", "Geat [v0] relics", Money.Type.Ruby, 10));
		t = Record.Type.Time;
		all.Add(new Quest(t, "[v0]초 접속", "Play [v0]sec.", Money.Type.Ruby, 10));
		t = Record.Type.BMake;
		all.Add(new Quest(t, "[v0]회 부메랑 제작", "Craft [v0] boomerangs", Money.Type.Ruby, 10));
		t = Record.Type.BMerge;
		all.Add(new Quest(t, "[v0]회 부메랑 합성", "Combine [v0] boomerangs", Money.Type.Ruby, 10));
		t = Record.Type.MonsterKill;
		all.Add(new Quest(t, "몬스터 사냥 [v0]회", "Kill [v0] monsters", Money.Type.Ruby, 10));
		t = Record.Type.BossKill;
		all.Add(new Quest(t, "보스 사냥 [v0]회", "Kill [v0] bosses", Money.Type.Ruby, 10));
		t = Record.Type.Defense;
		all.Add(new Quest(t, "방어전 [v0]회 성공", "Succeed [v0] defense", Money.Type.Ruby, 10));
		Quest.all = all;
	}

	[Serializable]
	public class S
	{
		[HorizontalGroup("H"), HideLabel]
		public Record.Type recordType;
		[HorizontalGroup("H")]
		public float targetVal;
		[NonSerialized]
		public Quest ins;
		public void Init(Record record)
		{
			// Only nine of the Record.Type values have a catalog entry; for the others Find
			// returns null and the call throws.
			ins = (Quest)Quest.all.Find(x => x.s.recordType == recordType).MemberwiseClone();
			ins.s = this;
			ins.record = record;
		}
	}
}
