using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, in a fresh world with its own PlayerPrefs file.
/// </summary>
public static class World
{
    public static void Fresh(bool keepPrefs = false)
    {
        if (!keepPrefs)
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            PlayerPrefs.FilePath = Path.Combine(dir, "playerprefs.json");
        }
        Engine.Reset();
        JLang.locale = Locale.Eng;
        Application.systemLanguage = SystemLanguage.English;
        Scenes.Register();
        SceneManager.LoadScene("0_loading");
        Engine.EndOfFrame();
    }

    // The loading screen until its start button shows, then the game.
    public static void StartGame(bool keepPrefs = false)
    {
        Fresh(keepPrefs);
        Device.Step(0.5f);
        Assert.True(Device.Tap("btn_start"));
        Device.Step(1f);
        Assert.NotNull(GM.ins);
    }
}
