/*
 * Holds the settings panel's button handlers, which pass straight to User.ins for save, load, the
 * review link and the leaderboard, or open the attendance window.
 */
using UnityEngine;

public class UiSetting : UiBottomPanel {

    public void OnClick_save() {
        User.ins.Save();
    }

    public void OnClick_load() {
        User.ins.Load();
        // After loading, the scene named "0_loading" is loaded asynchronously.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("0_loading");
        print("?????");
    }

    public void OnClick_attendance() {
        UiAttenadace.ins.Show();
    }

    public void OnClick_review() {
        Application.OpenURL(User.ins.url);
    }

    public void OnClick_ranking() {
        User.ins.ShowLeaderboard();
    }

    public void OnClick_achieve() {

    }
}
