/*
 * Wraps a saved S that pairs a Record.Type with a float value. SetV stores any new value, and only
 * on an increase looks up the quest of the same type in the user's saved quests to refresh it and
 * maybe toast.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

public class Record
{
	public S s;
	public Record(S _s)
	{
		s = _s;
	}

	[Serializable]
	public class S
	{
		[HorizontalGroup("H"), HideLabel]
		public Type t;
		[HorizontalGroup("H"), HideLabel]
		public float v;

		public float GetV()
		{
			return v;
		}


		public void SetV(float _val)
		{
			// Equal or lower values are stored without any quest check.
			if (_val > v)
			{
				v = _val;
				Quest.S quest = User.ins.s.quests.Find(x => x.recordType == t);
				if (quest != null)
				{
					// The toast needs an exact match: with target 10, a jump from 9 to 12 shows
					// none.
					if (quest.targetVal == v)
						Jui.ins.ShowToast(Jui.Type.Notice, quest.ins.title + JLang.Get(" 성공\n퀘스트보상을 확인하세요.", " Success\nPlease check your quest reward."), 2f, false, true);
					// Needs the quest's ins and uiLi in place, so S.Init must have run.
					quest.ins.uiLi.UpdateUi();
				}
			}
			else
			{
				v = _val;
			}
		}
	}

	public enum Type
	{
		BIdxMax,
		MaxStage,
		Relic,
		Time,
		BMake,
		BMerge,
		MonsterKill,
		BossKill,
		Defense,

		TotalAttendance,
		AttendaceIdx,
		Death,
		ChestOpen,
		DungeonEnter,
		DragonEnter,
	}
}
