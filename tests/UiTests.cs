/*
 * Checks the bottom bar, panel tabs, setting buttons, the frame-rate label and localized texts.
 * Start launches the game and closes the attendance popup, which otherwise sits over the bar. Open
 * lists which of the nine panels currently has a root, CamAt asserts a camera transform lies
 * within 0.01 of a point, and Tap asserts the tap hit something before stepping.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
    /// <summary>
    /// Listed in the bottom-bar order, so Panels[i] is the panel opened by tgl_i.
    /// </summary>
    static readonly string[] Panels = { "pn_battleSkill", "pn_craftSkill", "pn_costume", "pn_relic", "pn_shop", "pn_collection", "pn_raid", "pn_quest", "pn_setting" };
    /// <summary>
    /// Main camera positions with a panel open and in normal play.
    /// </summary>
    static readonly Vector3 PanelView = new Vector3(0f, 5.77f, -13.69f), PlayView = new Vector3(0f, 13.75f, -5f);

    static void Start()
    {
        World.StartGame();
        Device.Tap("Attendance/root/btn_close");
    }

    static string[] Open() => Panels.Where(n => Device.Find(n + "/root") != null).ToArray();

    static void CamAt(Vector3 v, Transform tr) => Assert.True((tr.position - v).magnitude < 0.01f);

    static void Tap(string path, float wait = 0.5f)
    {
        Assert.True(Device.Tap(path));
        Device.Step(wait);
    }

    [Fact]
    public void BottomBarOpensOnePanelAtATimeAndMovesTheCamera()
    {
        Start();
        for (int i = 0; i < Panels.Length; i++)
        {
            Tap("BtmBar/tgl_" + i);
            // Exactly one panel is open after each toggle.
            Assert.Equal(new[] { Panels[i] }, Open());
            CamAt(PanelView, GM.ins.camTr);
            // The costume panel, index 2, swaps the main camera for its own.
            Assert.Equal(i == 2, GM.ins.costumeCamTr.gameObject.activeSelf);
            Assert.Equal(i != 2, GM.ins.camTr.gameObject.activeSelf);
        }
        // The loop ended with the setting panel open, so tapping its toggle again closes it and
        // the camera returns to the play view.
        Tap("BtmBar/tgl_8");
        Assert.Empty(Open());
        CamAt(PlayView, GM.ins.camTr);

        // tgl_9 opens no panel; each tap moves the UI camera and the main camera between two
        // positions.
        Tap("BtmBar/tgl_9");
        CamAt(new Vector3(0f, 10f, 0f), GM.ins.uiCamTr);
        CamAt(PanelView, GM.ins.camTr);
        Tap("BtmBar/tgl_9");
        CamAt(new Vector3(0f, 10f, 8.5f), GM.ins.uiCamTr);
        CamAt(PlayView, GM.ins.camTr);
        Assert.Empty(Engine.errors);
    }

    // A panel's close button closes everything, from the costume view too, and its toggle opens it again.
    [Fact]
    public void CloseButtonClosesThePanelAndItsToggleReopensIt()
    {
        Start();
        Tap("BtmBar/tgl_2");
        Tap("pn_costume/root/btn_close");
        Assert.Empty(Open());
        CamAt(PlayView, GM.ins.camTr);
        Assert.True(GM.ins.camTr.gameObject.activeSelf);
        Assert.False(GM.ins.costumeCamTr.gameObject.activeSelf);
        Tap("BtmBar/tgl_2");
        Assert.Equal(new[] { "pn_costume" }, Open());
    }

    [Fact]
    public void PanelTabsShowOnePageAtATime()
    {
        Start();
        foreach (var (tgl, pn, pages) in new[] { (0, "pn_battleSkill", 2), (1, "pn_craftSkill", 3), (2, "pn_costume", 5), (3, "pn_relic", 2), (4, "pn_shop", 2), (7, "pn_quest", 2) })
        {
            Tap("BtmBar/tgl_" + tgl, 0.1f);
            // Tabs are tapped from last to first, and after each tap only the chosen page exists.
            for (int k = pages - 1; k >= 0; k--)
            {
                Tap(pn + "/root/tabs/tab_" + k, 0.1f);
                for (int j = 0; j < pages; j++)
                    Assert.Equal(j == k, Device.Find(pn + "/root/page_" + j) != null);
            }
        }
    }

    [Fact]
    public void SettingsButtonsReachTheirHandlers()
    {
        Start();
        Tap("BtmBar/tgl_8");
        const string root = "pn_setting/root/";
        Tap(root + "btn_attendance");
        Assert.NotNull(Device.Find("Attendance/root"));
        Tap("Attendance/root/btn_close");

        // Cleared so the check sees only a URL opened by this tap.
        Application.lastOpenedURL = null;
        Tap(root + "btn_review");
        Assert.Equal(User.ins.url, Application.lastOpenedURL);

        Tap(root + "btn_ranking");
        // The ranking button writes a JSON file beside the PlayerPrefs file, holding a "stage"
        // entry.
        var gp = File.ReadAllText(Path.Combine(Path.GetDirectoryName(PlayerPrefs.FilePath), "googleplay.json"));
        Assert.Contains("\"stage\"", gp);

        Assert.False(PlayerPrefs.HasKey("save"));
        Tap(root + "btn_save");
        Assert.True(PlayerPrefs.HasKey("save"));
        Tap(root + "btn_load");
        // Loading tears down the game manager and returns to the loading screen.
        Assert.True(GM.ins == null);
        Assert.NotNull(Device.Find("btn_start"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void FrameRateLabelShowsTheAverageEveryHalfSecond()
    {
        Start();
        Assert.Equal("30.00", Device.Text("Hud/txt_fps"));
        try
        {
            // After 1.1 s at 20 fps the label reads 20; 0.2 s at 40 fps leaves it unchanged, and a
            // further second shows 40.
            Device.frameTime = 1f / 20f;
            Device.Step(1.1f);
            Assert.Equal("20.00", Device.Text("Hud/txt_fps"));
            Device.frameTime = 1f / 40f;
            Device.Step(0.2f);
            Assert.Equal("20.00", Device.Text("Hud/txt_fps"));
            Device.Step(1f);
            Assert.Equal("40.00", Device.Text("Hud/txt_fps"));
        }
        finally { Device.frameTime = 1f / 30f; }
    }

    // Loading title, texts built by JLang.Get and the JLangSimple/JLangSimpleLong labels, in English then Korean.
    [Fact]
    public void TextsFollowTheLocaleAndTheTitleTheSystemLanguage()
    {
        foreach (var kor in new[] { false, true })
        {
            // A fresh world each round, with locale and system language set before the step that
            // shows the title.
            Random.InitState(1);
            World.Fresh();
            if (kor)
            {
                JLang.locale = Locale.Kor;
                Application.systemLanguage = SystemLanguage.Korean;
            }
            Device.Step(0.5f);
            Assert.Equal(kor, Device.Find("title_ko") != null);
            Assert.Equal(!kor, Device.Find("title_en") != null);
            Tap("btn_start", 1f);
            Assert.Equal(kor ? "총 출석수 : 1일" : "Total Attendance : 1Days", Device.Text("Attendance/root/txt_totalDays"));
            Assert.Equal(kor ? "1일차" : "Day 1", Device.Text("days/day(Clone)/txt_day"));
            Tap("Attendance/root/btn_close");
            Tap("BtmBar/tgl_8");
            Assert.Equal(kor ? "저장" : "Save", Device.Text("pn_setting/root/btn_save/txt"));
            // An empty entry falls short of the two-character minimum, so OK shows the toast.
            Jui.ins.ShowInputField("", UnityEngine.UI.InputField.ContentType.Standard, 2, 9);
            Tap("popupInputField/btn_ok", 0.1f);
            Assert.Equal(kor ? "2글자 이상 입력해주세요." : "Please type over 2 characters.", Device.Text("toast/txt_toast"));
            // Steps 5 s at a time, up to 300 s, until the rating request appears.
            for (float t = 0f; Device.Find("RatingRequest/root") == null && t < 300f; t += 5f) Device.Step(5f);
            Assert.Equal(kor ? "게임이 재미있으셨나요? 평가해주세요!" : "Enjoying the game? Please rate it!", Device.Text("RatingRequest/root/txt_msg"));
        }
    }
}
