/*
 * Drives the Jui overlay singleton directly and checks what the simulated device finds under
 * "Jui/". It covers toasts, the yes/no and ok popups, game, main and sub messages, the countdown,
 * dialog, number keypad, progress, slide and input popups, and the console. On reports whether a
 * path under Jui is found, and the tests use that as the shown or hidden state. Timed behaviour is
 * checked by advancing the game clock with Device.Step so that the overlay's coroutines run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JuiTests
{
    static Jui J => Jui.ins;
    static bool On(string path) => Device.Find("Jui/" + path) != null;

    [Fact]
    public void ToastShowsForItsDurationAndIsReplacedOrKept()
    {
        World.StartGame();
        // The fourth argument controls the img_screen cover: true shows it, while the false given
        // for "two" leaves it off.
        J.ShowToast(Jui.Type.Notice, "one", 1f, true);
        Assert.Equal("one", Device.Text("toast/txt_toast"));
        Assert.True(On("img_screen"));
        Device.Step(0.6f);
        J.ShowToast(Jui.Type.Error, "two", 1f, false);
        Device.Step(0.6f);
        Assert.Equal("two", Device.Text("toast/txt_toast"));  // the first one's timer was cancelled
        Assert.False(On("img_screen"));
        // The fifth argument, false, forbids replacing a toast already shown.
        J.ShowToast(Jui.Type.Notice, "three", 1f, true, false);
        Assert.Equal("two", Device.Text("toast/txt_toast"));  // may not override: dropped
        // "two" started at 0.6 s with a 1 s duration, so it is gone 1.1 s later, at 0.6 + 0.6 +
        // 0.5.
        Device.Step(0.5f);
        Assert.False(On("toast"));
        J.ShowToast(Jui.Type.Notice, "four");
        // HideToast removes both the toast and its screen at once, with no step needed.
        J.HideToast();
        Assert.False(On("toast"));
        Assert.False(On("img_screen"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void PopupYesNoSlidesInAndRunsTheChosenAction()
    {
        World.StartGame();
        var said = "";
        J.ShowPopupYesNo("Sure?", () => said += "yes", () => said += "no");
        // The 0.4 s step lets the popup slide to y = 0. Tapping no runs only the no action, and
        // 1.1 s later the popup is gone.
        Device.Step(0.4f);
        Assert.Equal("Sure?", Device.Text("popupYesNo/txt_msg"));
        Assert.Equal(0f, J.ui.cg_yesNoPopup.transform.localPosition.y, 1);
        Device.Tap("popupYesNo/btn_no");
        Device.Step(1.1f);
        Assert.Equal("no", said);
        Assert.False(On("popupYesNo"));
        J.ShowPopupYesNo("Again?", () => said += "yes");
        Device.Tap("popupYesNo/btn_yes");
        Device.Step(1.1f);
        Assert.Equal("noyes", said);
        Assert.False(On("popupYesNo"));
        J.ShowPopupYesNo("Hide?", () => said += "yes");
        J.HidePopupYesNo();
        Device.Step(1.1f);
        Assert.False(On("popupYesNo"));
        Assert.Equal("noyes", said);
    }

    [Fact]
    public void PopupOkRunsItsActionAndHides()
    {
        World.StartGame();
        int ok = 0;
        J.Show_popupOk("Done", () => ok++);
        Assert.Equal("Done", Device.Text("popupOk/txt_msg"));
        // The ok action runs within the tap itself, checked with no step. The popup and the screen
        // are gone at once.
        Assert.True(Device.Tap("popupOk/btn_ok"));
        Assert.Equal(1, ok);
        Assert.False(On("popupOk"));
        Assert.False(On("img_screen"));
    }

    [Fact]
    public void GameMessageFadesAndHidesAndANewOneRestartsTheTimers()
    {
        World.StartGame();
        var txt = J.ui.txt_gameMsg;
        J.ShowGameMsg("Hit", Color.red);
        // At 1.4 s the message is still fully opaque red, and by 1.7 s it is partly faded. A new
        // message resets it to full alpha, and it is hidden 2.1 s after that message started.
        Device.Step(1.4f);
        Assert.Equal("Hit", Device.Text("txt_gameMsg"));
        Assert.Equal(new Color(1f, 0f, 0f, 1f), txt.color);
        Device.Step(0.3f);
        Assert.InRange(txt.color.a, 0.01f, 0.99f);
        J.ShowGameMsg("Miss", Color.white);
        Device.Step(1.4f);
        Assert.Equal("Miss", Device.Text("txt_gameMsg"));
        Assert.Equal(1f, txt.color.a);
        Device.Step(0.7f);
        Assert.False(On("txt_gameMsg"));
    }

    [Fact]
    public void MainAndSubMessagesShowUpdateAndHide()
    {
        World.StartGame();
        var home = J.ui.root_mainMsg.position;
        J.ShowMainMsg("Boss");
        Device.Step(0.2f);
        // The message is shown again only 0.2 s into its slide, to check that the slide restarts
        // from the same home.
        J.ShowMainMsg("Boss");
        J.ShowSubMsg("3 left");
        Assert.True(J.isShownMainMsg);
        Device.Step(1f);
        Assert.Equal("Boss", Device.Text("mainMsg/txt_mainMsg"));
        Assert.Equal("3 left", Device.Text("txt_subMsg"));
        Assert.Equal(home, J.ui.root_mainMsg.position);  // the second message restarts the slide from the same home
        // The update calls change the texts in place, with no step and no new slide. The hide
        // calls take effect at once.
        J.UpdateMainMsg("Boss!");
        J.UpdateSubMsg("2 left");
        Assert.Equal("Boss!", Device.Text("mainMsg/txt_mainMsg"));
        Assert.Equal("2 left", Device.Text("txt_subMsg"));
        J.HideMainMsg();
        J.HideSubMsg();
        Assert.False(J.isShownMainMsg);
        Assert.False(On("mainMsg"));
        Assert.False(On("txt_subMsg"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CountDownCountsToStartThenRunsItsActionAndANewOneStopsTheOld()
    {
        World.StartGame();
        var done = new List<string>();
        J.ShowCountDown("Ready", 3, 0.5f, () => done.Add("old"));
        Device.Step(1f);
        // The new countdown replaces the old one after 1 s. Its texts then advance once per second
        // through 2, 1 and Start, after which the text is gone. Only the new action runs, even 3 s
        // later.
        J.ShowCountDown("Ready", 2, 0.5f, () => done.Add("new"));
        Assert.Equal("Ready", Device.Text("txt_mainMsg"));
        var seen = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            Device.Step(1f);
            seen.Add(Device.Text("txt_mainMsg"));
        }
        Assert.Equal(new[] { "2", "1", "Start", null }, seen);
        Device.Step(3f);
        Assert.Equal(new[] { "new" }, done);
    }

    [Fact]
    public void DialogTypesEachTextAClickShowsItWholeThenItRunsItsAction()
    {
        World.StartGame();
        var dials = new List<JLang.LongData>
        {
            new JLang.LongData { ko = "안녕", en = "Hello there" },
            new JLang.LongData { ko = "끝", en = "Bye" },
        };
        int done = 0;
        J.StartCoroutine(J.IEnum_showDialog(dials, () => done++));
        Device.Step(0.4f);
        // After 0.4 s, four characters have been typed. A tap then shows the whole text, and a tap
        // after that moves to the next text.
        Assert.Equal("Hell", Device.Text("dialog/txt_msg"));
        Device.Tap("dialog/btn_dialog");
        Device.Step(0.1f);
        Assert.Equal("Hello there", Device.Text("dialog/txt_msg"));
        Device.Step(0.4f);
        Device.Tap("dialog/btn_dialog");   // read: next text
        Device.Step(1f);
        Assert.Equal("Bye", Device.Text("dialog/txt_msg"));
        Assert.Equal(0, done);
        Device.Step(2f);   // reading time 1.5 s, then 0.5 s
        Assert.Equal(1, done);
        // After the last text the overlay reports itself inactive.
        Assert.False(J.isJuiActivated);

        J.StartCoroutine(J.IEnum_showDialog(dials, () => done++));
        Device.Step(0.2f);
        // Stopping the dialog early hides it and still runs its action, so done becomes 2.
        J.Stop_dialog();
        Device.Step(0.1f);
        Assert.False(On("dialog"));
        Assert.Equal(2, done);
    }

    [Fact]
    public void NumberKeyPadTakesFourDigitsForOkAndCancelClearsIt()
    {
        World.StartGame();
        string got = null;
        // The ok callback reads the field, so its digits are still present when the action runs. A
        // fifth digit is ignored because the keypad holds four.
        J.StartCoroutine(J.IEnum_showNumberKeyPad(() => got = J.ui.txt_numberKeyPadNumber.text, () => got = "cancel"));
        foreach (var k in new[] { "1", "2", "3", "4", "5" })
            Device.Tap("pn_keys/btn_" + k);
        Assert.Equal("1234", Device.Text("numberKeyPad/txt_number"));
        Device.Tap("pn_keys/btn_ok");
        Assert.Equal("1234", got);
        Assert.False(On("numberKeyPad"));
        // A null ok action is accepted. Cancel runs the cancel action and clears the typed digit.
        J.StartCoroutine(J.IEnum_showNumberKeyPad(null, () => got = "cancel"));
        Device.Tap("pn_keys/btn_7");
        Device.Tap("pn_keys/btn_cancle");
        Assert.Equal("cancel", got);
        Assert.Equal("", J.ui.txt_numberKeyPadNumber.text);
        Assert.False(On("numberKeyPad"));
    }

    [Fact]
    public void ProgressFillsOrDrainsThenHidesAndRunsItsAction()
    {
        World.StartGame();
        int done = 0;
        // With false the bar fills, so after 1 s of 2 it is near 0.5. The action runs and the bar
        // hides just past 2 s.
        J.StartCoroutine(J.IEnum_showProgress("Saving", 2f, false, () => done++));
        var slider = Device.Find("progress/Slider").GetComponent<Slider>();
        Device.Step(1f);
        Assert.Equal("Saving", Device.Text("progress/Text_msg"));
        Assert.InRange(slider.value, 0.45f, 0.55f);
        Device.Step(1.1f);
        Assert.Equal(1, done);
        Assert.False(On("progress"));
        // With true the bar drains, so after 0.5 s of 2 it is near 0.75.
        J.StartCoroutine(J.IEnum_showProgress("Wait", 2f, true, () => done++));
        Device.Step(0.5f);
        Assert.InRange(slider.value, 0.7f, 0.8f);
        Device.Step(1.6f);
        Assert.Equal(2, done);
    }

    [Fact]
    public void SlidePopupStartsAtItsMaximumAndReportsTheValue()
    {
        World.StartGame();
        var said = "";
        // The slider starts at the 20 given. Setting its value updates the label at once, and ok
        // passes J.sliderVal, here 7, to its action.
        J.ShowPopupSlide("How many?", 20f, () => said += "ok" + J.sliderVal, () => said += "cancel");
        Assert.Equal("How many?", Device.Text("popupSlide/Text_msg"));
        Assert.Equal("20", Device.Text("popupSlide/txt_val"));
        Device.Find("popupSlide/Slider").GetComponent<Slider>().value = 7f;
        Assert.Equal("7", Device.Text("popupSlide/txt_val"));
        Device.Tap("popupSlide/Button_ok");
        Assert.Equal("ok7", said);
        Assert.False(On("popupSlide"));
        J.ShowPopupSlide("How many?", 5f, null, () => said += "cancel");
        Device.Tap("popupSlide/Button_cancle");
        Assert.Equal("ok7cancel", said);
        Assert.False(On("popupSlide"));
    }

    [Fact]
    public void InputFieldWarnsOnShortTextElsePassesItOn()
    {
        World.StartGame();
        var said = "";
        // The minimum of 3 and maximum of 8 characters are set here, and the maximum becomes the
        // field's characterLimit.
        J.ShowInputField("Name", InputField.ContentType.Standard, 3, 8, s => said += s, () => said += "cancel");
        Assert.Equal("Name", Device.Text("popupInputField/txt_title"));
        var field = Device.Find("popupInputField/InputField").GetComponent<InputField>();
        Assert.Equal(8, field.characterLimit);
        // "ab" is shorter than 3, so ok only shows a warning toast and the popup stays. "abc",
        // exactly 3 characters, is accepted and passed on.
        field.text = "ab";
        Device.Tap("popupInputField/btn_ok");
        Assert.Equal("Please type over 3 characters.", Device.Text("toast/txt_toast"));
        Assert.True(On("popupInputField"));
        field.text = "abc";
        Device.Tap("popupInputField/btn_ok");
        Assert.Equal("abc", said);
        Assert.False(On("popupInputField"));
        J.ShowInputField("Name", InputField.ContentType.Standard, 3, 8, s => said += s, () => said += "cancel");
        Device.Tap("popupInputField/btn_cancel");
        Assert.Equal("abccancel", said);
        Assert.False(On("popupInputField"));
    }

    [Fact]
    public void ConsoleShowsTheLastElevenLinesWhenOn()
    {
        World.StartGame();
        Jui.Log("off");
        // While the console is off, logged lines are dropped and the text stays empty.
        Assert.Equal("", Device.Text("console/txt_console"));
        // Scenes.Set switches the console on through its isConsoleAvailable field.
        Scenes.Set(J, "isConsoleAvailable", true);
        for (int i = 0; i < 13; i++)
            Jui.Log("l" + i);
        // Lines l0 to l12 make 13 lines. Only the last 11, l2 to l12, are kept, joined by
        // newlines.
        Assert.Equal("l2\nl3\nl4\nl5\nl6\nl7\nl8\nl9\nl10\nl11\nl12", J.ui.txt_console.text);
    }
}
