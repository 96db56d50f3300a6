/*
 * Drives the battle-skill and craft-skill panels through simulated taps and frame steps, then
 * checks money spent, row labels, stat changes, cooldown masks and what the magnet, auto-craft and
 * mining skills do on their own. Each test calls Start to launch the game, add money and open one
 * bottom-bar toggle and tab. Li, T and Up then reach list rows by panel, page and row index. Ready
 * pushes a skill's nextUseTime into the past and steps, so the skill fires on the game's next
 * update. Until advances frame by frame until a condition holds, and every test ends by asserting
 * Engine.errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
    /// <summary>
    /// B and C are the roots of the two skill panels, passed as the pn argument of the row helpers
    /// below.
    /// </summary>
    const string B = "pn_battleSkill", C = "pn_craftSkill";
    /// <summary>
    /// Every list row shares this path, so the row is picked by the separate index that T, Up and
    /// Locked pass to Device; for example Li(B, 0, "txt_lv") gives
    /// "pn_battleSkill/root/page_0/list/li(Clone)/txt_lv".
    /// </summary>
    static string Li(string pn, int page, string part) => $"{pn}/root/page_{page}/list/li(Clone)/{part}";
    static string T(string pn, int page, int row, string part) => Device.Text(Li(pn, page, part), row);
    /// <summary>
    /// Steps 0.1 s after each tap so the row's labels and the balances update before the next tap
    /// or assertion reads them.
    /// </summary>
    static void Up(string pn, int page, int row, int times = 1)
    {
        for (int i = 0; i < times; i++) { Device.Tap(Li(pn, page, "btn_upgrade"), row); Device.Step(0.1f); }
    }
    static float M(Money.Type t) => User.ins.s.moneys[t];
    /// <summary>
    /// Finds the row's title, climbs to its parent and reports whether that row's "lock" child is
    /// active.
    /// </summary>
    static bool Locked(string pn, int page, int row) => Device.Find(Li(pn, page, "txt_title"), row).transform.parent.Find("lock").gameObject.activeSelf;
    /// <summary>
    /// Fill of the cooldown overlay on a HUD skill button: 0 once the skill is ready, close to 1
    /// just after it was used.
    /// </summary>
    static float Mask(string btn) => Device.Find(btn + "/img_coolMask").GetComponent<Image>().fillAmount;
    /// <summary>
    /// Seconds from now until t; the result is negative once t has passed.
    /// </summary>
    static double Left(DateTime t) => (t - DateTime.Now).TotalSeconds;
    /// <summary>
    /// Sets the next use one second in the past, then steps 0.1 s so the game's update sees the
    /// skill as ready and fires it. Battle and craft skill states are different types, hence the
    /// two overloads.
    /// </summary>
    static void Ready(Skill.Battle.Active.S s) { s.nextUseTime = DateTime.Now.AddSeconds(-1); Device.Step(0.1f); }
    static void Ready(Skill.Craft.Active.S s) { s.nextUseTime = DateTime.Now.AddSeconds(-1); Device.Step(0.1f); }
    static bool Until(Func<bool> done, float seconds)
    {
        // The loop stops at the first frame where done holds; done is called once more for the
        // result, so a condition met on the last frame still counts.
        for (float t = 0; t < seconds && !done(); t += Device.frameTime) Device.Frame(Device.frameTime);
        return done();
    }

    // Starts the game with extra money and opens a bottom panel on one tab.
    static void Start(int tgl, int tab, float gold = 0, float ruby = 0, float emerald = 0)
    {
        World.StartGame();
        User.ins.AddMoney(Money.Type.Gold, gold);
        User.ins.AddMoney(Money.Type.Ruby, ruby);
        User.ins.AddMoney(Money.Type.Emerald, emerald);
        // Toggle 0 opens the battle-skill panel and toggle 1 the craft-skill panel, as the tests
        // use them; each 0.2 s step lets the panel or page appear before the next tap needs it.
        Device.Tap("tgl_" + tgl);
        Device.Step(0.2f);
        Device.Tap("root/tabs/tab_" + tab);
        Device.Step(0.2f);
    }

    [Fact]
    public void BattlePassiveUpgradeSpendsMoneyAndRaisesPower()
    {
        Start(0, 0);
        // Row 1 on page 0 is Power at level 1: 10 power, 0.1 more per level, costing 10 gold, with
        // the character info showing the same 10.
        Assert.Equal(new[] { "Lv.1", "Power", "10 -> 10.1", "10" }, new[] { "txt_lv", "txt_title", "txt_desc", "txt_cost" }.Select(p => T(B, 0, 1, p)));
        Assert.Equal("10", Device.Text("info_character/txt_desc"));
        Up(B, 0, 1);
        // The player starts with 100 gold, so one 10-gold upgrade leaves 90 and the next level
        // costs 12.
        Assert.Equal(90, M(Money.Type.Gold));
        Assert.Equal(new[] { "Lv.2", "10.1 -> 10.2", "12" }, new[] { "txt_lv", "txt_desc", "txt_cost" }.Select(p => T(B, 0, 1, p)));
        Assert.Equal("10.1", Device.Text("info_character/txt_desc"));
        Up(B, 0, 2); // the 10 rubies of the first day's attendance
        // Row 2 costs exactly the rubies the player holds, so the balance ends at 0 and the row's
        // percentage moves from 1% to 2%.
        Assert.Equal(0, M(Money.Type.Ruby));
        Assert.Equal("1% -> 2%", T(B, 0, 2, "txt_desc"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void NotEnoughMoneyRefusesWithToastOrShopOffer()
    {
        Start(0, 0);
        Up(B, 0, 1, 7); // 10+12+14+16+18+20 of 100 gold, then 22 > 10
        // Six paid upgrades raise Lv.1 to Lv.7; the seventh tap is refused and shows the toast
        // checked below.
        Assert.Equal("Lv.7", T(B, 0, 1, "txt_lv"));
        Assert.Equal(10, M(Money.Type.Gold));
        Assert.Equal("Nout enough gold", Device.Text("toast/txt_toast"));

        Up(B, 0, 3); // emerald row, no emeralds
        Assert.Equal("Lv.1", T(B, 0, 3, "txt_lv"));
        // A gold shortfall only shows a toast, whereas the emerald row opens a yes/no popup;
        // Device.Tap returns false when nothing is hit, so this asserts the popup is there, and
        // its yes opens the shop.
        Assert.True(Device.Tap("popupYesNo/btn_yes"));
        Device.Step(0.5f);
        Assert.NotNull(Device.Find("pn_shop/root/btn_close"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BattleActiveUpgradesAndOpensTheNextAtItsLevel()
    {
        Start(0, 1, gold: 2000);
        // Page 1 lists active skills; one never bought shows an empty level label and a cost of
        // 300 gold.
        Assert.Equal(new[] { "", "Power X2", "300" }, new[] { "txt_lv", "txt_title", "txt_cost" }.Select(p => T(B, 1, 1, p)));
        Assert.True(Locked(B, 1, 2));
        Assert.Equal("Power X2 5 Lv. Required", T(B, 1, 1, "lock/txt_lock"));
        // The skill's HUD button is created only after its first purchase, which this line and the
        // one after the upgrade check.
        Assert.Null(Device.Find("btn_battleSkill0"));
        Up(B, 1, 1);
        // 2000 - 300 = 1800.
        Assert.Equal(1800, M(Money.Type.Gold));
        Assert.StartsWith("Power X2\nDuration : 5s -> 5.1", T(B, 1, 1, "txt_desc"));
        Assert.NotNull(Device.Find("btn_battleSkill0"));
        // Three more upgrades reach level 4, one short of the level 5 that row 2 needs.
        Up(B, 1, 1, 3);
        Assert.True(Locked(B, 1, 2));
        Up(B, 1, 1); // level 5 opens Force critical
        // At level 5 the row shows a next cost of 660, while row 3 stays locked after row 2 opens.
        Assert.Equal(new[] { "Lv.5", "660" }, new[] { "txt_lv", "txt_cost" }.Select(p => T(B, 1, 1, p)));
        Assert.False(Locked(B, 1, 2));
        Assert.True(Locked(B, 1, 3));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BattleSkillButtonRunsPowerX2ForItsDurationThenCoolsDown()
    {
        // 300 gold buys exactly the first level of Power X2.
        Start(0, 1, gold: 300);
        Up(B, 1, 1);
        Device.Tap("pn_battleSkill/root/btn_close");
        Device.Step(0.2f);
        var s = User.ins.s.skillBattleASs[0];
        var c = UnityEngine.Object.FindObjectOfType<Character>();
        // Power is sampled before use so the doubled value can be compared with it.
        float pow = User.ins.stats[Stat.Type.Pow].c;
        Assert.True(Device.Tap("btn_battleSkill0"));
        // The tap applies the buff at once, with no step in between: power doubles, the skill
        // animation plays and the first effect's particles run.
        Assert.Equal(pow * 2, User.ins.stats[Stat.Type.Pow].c, 3);
        Assert.Equal("skill_pow", c.anim.state);
        Assert.True(c.bSkillEffects[0].ptc.isPlaying);
        // At 4.8 s of the 5 s duration the buff still holds, the mask is still mostly full and a
        // second tap is refused.
        Device.Step(4.8f);
        Assert.Equal(pow * 2, User.ins.stats[Stat.Type.Pow].c, 3);
        Assert.True(Mask("btn_battleSkill0") > 0.7f);
        Assert.False(Device.Tap("btn_battleSkill0"));
        Device.Step(0.4f); // 5 s at level 1
        Assert.Equal(pow, User.ins.stats[Stat.Type.Pow].c, 3);
        Assert.False(c.bSkillEffects[0].ptc.isPlaying);
        // Once the buff ends, about 30 s of cooldown remain.
        Assert.InRange(Left(s.nextUseTime), 29, 30);
        Ready(s);
        Assert.Equal(0, Mask("btn_battleSkill0"));
        Assert.True(Device.Tap("btn_battleSkill0"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void OtherBattleSkillsForceCritTripleSpeedAndThrowTwoExtraBoomerangs()
    {
        // The rows are bought top to bottom because, as the previous test shows, a row opens at
        // level 5 of the row above; rows 1 to 3 go to level 5 and row 4 is bought once.
        Start(0, 1, gold: 2000, ruby: 550, emerald: 50);
        for (int row = 1; row <= 4; row++) Up(B, 1, row, row < 4 ? 5 : 1);
        Device.Tap("pn_battleSkill/root/btn_close");
        var st = User.ins.stats;
        float cri = st[Stat.Type.CriChance].c;
        var c = UnityEngine.Object.FindObjectOfType<Character>();
        for (int i = 1; i <= 3; i++) Assert.True(Device.Tap("btn_battleSkill" + i));
        // While active, crit chance is forced to 1, attack speed to 3 and AdditionalB to 2, and
        // all three effects play.
        Assert.Equal(new[] { 1f, 3f, 2f }, new[] { Stat.Type.CriChance, Stat.Type.AttackSpeed, Stat.Type.AdditionalB }.Select(t => st[t].c));
        Assert.Equal("skill_triple", c.anim.state);
        Assert.Equal(3, c.bSkillEffects.Count(x => x.ptc.isPlaying));

        // Extra boomerangs are those flagged isOneTime, gathered from every root object in the
        // scene.
        Func<List<Boomerang>> extra = () => Engine.Roots().SelectMany(g => g.GetComponentsInChildren<Boomerang>()).Where(b => b.isOneTime).ToList();
        Assert.True(Until(() => extra().Count >= 2, 3f));
        // Wraps each boomerang's yaw relative to the character into [-180, 180): a boomerang at
        // 10° with the character at 345° gives (-335 + 540) % 360 - 180 = 25.
        var angles = extra().Select(b => Mathf.Round(((b.transform.eulerAngles.y - c.transform.eulerAngles.y) % 360 + 540) % 360 - 180));
        Assert.Equal(new[] { -25f, 25f }, angles.OrderBy(a => a));

        Device.Step(5.7f); // 5.6 s at level 5
        // After the 5.6 s duration, crit chance returns to its saved value, attack speed to 1 and
        // AdditionalB to 0.
        Assert.Equal(new[] { cri, 1f, 0f }, new[] { Stat.Type.CriChance, Stat.Type.AttackSpeed, Stat.Type.AdditionalB }.Select(t => st[t].c));
        Assert.Equal(0, c.bSkillEffects.Count(x => x.ptc.isPlaying));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CraftSkillPanelUpgradesChainsAndRerollsEnchants()
    {
        Start(1, 0, gold: 1000, ruby: 100);
        Assert.Equal(new[] { "Max boomerang", "5ea -> 6ea" }, new[] { "txt_title", "txt_desc" }.Select(p => T(C, 0, 1, p)));
        // The HUD count shows two starting boomerangs against the current maximum, and its second
        // number grows with the Max boomerang upgrade.
        Assert.Equal("2/6", Device.Text("txt_bCnt"));
        Up(C, 0, 1);
        // 1000 - 100 = 900; the next level costs 600.
        Assert.Equal(900, M(Money.Type.Gold));
        Assert.Equal(new[] { "Lv.2", "6ea -> 7ea", "600" }, new[] { "txt_lv", "txt_desc", "txt_cost" }.Select(p => T(C, 0, 1, p)));
        Assert.Equal("2/7", Device.Text("txt_bCnt"));
        Assert.True(Locked(C, 0, 5));
        Up(C, 0, 4, 5); // crafting tier 1 to level 5: 10+10+11+12+13 rubies
        // The 100 rubies added in Start plus the 10 of the first day's attendance make 110, less
        // the 56 spent.
        Assert.Equal(110 - 56, M(Money.Type.Ruby));
        Assert.EndsWith("Chance:0.2% -> 0.25%", T(C, 0, 4, "txt_desc"));
        Assert.False(Locked(C, 0, 5));
        Assert.True(Locked(C, 0, 6));

        Device.Tap("root/tabs/tab_1");
        Up(C, 1, 1); // the magnet merges the two starting boomerangs
        Assert.EndsWith("10s -> 9.9s", T(C, 1, 1, "txt_desc"));
        Assert.True(Locked(C, 1, 2));

        // Tapping the toggle twice closes and reopens the panel, so its rows are rebuilt with the
        // tier made by the merge.
        Device.Tap("tgl_1");
        Device.Tap("tgl_1"); // reopened: tier 2 is found, its enchant row shows
        Device.Tap("root/tabs/tab_2");
        Device.Step(0.2f);
        Assert.Equal(new[] { "No enchant", "No enchant" }, new[] { 1, 2 }.Select(r => T(C, 2, r, "txt_desc")));
        // Seeds Unity's random generator so the rerolled enchant comes out the same on every run.
        UnityEngine.Random.InitState(3);
        float ruby = M(Money.Type.Ruby);
        Up(C, 2, 1);
        // A reroll costs 10 rubies and replaces "No enchant" on row 1.
        Assert.Equal(ruby - 10, M(Money.Type.Ruby));
        Assert.NotEqual("No enchant", T(C, 2, 1, "txt_desc"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MagnetMergesTwoOfATierByItselfEveryLevelInterval()
    {
        Start(1, 1, ruby: 100);
        var s = User.ins.s.skillCraftASs[0];
        Up(C, 1, 1); // fires at once: the two tier-0s make a tier 1
        Assert.Equal(1, User.ins.s.bSs.Single().idx);
        // Its interval is the level's value (10 s), not the 100 s coolTime it starts with.
        Assert.InRange(Left(s.nextUseTime), 9, 10);
        // Right after firing, the magnet's mask is nearly full.
        Assert.True(Mask("btn_craftSkill0") > 0.9f);
        Up(C, 1, 1); // level 2: 9.9 s
        s.nextUseTime = DateTime.Now.AddHours(1); // held while two more are crafted
        Device.Tap("pn_craftSkill/root/btn_close");
        // Waits until at least two boomerangs can be crafted; btn_craft then adds them.
        Assert.True(Until(() => User.ins.s.curCraftBCnt >= 2, 30f));
        Device.Tap("btn_craft");
        Device.Tap("btn_craft");
        Device.Step(0.1f);
        // Crafted boomerangs are tier 0 and come after the tier 1 made earlier.
        Assert.Equal(new[] { 1, 0, 0 }, User.ins.s.bSs.Select(b => b.idx));
        Ready(s);
        // Once ready, the magnet merges the two tier-0s into a second tier 1.
        Assert.Equal(new[] { 1, 1 }, User.ins.s.bSs.Select(b => b.idx));
        // The new wait follows level 2's 9.9 s interval.
        Assert.InRange(Left(s.nextUseTime), 9, 9.9);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AutoCraftCraftsByItselfAndIsReArmedWhenSlotsHaveRoom()
    {
        Start(1, 1, ruby: 200);
        var magnet = User.ins.s.skillCraftASs[0];
        var auto = User.ins.s.skillCraftASs[1];
        // Five magnet levels open the auto-craft row.
        Up(C, 1, 1, 5);
        // The magnet is held off so no merge changes the boomerang count during this test.
        magnet.nextUseTime = DateTime.Now.AddHours(1);
        Up(C, 1, 2); // nothing to craft yet: it switches itself off
        Assert.False(auto.ins.isEnabled);
        // A disabled auto-craft shows a full mask.
        Assert.Equal(1, Mask("btn_craftSkill1"));

        Device.Tap("pn_craftSkill/root/btn_close");
        Assert.True(Until(() => User.ins.s.curCraftBCnt >= 6, 80f));
        // The magnet's first merge left one boomerang, so four crafts bring the count to 5.
        for (int i = 0; i < 4; i++) Device.Tap("btn_craft");
        Device.Step(0.1f);
        Assert.Equal(5, User.ins.s.bSs.Count); // one below the 6 slots: armed again
        Assert.True(auto.ins.isEnabled);
        Ready(auto);
        // Auto-craft adds one, filling the 6 slots, and turns itself off.
        Assert.Equal(6, User.ins.s.bSs.Count);
        Assert.False(auto.ins.isEnabled); // full
        Ready(magnet); // a merge leaves room
        Assert.Equal(5, User.ins.s.bSs.Count);
        Assert.True(auto.ins.isEnabled);
        Ready(auto);
        Assert.Equal(6, User.ins.s.bSs.Count);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MiningAddsOneGemWithTheBurstWhenPressedAfterItsCooldown()
    {
        Start(1, 1, ruby: 200);
        // Magnet and auto-craft to level 5 open mining on row 3, which is bought once.
        for (int row = 1; row <= 3; row++) Up(C, 1, row, row < 3 ? 5 : 1);
        Device.Tap("pn_craftSkill/root/btn_close");
        Device.Step(0.1f);
        float ruby = M(Money.Type.Ruby);
        Assert.True(Device.Tap("btn_craftSkill2"));
        // One press adds one ruby at once and spawns a money image in the burst.
        Assert.Equal(ruby + 1, M(Money.Type.Ruby));
        Assert.NotNull(Device.Find("goldBurst/img_money(Clone)"));
        Device.Step(0.1f);
        // A press during the cooldown is refused.
        Assert.False(Device.Tap("btn_craftSkill2"));
        Ready(User.ins.s.skillCraftASs[2]);
        Assert.True(Device.Tap("btn_craftSkill2"));
        Assert.Equal(ruby + 2, M(Money.Type.Ruby));

        Device.Tap("tgl_1");
        // Four more mining levels reach level 5, which opens row 4; the player holds no emeralds
        // before that skill is pressed.
        Up(C, 1, 3, 4);
        Up(C, 1, 4);
        Device.Tap("pn_craftSkill/root/btn_close");
        Device.Step(0.1f);
        Assert.True(Device.Tap("btn_craftSkill3"));
        Assert.Equal(1, M(Money.Type.Emerald));
        Assert.Empty(Engine.errors);
    }
}
