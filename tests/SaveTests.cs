/*
 * Checks that progress survives leaving, restarting, loading from the settings panel, deleting the
 * local save and cloud conflicts. The local save is the PlayerPrefs key "save"; the cloud copy is
 * the "autoSave" snapshot of GooglePlaySavedGamesManager, kept in googleplay.json next to the
 * PlayerPrefs file. Progress writes one fixed set of changes and Resumed checks that same set
 * after World.StartGame(true), which restarts but keeps PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// The fake cloud store is googleplay.json in the same directory as the PlayerPrefs file.
    /// </summary>
    static string Cloud => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)), "googleplay.json");
    /// <summary>
    /// Reads snapshots.autoSave.data from that JSON file as a string, so it can be compared with
    /// the PlayerPrefs save text.
    /// </summary>
    static string Snapshot() => JsonConvert.DeserializeObject<dynamic>(File.ReadAllText(Cloud)).snapshots.autoSave.data;

    static void Progress()
    {
        var s = User.ins.s;
        // Gold starts at 100 on a new player (see the ten-character snapshot test), so adding 400
        // here is what makes Resumed expect "500".
        User.ins.AddMoney(Money.Type.Gold, 400);
        User.ins.SetRecord(Record.Type.MaxStage, 12);
        // Resumed expects stage 12 to show as "2-3" in the stage label.
        s.curStage = 12;
        s.bSs.Add(new Boomerang.S { idx = 3 });
        s.skillBattlePSs[0].lv = 5;
        s.costumeSs[0].isEquiped = false;
        s.relicSs[1].q = 2;
        s.quests[0].targetVal = 4;
    }

    static void Resumed()
    {
        var s = User.ins.s;
        Assert.Equal("500", Device.Text("money_Gold/txt"));
        Assert.Equal("2-3", Device.Text("txt_stage"));
        Assert.Equal(3, s.bSs.Last().idx);
        Assert.Equal(5, s.skillBattlePSs[0].lv);
        Assert.False(s.costumeSs[0].isEquiped);
        Assert.Equal(2, s.relicSs[1].q);
        Assert.Equal(4, s.quests[0].targetVal);
        Assert.Equal(12, User.ins.GetRecordV(Record.Type.MaxStage));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ProgressSavedOnLeavingComesBackOnNextStart()
    {
        World.StartGame();
        Progress();
        Engine.Broadcast("OnApplicationFocus", true);   // coming back saves nothing, leaving saves
        Assert.False(PlayerPrefs.HasKey("save"));
        Engine.Broadcast("OnApplicationFocus", false);
        Assert.True(PlayerPrefs.HasKey("save"));
        // The 0.1 s step lets the save triggered by losing focus complete before the cloud
        // snapshot is overwritten.
        Device.Step(0.1f);
        // another device writes older progress to the cloud: the local save wins
        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("autoSave", "autoSave", null, "{\"curStage\":1}", 1L);
        // The restart reads both copies and ends up with the local save, which holds stage 12, not
        // the cloud's stage 1.
        World.StartGame(true);
        Resumed();
    }

    [Fact]
    public void SettingsLoadReturnsToTheLoadingScreenWithTheSave()
    {
        World.StartGame();
        var user = User.ins;
        Progress();
        // tgl_8 opens the settings panel, where btn_save, btn_load, btn_deleteSave and btn_ranking
        // live.
        Device.Tap("tgl_8");
        Device.Tap("pn_setting/root/btn_save");
        // Gold added after saving is not in the save, so Resumed's "500" shows that load restored
        // the saved values rather than the current ones.
        User.ins.AddMoney(Money.Type.Gold, 1000);
        Device.Tap("pn_setting/root/btn_load");
        Device.Step(0.5f);
        // Loading tears down the game manager and goes back to the loading screen, while User.ins
        // stays the same instance.
        Assert.True(GM.ins == null);
        Assert.Same(user, User.ins);
        Assert.Null(Device.Find("User", 2));
        Assert.True(Device.Tap("btn_start"));
        Device.Step(1f);
        Resumed();
    }

    [Fact]
    public void DeleteSaveWipesTheLocalSaveAndTheNextStartTakesTheCloud()
    {
        World.StartGame();
        Progress();
        Device.Tap("tgl_8");
        Device.Tap("pn_setting/root/btn_save");
        Device.Step(0.1f);
        Device.Tap("pn_setting/root/btn_deleteSave");
        // Deleting the save removes both the "save" and "ratingRequstCnt" keys from PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("save") || PlayerPrefs.HasKey("ratingRequstCnt"));
        // With no local save left, the restart takes the cloud snapshot written by btn_save, so
        // the progress still comes back.
        World.StartGame(true);
        Resumed();
    }

    [Fact]
    public void EverySaveWritesTheCloudSnapshot()
    {
        World.StartGame();
        // A pause starts a save that is still running at once and done after 0.1 s; the snapshot
        // then holds exactly the PlayerPrefs text.
        Engine.Broadcast("OnApplicationPause", true);
        Assert.True(User.ins.isSaving);
        Device.Step(0.1f);
        Assert.False(User.ins.isSaving);
        Assert.Equal(PlayerPrefs.GetString("save"), Snapshot());
        User.ins.AddMoney(Money.Type.Gold, 7);
        // Quitting saves without a step, so the snapshot already holds 100 + 7 = 107 gold straight
        // after the broadcast.
        Engine.Broadcast("OnApplicationQuit");
        Assert.Contains("\"Gold\":107.0", Snapshot());
        Assert.Equal(PlayerPrefs.GetString("save"), Snapshot());
    }

    // (a failed cloud load is the first start of StartTests)
    [Fact]
    public void CloudSnapshotOfTenCharactersKeepsTheNewPlayer()
    {
        World.StartGame();
        // The snapshot data {"id":"a"} is exactly ten characters. After the restart the player is
        // still new: 100 gold and id "Player".
        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("autoSave", "autoSave", null, "{\"id\":\"a\"}", 1L);
        World.StartGame(true);
        Assert.Equal("100", Device.Text("money_Gold/txt"));
        Assert.Equal("Player", User.ins.s.id);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ConflictResolvesToTheLastModified()
    {
        World.StartGame();
        Engine.Broadcast("OnApplicationPause", true);
        Device.Step(0.1f);
        var local = Snapshot();
        // A conflicting server copy stamped at 1 ms is older than the local save, so the local
        // data stays in the snapshot.
        GooglePlaySavedGamesManager.RaiseConflict("autoSave", "old server", 1L);
        Device.Step(0.1f);
        Assert.Equal(local, Snapshot());
        // A server copy stamped one second ahead of now is newer, so it replaces the snapshot.
        GooglePlaySavedGamesManager.RaiseConflict("autoSave", "new server", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 1000);
        Device.Step(0.1f);
        Assert.Equal("new server", Snapshot());
    }

    [Fact]
    public void RankingSubmitsTheStageAndShowsTheLeaderboard()
    {
        World.StartGame();
        User.ins.s.curStage = 7;
        var output = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured to read the ranking submission. The finally block puts stdout
        // back even if a tap throws.
        Console.SetOut(output);
        try
        {
            Device.Tap("tgl_8");
            Device.Tap("pn_setting/root/btn_ranking");
            Device.Step(0.2f);
        }
        finally { Console.SetOut(stdout); }
        // The submission logs the current stage, 7.
        Assert.Contains("GooglePlay :   stage = 7", output.ToString());
        Assert.Empty(Engine.errors);
    }
}
