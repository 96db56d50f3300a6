/*
 * Runs the raid feature end to end, through the raid panel and through GM.ins.StartRaid. Each test
 * starts a game, advances simulated time with Device.Step and then checks panel rows, currencies,
 * save fields and records. Cooldowns are set by writing nextTrialTime into User.ins.s and
 * reopening the panel so that it rebuilds its rows. Most tests finish by requiring Engine.errors
 * to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaidTests
{
    /// <summary>
    /// Only active children count, so inactive rows under the list are left out; the tests index
    /// the rows in child order and take that as boss order.
    /// </summary>
    static Transform[] Rows() =>
        Device.Find("pn_raid/root/page_0/list").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();

    static string Txt(Transform row, string path) => row.Find(path).GetComponent<Text>().text;
    static bool Enterable(Transform row) => row.Find("btn_enter").GetComponent<Button>().interactable;
    static float Money(Money.Type t) => User.ins.s.moneys[t];

    /// <summary>
    /// Two taps on bottom-bar toggle 6 close the panel and open it again, so the rows are rebuilt
    /// from the current save. The 0.2 s step lets the panel finish opening before the rows are
    /// read.
    /// </summary>
    static void ReopenPanel()
    {
        Device.Tap("BtmBar/tgl_6");
        Device.Tap("BtmBar/tgl_6");
        Device.Step(0.2f);
    }

    [Fact]
    public void PanelListsBossesUnlockedInOrderAndCountsDownTheWait()
    {
        World.StartGame();
        Device.Tap("BtmBar/tgl_6");
        Device.Step(0.2f);

        var rows = Rows();
        Assert.Equal(Raid.allBosses.Count, rows.Length);
        // On a fresh save the first row shows its title, both reward texts and the enter label, in
        // the order of the paths listed.
        Assert.Equal(new[] { "Giant", "X 1", "X 1~2", "Enter" }, new[] { "txt_title", "txt_ruby", "txt_emerald", "btn_enter/txt_btn" }.Select(p => Txt(rows[0], p)));
        Assert.Same(Resources.Load<Creature>("Bosses/bossA1").icon, rows[0].Find("img_icon").GetComponent<Image>().sprite);
        // Row 8, the ninth boss, gives 10 to 20 emeralds against 1 to 2 for the first, so rewards
        // grow along the list.
        Assert.Equal("X 10~20", Txt(rows[8], "txt_emerald"));
        Assert.True(Enterable(rows[0]));
        // At the start only the first boss is open; every later row is disabled and shows "can not
        // Enter".
        Assert.All(rows.Skip(1), r => Assert.False(Enterable(r)));
        Assert.Equal("can not Enter", Txt(rows[1], "btn_enter/txt_btn"));

        // A cleared boss waits 20 minutes and opens the next one.
        User.ins.s.bossSs[0].isCleared = true;
        // A trial time 20 minutes ahead becomes a mm:ss countdown. Some time has already passed
        // when the panel rebuilds, so it reads 19:59 rather than 20:00.
        User.ins.s.bossSs[0].nextTrialTime = DateTime.Now.AddMinutes(20);
        ReopenPanel();
        rows = Rows();
        Assert.False(Enterable(rows[0]));
        Assert.Equal("19:59", Txt(rows[0], "btn_enter/txt_btn"));
        Assert.True(Enterable(rows[1]));
        Assert.False(Enterable(rows[2]));

        // A trial time one second in the past means the wait is over, so after a rebuild the first
        // boss is enterable again.
        User.ins.s.bossSs[0].nextTrialTime = DateTime.Now.AddSeconds(-1);
        ReopenPanel();
        Assert.True(Enterable(Rows()[0]));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void KillingTheBossWinsTheRaidPaysAndTheStageResumes()
    {
        World.StartGame();
        UnityEngine.Random.InitState(3);
        // Waits up to 100 steps of 0.1 s (10 s) for the stage to spawn any creature, so the later
        // check that entering a raid clears them is meaningful.
        for (int i = 0; i < 100 && GM.ins.creatures.Count == 0; i++) Device.Step(0.1f);
        Assert.NotEmpty(GM.ins.creatures);
        float ruby = Money(global::Money.Type.Ruby), emerald = Money(global::Money.Type.Emerald);

        Device.Tap("BtmBar/tgl_6");
        Device.Step(0.2f);
        // The tap returns true only if the button was found and pressed; the first
        // "li(Clone)/btn_enter" is the first boss's row.
        Assert.True(Device.Tap("li(Clone)/btn_enter"));
        Device.Step(0.5f);
        Assert.Null(Device.Find("pn_raid/root"));
        Assert.Empty(GM.ins.creatures);
        var music = GM.ins.GetComponent<AudioSource>();
        Assert.Equal("raidBgm", music.clip.name);
        Assert.True(music.isPlaying);

        // After 3.5 s more, exactly one creature, bossA1, is on the field.
        Device.Step(3.5f);
        Assert.Equal("bossA1", Assert.Single(GM.ins.creatures).name);
        // Power 1e5 lets the character kill the boss quickly; the loop polls for up to 300 × 0.1 s
        // = 30 s until isOnRaid turns false.
        User.ins.stats[Stat.Type.Pow].c = 1e5f;
        for (int i = 0; i < 300 && GM.ins.isOnRaid; i++) Device.Step(0.1f);

        Assert.Equal("RAID SUCCESS", Device.Text("txt_stageResult"));
        Assert.Equal("Boss sucess rewarded.", Device.Text("toast/txt_toast"));
        var s = User.ins.s.bossSs[0];
        Assert.True(s.isCleared);
        // The kill sets nextTrialTime to about now plus 20 minutes; the 19.9 lower bound allows
        // for the time the loop has taken.
        Assert.InRange(s.nextTrialTime, DateTime.Now.AddMinutes(19.9), DateTime.Now.AddMinutes(20));
        Assert.Equal(ruby + 1, Money(global::Money.Type.Ruby));
        // Ruby pays exactly 1 and emerald a random 1 to 2, matching the "X 1" and "X 1~2" texts of
        // the first row.
        Assert.InRange(Money(global::Money.Type.Emerald) - emerald, 1, 2);
        Assert.Equal(1, User.ins.GetRecordV(Record.Type.BossKill));
        Assert.Equal("bgm", music.clip.name);

        // Eight seconds after the result, the normal stage is spawning Slimes again.
        Device.Step(8f);
        Assert.Contains(GM.ins.creatures, c => c.name == "Slime");
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void DyingInTheRaidFailsUnpaidAndTheStageResumes()
    {
        World.StartGame();
        UnityEngine.Random.InitState(5);
        float ruby = Money(global::Money.Type.Ruby);
        // Starts the first boss raid directly, without the panel.
        GM.ins.StartRaid(Raid.Mode.Boss, 0);
        Device.Step(4f);
        // With power 0 and 1 hp the character cannot kill the boss and dies, which ends the raid
        // as a failure.
        User.ins.stats[Stat.Type.Pow].c = 0f;
        GM.ins.character.stats[Stat.Type.Hp].c = 1f;
        for (int i = 0; i < 300 && GM.ins.isOnRaid; i++) Device.Step(0.1f);
        Device.Step(1.2f);

        Assert.Equal("RAID FAIL", Device.Text("txt_stageResult"));
        Assert.Empty(GM.ins.creatures);
        Assert.False(User.ins.s.bossSs[0].isCleared);
        Assert.Equal(ruby, Money(global::Money.Type.Ruby));
        Assert.Equal(0, User.ins.GetRecordV(Record.Type.BossKill));
        // After a failure the character's hp is set back to the user's hp stat.
        Assert.Equal(User.ins.stats[Stat.Type.Hp].c, GM.ins.character.stats[Stat.Type.Hp].c);
        Device.Step(8f);
        Assert.Contains(GM.ins.creatures, c => c.name == "Slime");
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RaidPanelIsRefusedWhileARaidRuns()
    {
        World.StartGame();
        Device.Tap("BtmBar/tgl_6");
        Device.Step(0.2f);
        Device.Tap("li(Clone)/btn_enter");
        Device.Step(0.5f);
        // A second tap on the toggle while the raid runs shows a toast and leaves the panel
        // closed.
        Device.Tap("BtmBar/tgl_6");
        Assert.Equal("It's processing already.", Device.Text("toast/txt_toast"));
        Assert.Null(Device.Find("pn_raid/root"));
    }

    [Fact]
    public void DefenseRaidSendsItsWaveAndSurvivingClearsIt()
    {
        World.StartGame();
        UnityEngine.Random.InitState(11);
        // Huge hp and power let the character survive the whole defense wave and kill each
        // creature.
        User.ins.stats[Stat.Type.Hp].c = 1e6f;
        User.ins.stats[Stat.Type.Pow].c = 1e5f;
        GM.ins.StartRaid(Raid.Mode.Defense, 1);

        var spawned = new System.Collections.Generic.List<string>();
        var last = new Creature[0];
        // Steps one frame at a time; the first ten frames run whatever isOnRaid reads, and the
        // loop stops at 3000 frames.
        for (int i = 0; i < 3000 && (GM.ins.isOnRaid || i < 10); i++)
        {
            Device.Frame(Device.frameTime);
            // Creatures absent in the previous frame are recorded by name, so each spawn is
            // counted once even while it stays alive over many frames.
            spawned.AddRange(GM.ins.creatures.Except(last).Select(c => c.name));
            last = GM.ins.creatures.ToArray();
        }

        // Defense wave 1 sends 20 creatures, made up of Orcs and Slimes only.
        Assert.Equal(20, spawned.Count);
        Assert.Equal(new[] { "Orc", "Slime" }, spawned.Distinct().OrderBy(n => n));
        Assert.Equal("RAID SUCCESS", Device.Text("txt_stageResult"));
        Assert.True(User.ins.s.defenseSs[1].isCleared);
        Assert.InRange(User.ins.s.defenseSs[1].nextTrialTime, DateTime.Now.AddMinutes(19.9), DateTime.Now.AddMinutes(20));
        Assert.Equal(1, User.ins.GetRecordV(Record.Type.Defense));
        Assert.Empty(Engine.errors);
    }
}
