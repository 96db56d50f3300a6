/*
 * Defines static catalogs of boss raids and defense raids, each holding an id, a localized title
 * and ruby and emerald reward ranges. S is per-raid saved state: a cleared flag and the next time
 * a trial is allowed, plus a UI list item that is not serialized. Mode tells the boss and defense
 * kinds apart.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Raid
{
	public string id;
	public string title;

	/// <summary>
	/// Reward bounds as min and max pairs; every catalog entry keeps min no greater than max.
	/// </summary>
	public int minRuby;
	public int maxRuby;
	public int minEmerald;
	public int maxEmerald;

	public static List<Raid> allBosses;
	public static List<Raid> allDefenses;

	public Raid(string _id, string _titleKo, string _titleEn, int _minRuby, int _maxRuby, int _minEmerald, int _maxEmerald)
	{
		id = _id;
		title = JLang.Get(_titleKo, _titleEn);
		minRuby = _minRuby;
		maxRuby = _maxRuby;
		minEmerald = _minEmerald;
		maxEmerald = _maxEmerald;
	}

	[Serializable]
	public class S
	{
		public bool isCleared;
		/// <summary>
		/// Saved with the rest of S as the earliest time the raid can next be tried.
		/// </summary>
		public DateTime nextTrialTime;

		/// <summary>
		/// Kept out of serialization because it points at a live UI object.
		/// </summary>
		[NonSerialized]
		public UiRaidLi uiLi;
	}

	public enum Mode
	{
		Boss,
		Defense
	}

	static Raid()
	{
		// Bosses in order: emerald ranges grow from 1–2 to 10–20, and ruby widens from 1–1 to 1–2
		// starting at bossE1.
		List<Raid> allBosses = new List<Raid>();
		allBosses.Add(new Raid("bossA1", "거신", "Giant", 1, 1, 1, 2));
		allBosses.Add(new Raid("bossA2", "폭열주먹 거신", "Stone fist giant", 1, 1, 1, 2));
		allBosses.Add(new Raid("bossB1", "핑크핑크 거신", "Pink pink giant", 1, 1, 2, 4));
		allBosses.Add(new Raid("bossB2", "사막 거신 ", "Desert giant", 1, 1, 2, 4));
		allBosses.Add(new Raid("bossC1", "물의 거신", "Water giant", 1, 1, 3, 6));
		allBosses.Add(new Raid("bossC2", "황금 거신", "Golden giant", 1, 1, 3, 6));
		allBosses.Add(new Raid("bossD1", "바람의 거신", "Wind giant", 1, 1, 4, 8));
		allBosses.Add(new Raid("bossD2", "삿갓 거신 ", "Bamboo hat giant", 1, 1, 4, 8));
		allBosses.Add(new Raid("bossE1", "미친 해골전차", "Crazy skull tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossE2", "폭주 해골전차", "Insane skull tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossF1", "악어 전차", "Crocodile tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossF2", "화염룡 전차", "Fire dragon tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossG1", "수룡 전차", "Water dragon tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossG2", "케르베로스 전차", "Kerberos tank", 1, 2, 10, 20));
		allBosses.Add(new Raid("bossH", "궁극의 오리전차", "Ultimate duck tank", 1, 2, 10, 20));
		Raid.allBosses = allBosses;

		List<Raid> allDefenses = new List<Raid>();
		// All five entries share the id "defense1"; only list position and the label passed as the
		// Korean title differ, along with the rewards.
		allDefenses.Add(new Raid("defense1", "defense1", string.Empty, 1, 1, 1, 2));
		allDefenses.Add(new Raid("defense1", "defense2", string.Empty, 1, 1, 2, 4));
		allDefenses.Add(new Raid("defense1", "defense3", string.Empty, 1, 1, 3, 6));
		allDefenses.Add(new Raid("defense1", "defense4", string.Empty, 1, 1, 4, 8));
		allDefenses.Add(new Raid("defense1", "defense5", string.Empty, 1, 2, 10, 20));
		Raid.allDefenses = allDefenses;
	}
}
