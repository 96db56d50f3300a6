/*
 * Static lookup tables for currencies and stats. Each table is built once in a static constructor
 * and keyed by its enum, and each entry holds a display name given as a Korean/English pair.
 * Money.Info also loads a sprite and a Money3D asset from Resources. Stat.S is the per-stat record
 * that is saved with the user and recomputed by User.UpdateStats.
 */
using UnityEngine;

using System;

using System.Collections.Generic;

using Random = UnityEngine.Random;

using Sirenix.OdinInspector;

public class Money
{
	/// <summary>
	/// Filled with one Info per Type by the static constructor. User.UseMoney reads it to name the
	/// currency in its shortage popup.
	/// </summary>
	public static Dictionary<Type, Info> infos;

	public class Info
	{
		public JLang.Data name { get; private set; }
		public Sprite icon;
		public Money3D p3d;

		public Info(string koName, string enName)
		{
			this.name = new JLang.Data(koName, enName);
			// Resources are loaded only in play mode, so icon and p3d stay null when this runs in
			// the editor. The path uses the English name, not the enum name: Dia resolves to
			// Moneys/Diamond.
			if (Application.isPlaying)
			{
				this.icon = Resources.Load<Sprite>("Moneys/" + this.name.en);
				this.p3d = Resources.Load<Money3D>("Moneys/" + this.name.en);
			}
		}
	}

	public enum Type
	{
		Gold,
		Ruby,
		Emerald,
		Dia,
	}

	static Money()
	{
		var _infos = new Dictionary<Type, Info>() { };
		_infos.Add(Type.Gold, new Info("골드", "Gold"));
		_infos.Add(Type.Ruby, new Info("루비", "Ruby"));
		_infos.Add(Type.Emerald, new Info("에메랄드", "Emerald"));
		_infos.Add(Type.Dia, new Info("다이아", "Diamond"));
		infos = _infos;
	}
}
public class Stat
{
	/// <summary>
	/// The static constructor adds 20 entries. Enum members such as AttackSpeed, AdditionalB and
	/// the Ar_/ar_ ones get no title here, so indexing all with them throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<Type, Stat> all;

	public Stat(string _titleKo, string _titleEn)
	{
		title = JLang.Get(_titleKo, _titleEn);
	}

	public string title { get; private set; }


	/// <summary>
	/// The stored fields are t, i, c and l. The NonSerialized add, multi and m are rebuilt by
	/// User.UpdateStats as m = i * (1 + multi) + add, and m is then copied into c.
	/// </summary>
	[Serializable]

	public class S

	{

		[HorizontalGroup("row0", width: 100)][HideLabel]
		public Type t;

		[HorizontalGroup("row0")][HideLabel]
		public float i;

		[HorizontalGroup("row0")] [HideLabel]
		public float c;

		[NonSerialized]
		[HorizontalGroup("row0")]
		[HideLabel, ShowInInspector, ReadOnly]
		public float add;

		[NonSerialized]
		[HorizontalGroup("row0")]
		[HideLabel, ShowInInspector, ReadOnly]
		public float multi;

		[NonSerialized]
		[HorizontalGroup("row0")]
		[HideLabel, ShowInInspector, ReadOnly]
		public float m;

		[HorizontalGroup("row0", width: 20)][HideLabel]
		public float l = 1;

		Dictionary<object, float> multies = new Dictionary<object, float>();
	}

	/// <summary>
	/// Saved Stat.S entries store t as the enum's integer value. Inserting or reordering members
	/// here would shift saved stats to other types.
	/// </summary>
	public enum Type
	{
		Pow,        //공격력
		Hp,			//체력
		Gold,        //추가 골드
		CriChance,  //크리티컬 확률
		CriRate,    //크리티컬 데미지
		MaxBCnt,    //부메랑 최대 갯수
		MaxCraftBCnt,    //부메랑 제작 최대 갯수
		BCraftInterval, //부메랑 제작 간격
		BUpChance,  //부메랑 레벨업 확률
		AttackSpeed,//투척 속도
		AdditionalB,//발사투구, 복제
		GenBX2,     //부메랑 두개생성
		MergeBX2,   //부메랑 병합시 하나더 생성
		DigRubyX2,  //루비 두개생성
		DigEmeraldX2,//에메랄드 두개생성
		HeadPow,//파츠
		UBodyPow,
		LBodyPow,
		BagPow,
		PetPow,
		Skill0Cool,//스킬
		Skill1Cool,
		Ar_dungeonRewardX2,
		Ar_moveSpeed,
		ar_chestPow,
		ar_attendancePow,
		ar_bossKillPow,
		ar_defensePow,
		ar_deathPow,
		ar_dungeonPow,
		ar_dragonPow,
		AttendaceReward
	}

	static Stat()
	{
		var _all = new Dictionary<Type, Stat>() { };
		_all.Add(Type.Pow, new Stat("공격력", "Power"));
		_all.Add(Type.Hp, new Stat("체력", "HP"));
		_all.Add(Type.Gold, new Stat("골드 획득량", "Gold"));
		_all.Add(Type.CriChance, new Stat("크리티컬 확률", "Critical Chance"));
		_all.Add(Type.CriRate, new Stat("크리티컬 데미지", "Critical Damage"));
		_all.Add(Type.MaxBCnt, new Stat("부메랑 최대 보유수", "Max boomerang"));
		_all.Add(Type.MaxCraftBCnt, new Stat("부메랑 최대 제작수", "Max crafting"));
		_all.Add(Type.BCraftInterval, new Stat("부메랄 제작시간", "Crafting duration"));
		_all.Add(Type.BUpChance, new Stat("부메랑 레벨업 생성 확률", "Boomerang level up chance"));
		_all.Add(Type.GenBX2, new Stat("부메랑 2개 제작", "Craft 2 boomerangs"));
		_all.Add(Type.MergeBX2, new Stat("부메랑 2개 합성", "Merge 2 boomerangs"));
		_all.Add(Type.DigRubyX2, new Stat("루비 2개 생성", "Make 2 rubies"));
		_all.Add(Type.DigEmeraldX2, new Stat("에메랄드 2개 생성", "Make 2 emeralds"));
		_all.Add(Type.HeadPow, new Stat("머리파츠 보유 갯수당 공격력", "Power per head part"));
		_all.Add(Type.UBodyPow, new Stat("상반신파츠 보유 갯수당 공격력", "Power per upper body part"));
		_all.Add(Type.LBodyPow, new Stat("하반신파츠 보유 갯수당 공격력", "Power per lower body part"));
		_all.Add(Type.BagPow, new Stat("가방 보유 갯수당 공격력", "Power per bag"));
		_all.Add(Type.PetPow, new Stat("펫 보유 갯수당 공격력", "Power per pet"));
		_all.Add(Type.Skill0Cool, new Stat("스킬 1 쿨타임", "Skill 1 cooldown"));
		_all.Add(Type.Skill1Cool, new Stat("스킬 2 쿨타임", "Skill 2 cooldown"));
		all = _all;
	}
}
