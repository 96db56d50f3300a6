/*
 * Tests the boomerang forge through the simulated device. It covers the craft count that accrues
 * over time and crafting, which adds a boomerang to the saved list and the shot queue. It also
 * covers merging, by dragging one boomerang onto another of the same tier, and aiming with a
 * swipe. N turns a boomerang into its 1-based index among "0_base" objects so that Drag can
 * address both ends of a drag. Several tests seed Unity's random before StartGame or a craft so
 * that spawn spots and tier rolls repeat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ForgeTests
{
    static User u => User.ins;
    static string Toast => Device.Text("toast/txt_toast");

    // The Nth object at "0_base" that is this forge boomerang, for the touch screen.
    static int N(Boomerang b)
    {
        // Returns 0 when the boomerang is not among the found objects, which leaves Device.Drag
        // without a real target.
        for (int n = 1; Device.Find("0_base", n) != null; n++)
            if (Device.Find("0_base", n) == b.gameObject) return n;
        return 0;
    }

    static void Drag(Boomerang a, Boomerang b)
    {
        // Drags from a's index to b's, then steps 0.5 s so that any merge or refusal has settled
        // before the caller asserts.
        Device.Drag("0_base", "0_base", N(a), N(b));
        Device.Step(0.5f);
    }

    /// <summary>
    /// Gives the heading about the Y axis in degrees, with 0 along +Z and positive toward +X; for
    /// example, (1, 0, 1) gives 45.
    /// </summary>
    static float Yaw(Vector3 v) => (float)(System.Math.Atan2(v.x, v.z) * 180 / System.Math.PI);

    static void OpenForge()
    {
        // The toggle flips the forge view, so a second call leaves the view again, as the aiming
        // test relies on.
        Assert.True(Device.Tap("BtmBar/tgl_9"));
        Device.Step(0.5f);
    }

    [Fact]
    public void CraftCountGrowsEachIntervalUpToTheMax()
    {
        World.StartGame();
        var progress = Device.Find("img_craftProgress").GetComponent<Image>();
        // With an 11 s interval, the count is still 0 after 9 s and becomes 1 by 11 s. After 70 s
        // more, 81 s in total would make 7 counts, but the count stops at the maximum of 6.
        Assert.Equal(11f, u.stats[Stat.Type.BCraftInterval].c);
        Assert.Equal("0", Device.Text("txt_curCraftBCnt"));
        Assert.Equal("6", Device.Text("txt_maxCraftBCnt"));
        Device.Step(5f);
        Assert.InRange(progress.fillAmount, 0.5f, 0.65f);
        Device.Step(4f);
        Assert.Equal("0", Device.Text("txt_curCraftBCnt"));
        Device.Step(2f);
        Assert.Equal("1", Device.Text("txt_curCraftBCnt"));
        Device.Step(70f);
        Assert.Equal("6", Device.Text("txt_curCraftBCnt"));
        float fill = progress.fillAmount;
        // Once the count is full, both the count and the progress fill stay frozen for 15 s.
        Device.Step(15f);
        Assert.Equal("6", Device.Text("txt_curCraftBCnt"));
        Assert.Equal(fill, progress.fillAmount);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CraftButtonAddsABoomerangToTheForgeAndTheQueue()
    {
        World.StartGame();
        // A game starts with two boomerangs, so one craft puts the new tier-0 boomerang at bSs[2].
        // It is unparented, on layer 16 and last in the queue, with its shot parented under the
        // queue root.
        u.s.curCraftBCnt = 1;
        Assert.True(Device.Tap("btn_craft"));
        Device.Step(0.1f);
        Assert.Equal(3, u.s.bSs.Count);
        var b = u.s.bSs[2];
        Assert.Equal(0, b.idx);
        Assert.Null(b.ins.tr.parent);
        Assert.Equal(16, b.ins.gameObject.layer);
        Assert.Same(b.ins, GM.ins.boomerangQ.Last());
        Assert.Same(GM.ins.boomerangQRoot, b.ins.shot.tr.parent);
        // The craft spends the single count, the slot text becomes 3/6 and the BMake record
        // becomes 1.
        Assert.Equal("0", Device.Text("txt_curCraftBCnt"));
        Assert.Equal("3/6", Device.Text("txt_bCnt"));
        Assert.Equal(1f, u.GetRecordV(Record.Type.BMake));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CraftRefusesWithoutCountOrSlotsAndRollsTheBestTier()
    {
        World.StartGame();
        // With no craft count, the tap only shows a toast and the two starting boomerangs stay.
        Device.Tap("btn_craft");
        Assert.Equal("Crafting Boomerang short!", Toast);
        Assert.Equal(2, u.s.bSs.Count);

        // Tiers 1 and 2 at a 90% chance: the higher tier is tried first.
        foreach (var ps in u.s.skillCraftPSs.Where(x => x.ins.bUpChanceIdx == 1 || x.ins.bUpChanceIdx == 2))
            ps.ins.ApplyLv(ps.lv = 1801);
        u.s.curCraftBCnt = 5;
        UnityEngine.Random.InitState(3);  // first roll 0.29
        Device.Tap("btn_craft");
        // The 0.29 roll lies under the 90% chance, and the higher tier is tried first, so the
        // crafted boomerang is tier 2.
        Assert.Equal(2, u.s.bSs[2].idx);
        for (int i = 0; i < 3; i++) Device.Tap("btn_craft");
        Assert.Equal("6/6", Device.Text("txt_bCnt"));
        Device.Tap("btn_craft");
        Assert.Equal("Reach Max Boomerang count!", Toast);
        Assert.Equal(6, u.s.bSs.Count);
        Assert.Equal(1, u.s.curCraftBCnt);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void DraggingOntoTheSameTierMergesInTheForge()
    {
        UnityEngine.Random.InitState(1);  // forge spots apart (no physics pushes them apart here)
        World.StartGame();
        OpenForge();
        var a = u.s.bSs[0].ins; var b = u.s.bSs[1].ins;
        // Merging tier 0 onto tier 0 raises a to tier 1 and removes b from the saved list. b and
        // its shot are hidden and b leaves the queue. A pooled merge particle appears and both the
        // BMerge and BIdxMax records become 1.
        Drag(a, b);
        Assert.Equal(1, a.s.idx);
        Assert.Single(u.s.bSs);
        Assert.False(b.gameObject.activeSelf);
        Assert.False(b.shot.gameObject.activeSelf);
        Assert.DoesNotContain(b, GM.ins.boomerangQ);
        Assert.NotNull(Device.Find("PoolManager/mergePtc/mergePtc"));
        Assert.Equal("1/6", Device.Text("txt_bCnt"));
        Assert.Equal(1f, u.GetRecordV(Record.Type.BMerge));
        Assert.Equal(1f, u.GetRecordV(Record.Type.BIdxMax));
        // Released over the UI, the held boomerang is let go all the same.
        Device.Drag("0_base", "btn_craft", N(a));
        Device.Step(0.5f);
        // The release puts physics back, restores the scale to one and clears the held rigidbody.
        Assert.True(!a.rg.isKinematic && a.tr.localScale == Vector3.one && GM.ins.boomerangRg == null);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MergeNeedsTheSameUnlockedTierAndKeepsTheBestTier()
    {
        UnityEngine.Random.InitState(1);
        World.StartGame();
        u.s.curCraftBCnt = 2;
        Device.Tap("btn_craft");
        // Two crafts bring the forge to four tier-0 boomerangs, which the lock and merge checks
        // below use.
        Device.Tap("btn_craft");
        // Tier 0 locked in the collection: no merge.
        Device.Tap("BtmBar/tgl_5");
        Device.Step(0.5f);
        // The first row's lock sets bLocks[0], so dragging tier 0 onto tier 0 is refused with a
        // toast and nothing is merged.
        Assert.True(Device.Tap("li(Clone)/btn_lock"));
        Assert.True(u.s.bLocks[0]);
        OpenForge();
        var bs = u.s.bSs.Select(x => x.ins).ToList();
        Drag(bs[0], bs[1]);
        Assert.Equal("The boomerang is locked", Toast);
        Assert.Equal(4, u.s.bSs.Count);
        Assert.Equal(0, bs[0].s.idx);
        Device.Step(1.5f);
        Device.Tap("BtmBar/tgl_5");
        Device.Step(0.5f);
        Device.Tap("li(Clone)/btn_lock");
        OpenForge();

        // A best tier of 3 reached earlier must stay after a merge to tier 1.
        u.SetRecord(Record.Type.BIdxMax, 3);
        Drag(bs[0], bs[1]);
        Assert.Equal(1, bs[0].s.idx);
        Assert.Equal(3f, u.GetRecordV(Record.Type.BIdxMax));
        // bs[0] is now tier 1 and bs[2] tier 0, so the drag is refused. The count stays at 3 and
        // BMerge stays at 1.
        Drag(bs[2], bs[0]);
        Assert.Equal(3, u.s.bSs.Count);
        Assert.Equal(1f, u.GetRecordV(Record.Type.BMerge));
        // Two of the last tier have nothing to merge into.
        bs[2].s.idx = bs[3].s.idx = Boomerang.Info.all.Count - 1;
        // Dragging onto a last-tier boomerang is refused, so the count and the tier both stay as
        // they were.
        Drag(bs[3], bs[2]);
        Assert.Equal(3, u.s.bSs.Count);
        Assert.Equal(Boomerang.Info.all.Count - 1, bs[3].s.idx);
        Device.Tap("BtmBar/tgl_5");
        Device.Step(0.5f);
        // Rows of tiers 0-3 stay open; the other 26 keep their screen.
        int screened = 0;
        while (Device.Find("li(Clone)/img_screen", screened + 1) != null) screened++;
        Assert.Equal(26, screened);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SwipeTurnsTheAimArrowAndBoomerangsLeaveAlongIt()
    {
        World.StartGame();
        var arrow = GM.ins.bDirArrow;
        OpenForge();  // in the forge view a swipe does not aim
        Device.Swipe(new Vector2(200, 1700), new Vector2(1000, 1700));
        Device.Step(0.5f);
        // The arrow's yaw stays at 0 because the swipe was made in the forge view.
        Assert.Equal(0f, Yaw(arrow.forward), 1);
        OpenForge();
        // Each 800 px swipe is held at ±70°. The final 100 px swipe moves the arrow 20°, from -70
        // to -50, so swipes add to the current aim.
        Device.Swipe(new Vector2(200, 800), new Vector2(1000, 800));
        Device.Step(0.5f);
        Assert.Equal(70f, Yaw(arrow.forward), 1);
        Device.Swipe(new Vector2(1000, 800), new Vector2(0, 800));
        Device.Step(0.5f);
        Assert.Equal(-70f, Yaw(arrow.forward), 1);
        Device.Swipe(new Vector2(500, 800), new Vector2(600, 800));
        Device.Step(0.5f);
        Assert.Equal(-50f, Yaw(arrow.forward), 1);

        Boomerang shot = null;
        // The loop steps up to 150 frames of 1/30 s, 5 s in all, until a shot has left the queue
        // root while facing the arrow. If none does, shot stays null and the test fails on the
        // next line.
        for (int i = 0; i < 150 && shot == null; i++)
        {
            Device.Frame(1f / 30f);
            shot = u.s.bSs.Select(x => x.ins.shot).FirstOrDefault(x => x.tr.parent == null && x.tr.forward == arrow.forward);
        }
        var p = shot.tr.position;
        Device.Step(0.2f);
        // The shot's movement over 0.2 s must follow the -50° aim.
        Assert.Equal(-50f, Yaw(shot.tr.position - p), 1);
        Assert.Empty(Engine.errors);
    }
}
