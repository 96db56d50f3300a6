/*
 * Builds a fixed catalog of one-time ruby gifts in the static constructor. S is the saved
 * per-player state of one gift, its id and received flag. S.Init copies the catalog entry with
 * that id and points the copy's s at the saved state, so Use reads and writes the saved flag. Init
 * must run and uiLi must be set before Use is called.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class Present
{
	public static List<Present> all;

	public S s;
	public string title;
	public string desc;
	public Money.Type moneyType;
	public float money;
	public UiPresentLi uiLi;
	protected Action actOnTake;
	public Present(string id, string _titleKo, string _titleEn, string _descKo, string _descEn, float _money, Action _actOnTake)
	{
		s = new S();
		s.id = id;
		title = JLang.Get(_titleKo, _titleEn);
		desc = JLang.Get(_descKo, _descEn);
		money = _money;
		moneyType = Money.Type.Ruby;
		actOnTake = _actOnTake;
	}

	/// <summary>
	/// The received flag makes every call after the first do nothing; it is set before money is
	/// credited, uiLi is refreshed and the optional action runs.
	/// </summary>
	public void Use()
	{
		if (s.receive)
			return;

		s.receive = true;
		User.ins.AddMoney(moneyType, money);
		uiLi.UpdateUi();

		if (actOnTake != null)
			actOnTake();
	}

	static Present()
	{
		List<Present> all = new List<Present>();
		all.Add(new Present("0", "부메랑 에볼루션", "Boomerang evolution", "설치해주셔서 감사합니다.", "Thanks for playing", 30, null));
		all.Add(new Present("1", "부메랑 방향 바꾸기", "Change boomerng direction", "화면을 드래그해서 부메랑 방향을 바꿀수 있습니다.", "Change boomerng shoot direction by dragging", 30, null));
		all.Add(new Present("2", "리뷰하기", "Review", "리뷰부탁드려요~", "Please review this game", 30, () => { Application.OpenURL(User.ins.url); }));
		all.Add(new Present("3", "코스튬과 펫", "Costume ang pet", "보유하고 있으면 능력치가 강화됩니다.", "Costume and pet reinforce boomerng hero", 30, null));
		all.Add(new Present("4", "출석체크", "Attendance check", "매일매일 무료 선물을 드립니다", "Get a free gift every day", 30, null));
		all.Add(new Present("5", "무료 루비", "Free ruby", "일정 시간마다 무료루비가 생성됩니다.", "Free ruby every hour", 30, null));
		Present.all = all;
	}

	[Serializable]
	public class S
	{
		[HorizontalGroup("H"), HideLabel]
		[ValueDropdown("GetIds")]
		public string id;
		[HorizontalGroup("H"), HideLabel]
		public bool receive;

		[NonSerialized]
		public Present ins;
		/// <summary>
		/// Supplies the Odin dropdown on id with every catalog id, in catalog order.
		/// </summary>
		public static List<string> GetIds()
		{
			List<string> l = new List<string>();
			for (int i = 0; i < Present.all.Count; i++)
			{
				l.Add(Present.all[i].s.id);
			}
			return l;
		}
		public void Init()
		{
			// Find yields null for an id not in the catalog, and the call then throws; the shallow
			// copy shares title, desc, uiLi and actOnTake with the catalog entry.
			ins = (Present)Present.all.Find(x => x.s.id == id).MemberwiseClone();
			// Rebinding s makes the copy use this saved state instead of the catalog's own S.
			ins.s = this;
		}
	}
}
