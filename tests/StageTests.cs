/*
 * Plays stages in the simulated game and checks spawning, throws, hits and enchants, creature
 * attacks, coin drops, stage progress and failure, the stage buttons, the treasure box and the
 * play-time record. StartAt seeds the random generator, starts the game, raises the best-stage
 * record and moves forward to the wanted stage. FirstCreature waits for a spawn and moves it into
 * the throw path. Tests tune the player's stats or the character's own stats, then poll with Until
 * in 0.1 s steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests
{
    static bool Until(Func<bool> cond, float max)
    {
        // Checks before each 0.1 s step and once more after the last, so a condition met at the
        // very end still counts.
        for (float t = 0f; t < max; t += 0.1f)
        {
            if (cond()) return true;
            Device.Step(0.1f);
        }
        return cond();
    }

    /// <summary>
    /// A fixed seed makes spawns, crits and enchant rolls repeat on every run.
    /// </summary>
    const int Seed = 1;
    static Dictionary<Stat.Type, Stat.S> Stats => User.ins.stats;
    static float Rec(Record.Type t) => User.ins.GetRecordV(t);
    static string Stage => Device.Text("Hud/txt_stage");

    // Starts the game, sets the best stage reached and moves to `stage` with the forward button.
    static void StartAt(int stage = 0)
    {
        UnityEngine.Random.InitState(Seed);
        World.StartGame();
        // The best-stage record is raised to at least the target, since the forward button cannot
        // go past it.
        User.ins.SetRecord(Record.Type.MaxStage, Mathf.Max(stage, Rec(Record.Type.MaxStage)));
        if (stage == 0) return;
        // Starting one stage below and tapping +1 enters the target through the button's own stage
        // change.
        User.ins.s.curStage = stage - 1;
        Device.Tap("btn_stageFwd1");
        Device.Step(0.5f);
    }

    // A creature that has come on the field, moved into the boomerangs' path.
    static Creature FirstCreature()
    {
        Assert.True(Until(() => GM.ins.creatures.Count > 0, 10f));
        var c = GM.ins.creatures[0];
        // Moves the creature 6 units along z so the boomerangs reach it without waiting for its
        // approach.
        c.rg.position = new Vector3(0f, 0f, 6f);
        return c;
    }

    [Theory]
    [InlineData(0, 5, 3)]
    [InlineData(45, 12, 4)]
    public void StageSpawnsItsCountOfCreaturesWithAFewAliveAtOnce(int stage, int total, int alive)
    {
        StartAt(stage);
        // Huge power and hp let the stage clear without the character dying; the character's hp is
        // a separate stat, so it is set too.
        Stats[Stat.Type.Pow].c = 1e6f;
        Stats[Stat.Type.Hp].c = 1e6f;
        GM.ins.character.stats[Stat.Type.Hp].c = 1e6f;
        var label = Stage;
        int most = 0;
        var kinds = new HashSet<string>();
        Assert.True(Until(() =>
        {
            // Tracks the most creatures alive at once and every name seen until the stage label
            // changes.
            most = Math.Max(most, GM.ins.creatures.Count);
            kinds.UnionWith(GM.ins.creatures.Select(x => x.name));
            return Stage != label;
        }, 120f));
        // Kills equal the stage's count: 5 at stage 0 and 12 at stage 45.
        Assert.Equal(total, (int)Rec(Record.Type.MonsterKill));
        Assert.Equal(alive, most);
        Assert.Subset(new HashSet<string> { "Slime", "Orc", "Golem" }, kinds);
        Assert.Equal(stage >= 10, kinds.Any(x => x != "Slime")); // Orcs from stage 10, Golems from 30
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CharacterThrowsTheFrontBoomerangAlongTheArrowAndItComesBack()
    {
        StartAt();
        // Aims the direction arrow at 30° of yaw.
        GM.ins.bDirArrow.rotation = Quaternion.Euler(0f, 30f, 0f);
        var b = GM.ins.boomerangQ[0];
        var shot = b.shot.tr;
        // A thrown boomerang's shot leaves its parent, the queue root.
        Assert.True(Until(() => shot.parent == null, 3f));
        Assert.Equal(new[] { GM.ins.boomerangQ.Count }, new[] { 1 });
        Device.Step(0.5f);
        var d = shot.position - GM.ins.character.tr.position;
        // Atan2(x, z) gives the yaw of the shot measured from +z, which should be near the arrow's
        // 30°.
        Assert.InRange(Math.Atan2(d.x, d.z) * 180 / Math.PI, 25f, 35f);
        Device.Step(0.6f);
        Assert.Empty(GM.ins.boomerangQ); // the second one followed 1/AttackSpeed s later
        Assert.True(Until(() => GM.ins.boomerangQ.Count > 0, 10f));
        // The first boomerang comes back to the front of the queue and is parented under
        // boomerangQRoot again.
        Assert.Same(b, GM.ins.boomerangQ[0]);
        Assert.Same(GM.ins.boomerangQRoot, shot.parent);
        Assert.Empty(Engine.errors);
    }

    [Theory]
    [InlineData(0f, 20f, "20")]
    [InlineData(1f, 0f, "CRITICAL!")] // Pow 10 x (1 + CriRate), tier 0
    public void BoomerangHitDealsTierPowerAndShowsDamageAndHpBar(float criChance, float dmg, string text)
    {
        StartAt();
        Stats[Stat.Type.CriChance].c = criChance;
        // Tier 2 doubles the base 10 power to 20 for the plain hit; the crit case keeps tier 0.
        foreach (var b in GM.ins.boomerangQ) b.s.idx = text == "20" ? 2 : 0; // tier 2: power x2
        // Crit damage follows CriRate: if CriRate were 0.5, 10 × 1.5 = 15.
        if (dmg == 0f) dmg = 10f * (1f + Stats[Stat.Type.CriRate].c);
        var c = FirstCreature();
        // The first Slime starts with 27 hp.
        Assert.True(Until(() => c.stats[Stat.Type.Hp].c < 27f, 5f));
        Assert.Equal(27f - dmg, c.stats[Stat.Type.Hp].c, 3);
        // A plain hit pushes with a force of 7.5, against 12 with KnockBack below.
        Assert.Equal(7.5f, c.rg.lastForce.magnitude, 3);
        Assert.Equal(text, Device.Text("upText/txt_up(Clone)"));
        Assert.Equal("Slime", Device.Text("info_creature/txt_name"));
        // The hp bar fills to remaining over 27: 20 damage gives 7/27.
        Assert.Equal((27f - dmg) / 27f, Device.Find("info_creature/img_hpBar").GetComponent<Image>().fillAmount, 3);
        Assert.Empty(Engine.errors);
    }

    [Theory]
    [InlineData(Skill.Craft.Enchant.Id.KnockBack)]
    [InlineData(Skill.Craft.Enchant.Id.Stun)]
    [InlineData(Skill.Craft.Enchant.Id.RegenHp)]
    [InlineData(Skill.Craft.Enchant.Id.Pow30up)]
    [InlineData(Skill.Craft.Enchant.Id.CriChance50up)]
    public void TierEnchantFiresAtItsChance(Skill.Craft.Enchant.Id id)
    {
        StartAt();
        var es = User.ins.s.skillCraftESs[0];
        es.id = id;
        // Init(0) reapplies the changed id to tier 0, and chance 1 makes the enchant fire on every
        // hit.
        es.Init(0);
        es.ins.chance = 1f;
        Stats[Stat.Type.CriChance].c = id == Skill.Craft.Enchant.Id.CriChance50up ? 0.5f : 0f;
        var hp = GM.ins.character.stats[Stat.Type.Hp];
        Stats[Stat.Type.Hp].c = 200f;   // upgraded above the Hp the character started with
        hp.c = 150f;
        var c = FirstCreature();
        Assert.True(Until(() => c.stats[Stat.Type.Hp].c < 27f, 5f));
        var left = c.stats[Stat.Type.Hp].c;
        switch (id)
        {
            // Each case checks one effect: push force, stun state, 1 hp healed from 150, or the hp
            // left after the hit.
            case Skill.Craft.Enchant.Id.KnockBack: Assert.Equal(12f, c.rg.lastForce.magnitude, 3); break;
            case Skill.Craft.Enchant.Id.Stun: Assert.Equal(Character.State.Stun, c.state); break;
            case Skill.Craft.Enchant.Id.RegenHp: Assert.Equal(151f, hp.c, 3); break;
            // 10 × 1.3 = 13 damage leaves 27 - 13 = 14.
            case Skill.Craft.Enchant.Id.Pow30up: Assert.Equal(14f, left, 3); break;
            // The hp left matches one critical hit: 27 - 10 × (1 + CriRate).
            case Skill.Craft.Enchant.Id.CriChance50up: Assert.Equal(17f - 10f * Stats[Stat.Type.CriRate].c, left, 3); break;
        }
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CreaturesChargeAndHitTheCharacter()
    {
        StartAt();
        // Zero power keeps creatures alive so they reach the character and attack.
        Stats[Stat.Type.Pow].c = 0f;
        var hp = GM.ins.character.stats[Stat.Type.Hp];
        Assert.True(Until(() => hp.c < 100f, 40f));
        Assert.Contains(GM.ins.creatures, x => x.tr.position.z < 3f);
        Assert.Equal(0f, (100f - hp.c) % 4.5f, 3); // a stage-1 Slime's Pow: 5 x 0.9
        Assert.Equal(hp.c / 100f, Device.Find("info_character/img_hpBar").GetComponent<Image>().fillAmount, 3);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void KillDropsThreeCoinsWorthTheGoldStat()
    {
        StartAt();
        Stats[Stat.Type.Pow].c = 1e6f;
        FirstCreature();
        Assert.True(Until(() => Rec(Record.Type.MonsterKill) > 0, 5f));
        Stats[Stat.Type.Pow].c = 0f;
        // The kill leaves three coins in the gold pool, and 8 s later they have added 10 gold to
        // the starting 100.
        Assert.Equal(3, Device.Find("PoolManager/Gold").transform.childCount);
        Assert.Equal("100", Device.Text("money_Gold/txt"));
        Device.Step(8f);
        Assert.Equal("110", Device.Text("money_Gold/txt"));
        Assert.Equal(1f, Rec(Record.Type.MonsterKill));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ClearingTheLastStageOfAChapterOpensTheNextWithItsBackground()
    {
        StartAt(9);
        // Index i shows as chapter i / 10 + 1 and stage i % 10 + 1, so 9 is "1-10", 10 is "2-1"
        // and 25 is "3-6".
        Assert.Equal("1-10", Stage);
        Stats[Stat.Type.Pow].c = 1e6f;
        Assert.True(Until(() => Stage != "1-10", 60f));
        Assert.Equal("STAGE CLEAR", Device.Text("stageClear/txt_stageResult"));
        Assert.Equal("2-1", Stage);
        Assert.Equal(10f, Rec(Record.Type.MaxStage));
        Device.Step(0.5f);
        // The new chapter's fog color comes from its scroll unit, and its background replaces the
        // old one.
        Assert.Equal(ScrollManager.ins.units[1].fogColor, RenderSettings.fogColor);
        Assert.NotNull(Device.Find("bg_1(Clone)"));
        Assert.Null(Device.Find("bg_0(Clone)"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ClearingALowerStageKeepsTheBestStageReached()
    {
        StartAt(3);
        // Set after the start so clearing stages 1-4 leaves the record at 25.
        User.ins.SetRecord(Record.Type.MaxStage, 25f);
        Stats[Stat.Type.Pow].c = 1e6f;
        Assert.True(Until(() => Stage == "1-5", 60f));
        Assert.Equal(25f, Rec(Record.Type.MaxStage));
        // 4 → 14 → 24, then +10 stops at the record 25, "3-6".
        Device.Tap("btn_stageFwd10");
        Device.Tap("btn_stageFwd10");
        Device.Tap("btn_stageFwd10");
        Device.Step(0.5f);
        Assert.Equal("3-6", Stage);
    }

    [Theory]
    [InlineData(25, "2-1")]
    [InlineData(5, "1-2")]
    public void DeathFailsTheStageAndGoesBackToThePreviousChapter(int stage, string back)
    {
        StartAt(stage);
        Stats[Stat.Type.Pow].c = 0f;
        GM.ins.character.stats[Stat.Type.Hp].c = 1f;
        Assert.True(Until(() => Device.Text("stageClear/txt_stageResult") == "STAGE FAIL", 40f));
        Device.Step(0.5f);
        Assert.Equal(back, Stage);
        // After a failure the character's hp is back at 100.
        Assert.Equal(100f, GM.ins.character.stats[Stat.Type.Hp].c);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void StageButtonsMoveBetweenZeroAndTheBestStage()
    {
        StartAt(0);
        User.ins.SetRecord(Record.Type.MaxStage, 25f);
        // Traced as indexes: 0 (back stops at 0), 1, 11, 21, 31 capped to 25, 25 again, 24, 14, 4,
        // then -10 stopping at 0.
        var steps = new[]
        {
            ("btn_stageBack1", "1-1"), ("btn_stageFwd1", "1-2"), ("btn_stageFwd10", "2-2"), ("btn_stageFwd10", "3-2"),
            ("btn_stageFwd10", "3-6"), ("btn_stageFwd1", "3-6"), ("btn_stageBack1", "3-5"), ("btn_stageBack10", "2-5"),
            ("btn_stageBack10", "1-5"), ("btn_stageBack10", "1-1"),
        };
        foreach (var (btn, label) in steps)
        {
            Assert.True(Device.Tap(btn));
            Device.Step(0.5f);
            Assert.Equal(label, Stage);
        }
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TappingTheTreasureBoxGivesOneGem()
    {
        StartAt();
        Assert.True(Until(() => Device.Find("TreasureBox/TreasureBox") != null, 5f));
        var box = Device.Find("TreasureBox/TreasureBox").transform;
        Assert.True(Until(() => box.position.z < 15f, 5f));
        // Adds the three gem balances so the check holds whichever one the box pays.
        float Gems() => User.ins.s.moneys[Money.Type.Ruby] + User.ins.s.moneys[Money.Type.Emerald] + User.ins.s.moneys[Money.Type.Dia];
        var before = Gems();
        Assert.True(Device.Tap("TreasureBox/TreasureBox"));
        Device.Step(0.2f);
        // The box hides right after the tap; the 8 s step lets the reward arrive.
        Assert.False(box.gameObject.activeSelf);
        Device.Step(8f);
        Assert.Equal(before + 1f, Gems());
        // The next box comes 20 s after the last one appeared.
        Assert.Null(Device.Find("TreasureBox/TreasureBox"));
        Assert.True(Until(() => Device.Find("TreasureBox/TreasureBox") != null, 15f));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void PlayTimeGrowsEachSecondUpToTheQuestTarget()
    {
        StartAt();
        var t0 = Rec(Record.Type.Time);
        Device.Step(5f);
        // About one unit per second: 5 s of steps add between 4 and 5.
        Assert.InRange(Rec(Record.Type.Time) - t0, 4f, 5f);
        var target = User.ins.s.quests.Find(x => x.recordType == Record.Type.Time).targetVal;
        // Two below the target, 5 s of play reaches it and the next 3 s add nothing.
        User.ins.SetRecord(Record.Type.Time, target - 2f);
        Device.Step(5f);
        var top = Rec(Record.Type.Time);
        Assert.InRange(top, target, target + 1f);
        Device.Step(3f);
        Assert.Equal(top, Rec(Record.Type.Time));
        Assert.Empty(Engine.errors);
    }
}
