/*
 * Tests the quest and present tabs, daily attendance and the rating prompt through the simulated
 * device. OpenQuests starts a game, closes the attendance popup that a first run of the day shows
 * and opens the quest panel. Rows are addressed by 1-based index under page_0 for quests or page_1
 * for presents. Rewards are checked as ruby deltas. The restart tests depend on StartGame(true)
 * keeping the saved data and PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests
{
    const string Quest = "pn_quest/root/page_0/list/li(Clone)";
    const string Gift = "pn_quest/root/page_1/list/li(Clone)";
    const string Rating = "RatingRequest/root";

    static void OpenQuests()
    {
        World.StartGame();
        // The attendance popup opens on the first run of the day and is closed before the bottom
        // bar is used.
        Device.Tap("Attendance/root/btn_close");
        Device.Tap("BtmBar/tgl_7");
        Device.Step(0.1f);
    }

    static float Ruby() => User.ins.s.moneys[Money.Type.Ruby];

    [Fact]
    public void PlayTimeQuestReachesItsTargetAndPaysItsReward()
    {
        OpenQuests();
        // Row 4 is the play-time quest. It already shows 1 of 60 s, and its receive button refuses
        // before the target is reached.
        Assert.Equal("Play 60sec.", Device.Text(Quest + "/txt_title", 4));
        Assert.Equal("1/60", Device.Text(Quest + "/txt_record", 4));
        Assert.Equal("10", Device.Text(Quest + "/btn_receive/txt_money", 4));
        Assert.False(Device.Tap(Quest + "/btn_receive", 4));

        while (User.ins.GetRecordV(Record.Type.Time) < 60f) Device.Step(0.5f);
        Assert.Equal("Play 60sec. Success\nPlease check your quest reward.", Device.Text("toast/txt_toast"));
        Assert.Equal(1f, Device.Find(Quest + "/img_progress", 4).GetComponent<Image>().fillAmount);
        float ruby = Ruby();
        // Claiming pays 10 rubies and restarts the quest at 0/60, so the button refuses again
        // until the next target.
        Assert.True(Device.Tap(Quest + "/btn_receive", 4));
        Assert.Equal(ruby + 10, Ruby());
        Assert.Equal("0/60", Device.Text(Quest + "/txt_record", 4));
        Assert.False(Device.Tap(Quest + "/btn_receive", 4));
        Assert.Empty(Engine.errors);
    }

    // Each kind of quest moves on by its own rule; only a record landing on its target toasts.
    [Fact]
    public void ClaimMovesEachKindOfQuestOn()
    {
        OpenQuests();
        Device.Step(4f);
        User.ins.SetRecord(Record.Type.Relic, 27);
        User.ins.SetRecord(Record.Type.BMake, 12);
        // 27 relics is below its target. 12 crafts passes the crafting target of 10 without
        // landing on it, so no toast appears.
        Assert.Null(Device.Find("toast/txt_toast"));
        User.ins.SetRecord(Record.Type.MaxStage, 5);
        User.ins.SetRecord(Record.Type.BIdxMax, 1);
        // A BIdxMax of 1 lands exactly on the tier quest's target, so it toasts.
        Assert.StartsWith("Find Lv.2 boomerang Success", Device.Text("toast/txt_toast"));
        Assert.Equal("Succeed stage 1-6 ", Device.Text(Quest + "/txt_title", 2));
        float ruby = Ruby();
        // Rows 1, 2, 3 and 5 are claimed, and together they pay 40 rubies.
        foreach (var n in new[] { 1, 2, 3, 5 })
            Assert.True(Device.Tap(Quest + "/btn_receive", n));
        Assert.Equal(ruby + 40, Ruby());
        Assert.Equal("Find Lv.3 boomerang", Device.Text(Quest + "/txt_title", 1));
        // The tier quest moves on to the next tier, with the current best of 1 shown against 2.
        // The stage quest moves from 1-6 to 1-7.
        Assert.Equal("1/2", Device.Text(Quest + "/txt_record", 1));
        Assert.Equal("Succeed stage 1-7 ", Device.Text(Quest + "/txt_title", 2));
        Assert.Equal("Geat 30 relics", Device.Text(Quest + "/txt_title", 3));
        Assert.Equal("27/30", Device.Text(Quest + "/txt_record", 3));
        // The crafting count carries over, 12 - 10 = 2 of 10, so row 5 cannot be claimed again
        // yet.
        Assert.Equal("2/10", Device.Text(Quest + "/txt_record", 5));
        Assert.False(Device.Tap(Quest + "/btn_receive", 5));
    }

    [Fact]
    public void PresentPaysOnceAndTheReviewPresentOpensTheStore()
    {
        OpenQuests();
        Device.Tap("pn_quest/root/tabs/tab_1");
        Assert.Equal("Boomerang evolution", Device.Text(Gift + "/txt_title"));
        Assert.Equal("Thanks for playing", Device.Text(Gift + "/txt_desc"));
        Assert.Equal("30", Device.Text(Gift + "/btn_receive/txt_money"));
        float ruby = Ruby();
        Assert.True(Device.Tap(Gift + "/btn_receive"));
        // A present pays its 30 rubies only once, so the second tap is refused.
        Assert.False(Device.Tap(Gift + "/btn_receive"));
        Assert.Equal(ruby + 30, Ruby());

        // Clearing lastOpenedURL first means the check after the tap sees only what the review
        // present opened.
        Application.lastOpenedURL = null;
        Assert.Equal("Review", Device.Text(Gift + "/txt_title", 3));
        Assert.True(Device.Tap(Gift + "/btn_receive", 3));
        // The review present opens User.ins.url and also pays, bringing the total gain to 60
        // rubies.
        Assert.Equal(User.ins.url, Application.lastOpenedURL);
        Assert.Equal(ruby + 60, Ruby());
    }

    [Fact]
    public void FirstRunOfTheDayPaysAttendanceAndThePopupShowsIt()
    {
        World.StartGame();
        // The first run pays the day-1 reward of 10 rubies and counts one attendance.
        Assert.Equal("1일차 선물수령", Device.Text("toast/txt_toast"));
        Assert.Equal(10f, Ruby());
        Assert.Equal(1f, User.ins.GetRecordV(Record.Type.TotalAttendance));
        Device.Tap("Attendance/root/btn_close");
        Assert.Null(Device.Find("Attendance/root"));

        Device.Tap("BtmBar/tgl_8");
        Device.Tap("pn_setting/root/btn_attendance");
        Device.Step(0.5f);
        Assert.Equal("Total Attendance : 1Days", Device.Text("Attendance/root/txt_totalDays"));
        Assert.Equal("Day 7", Device.Text("days/day(Clone)/txt_day", 7));
        Assert.Equal("X100", Device.Text("days/day(Clone)/txt_reward", 7));
        // The countdown starting at 23:59 shows that the next reward is a day away. Only day 1 is
        // marked complete.
        Assert.StartsWith("23:59:", Device.Text("Attendance/root/txt_leftTime"));
        Assert.NotNull(Device.Find("days/day(Clone)/img_complete"));
        Assert.Null(Device.Find("days/day(Clone)/img_complete", 2));
        Assert.Empty(Engine.errors);
    }

    // A restart the same day pays nothing; once the saved time has passed, the next day's reward comes.
    [Fact]
    public void NextAttendanceRewardComesADayLater()
    {
        World.StartGame();
        User.ins.Save();
        // Restarting on the same day after saving pays nothing, so the count stays 1 and the
        // balance stays 10 rubies.
        World.StartGame(true);
        Assert.Equal(1f, User.ins.GetRecordV(Record.Type.TotalAttendance));
        Assert.Equal(10f, Ruby());

        // Setting the saved next-play time one second in the past makes the restart count as the
        // next day. It pays day 2, raising rubies from 10 to 30 and adding 5 emeralds.
        PlayerPrefs.SetString(UiAttenadace.PrefsKey.nextPlayT, DateTime.Now.AddSeconds(-1).ToString());
        World.StartGame(true);
        Assert.Equal(2f, User.ins.GetRecordV(Record.Type.TotalAttendance));
        Assert.Equal("2일차 선물수령", Device.Text("toast/txt_toast"));
        Assert.Equal(30f, Ruby());
        Assert.Equal(5f, User.ins.s.moneys[Money.Type.Emerald]);
        Assert.NotNull(Device.Find("days/day(Clone)/img_complete", 2));
    }

    static float WaitForRating()
    {
        float t = 0f;
        // Steps in 5 s increments until the prompt appears, giving up at 300 s. It returns the
        // elapsed time, which is 300 if the prompt never showed.
        while (Device.Find(Rating) == null && t < 300f) { Device.Step(5f); t += 5f; }
        return t;
    }

    // One cancel lets the prompt come back next run; the second stops it.
    [Fact]
    public void RatingPromptComesBackAfterOneCancelAndStopsAfterTwo()
    {
        // The seed fixes the prompt's delay. Both the first and the second run must show the
        // prompt between 30 and 300 s.
        UnityEngine.Random.InitState(3);
        World.StartGame();
        Assert.InRange(WaitForRating(), 30f, 300f);
        Assert.True(Device.Tap(Rating + "/btn_cancel"));
        World.StartGame(true);
        Assert.InRange(WaitForRating(), 30f, 300f);
        Device.Tap(Rating + "/btn_cancel");
        World.StartGame(true);
        // After the second cancel, 300 s pass on the next run without the prompt.
        Device.Step(300f);
        Assert.Null(Device.Find(Rating));
    }

    [Fact]
    public void RatingOkOpensTheStoreAndStopsThePrompt()
    {
        World.StartGame();
        WaitForRating();
        Application.lastOpenedURL = null;
        // Ok opens User.ins.url and closes the prompt. The prompt stays away after a restart as
        // well.
        Assert.True(Device.Tap(Rating + "/btn_ok"));
        Assert.Equal(User.ins.url, Application.lastOpenedURL);
        Assert.Null(Device.Find(Rating));
        World.StartGame(true);
        Device.Step(300f);
        Assert.Null(Device.Find(Rating));
    }
}
