/*
 * A singleton MonoBehaviour that runs the game's overlay UI. It covers main, sub and game
 * messages, a countdown, toasts, typed dialogs, a number keypad, a progress bar, slider, yes/no,
 * OK and input popups, and an on-screen log. Most show methods turn a panel on, rebuild its
 * buttons' runtime listeners, and animate it with LeanTween. Each tween is keyed on the panel's
 * GameObject, so a later call can cancel the earlier one's pending tweens and timers. The
 * coroutine-based pieces report back through callbacks, and static Log and the dialog list use
 * ins, so Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Jui: MonoBehaviour {
    /// <summary>
    /// Inspector references to panels and texts. Several methods find children by name under these
    /// roots (txt_msg, btn_ok, btn_yes, Text_msg and so on), so the scene hierarchy must use those
    /// names.
    /// </summary>
    [System.Serializable]
    public class Ui {
        public Transform root_popupOk;
        public Transform root_popupInputField;
        public Transform root_mainMsg;
        public CanvasGroup cg_yesNoPopup;
        public CanvasGroup cg_slidePopup;
        public CanvasGroup cg_progress;
        public CanvasGroup cg_numberKeyPad;
        public CanvasGroup cg_dialog;
        public CanvasGroup cg_toast;
        public CanvasGroup cg_reward;
        public RectTransform rt_select;
        public RectTransform rt_levelUp;
        public Text txt_sliderPopupVal;
        public Text txt_numberKeyPadNumber;
        public Text txt_mainMsg;
        public Text txt_subMsg;
        public Text txt_gameMsg;
        public Text txt_console;
        public Text txt_dialogLeftT;
        public GameObject p_selectBtn;
        public Image img_screen;
        public GameObject consoleGo;
    }
    [System.Serializable]
    public class AClip {
        public AudioClip error;
        public AudioClip notice;
        public AudioClip typeWriter;
        public AudioClip[] number;
        public AudioClip ready;
        public AudioClip start;
    }
    /// <summary>
    /// Selects which clip ShowToast plays.
    /// </summary>
    public enum Type {
        Notice,
        Error,
    }
    public Ui ui;
    public AClip aClip;

    /// <summary>
    /// Set in Awake. Static Log and the dialog list coroutine go through it.
    /// </summary>
    public static Jui ins;

    /// <summary>
    /// Recent console lines that Log joins into txt_console.
    /// </summary>
    private List<string> consoleMsgs = new List<string>();

    /// <summary>
    /// Last value reported by the slide popup's slider. The popup's callbacks get no value, so
    /// callers read it here.
    /// </summary>
    public float sliderVal;

    [SerializeField] private bool isConsoleAvailable;
    /// <summary>
    /// Gives the main message background's alpha over tween time 0..1.
    /// </summary>
    [SerializeField] private AnimationCurve curve_alpah;
    /// <summary>
    /// Read at t*2 by ShowMainMsg, so the one-second tween reads it over inputs 0..2.
    /// </summary>
    [SerializeField] private AnimationCurve curve_move;

    /// <summary>
    /// True while the dialog list coroutine is running.
    /// </summary>
    [HideInInspector] public bool isJuiActivated;
    [HideInInspector] public bool isShownMainMsg;
    [HideInInspector] public AudioSource aSource;

    /// <summary>
    /// Running countdown, kept so a new ShowCountDown can stop the old one before starting.
    /// </summary>
    private Coroutine cor_cntDown;
    /// <summary>
    /// True from ShowToast until its timer fires or HideToast runs. While it is true, a toast
    /// called with _isOverride false is dropped.
    /// </summary>
    private bool isShownToast;
    /// <summary>
    /// Set by OnClick_dialog and consumed by the typing and reading loops, which reset it between
    /// phases.
    /// </summary>
    private bool isDialogClicked;
    /// <summary>
    /// Cleared by Stop_dialog so the dialog list loop stops at its next check.
    /// </summary>
    private bool isDialogIng;
    private Coroutine cor_dialog;
    /// <summary>
    /// Cancel callback stored by ShowInputField and run by HideInputField.
    /// </summary>
    private System.Action actOnCancle;
    private bool isShowingPickupPopup;
    /// <summary>
    /// Resting position of the main message, captured on the first show. Null until then, so later
    /// slides always return to the same spot.
    /// </summary>
    private Vector3? mainMsgPos0;

    void Awake() {
        // Every sound in this class plays through this AudioSource, which must sit on the same
        // GameObject.
        aSource = GetComponent<AudioSource>();
        ins = this;
    }

    /// <summary>
    /// Turns on the main message, plays the notice sound, and slides the panel in while its
    /// background alpha follows curve_alpah.
    /// </summary>
    public void ShowMainMsg(string _msg) {
        isShownMainMsg = true;
        ui.root_mainMsg.gameObject.SetActive(true);
        ui.txt_mainMsg.text = _msg;
        aSource.PlayOneShot(aClip.notice);

        var img = ui.root_mainMsg.GetComponent<Image>();
        var c= img.color;

        // A new message stops the previous slide; the spot taken before the first slide stays home.
        LeanTween.cancel(gameObject);
        if (mainMsgPos0 == null) mainMsgPos0 = ui.root_mainMsg.position;
        var pos0 = mainMsgPos0.Value;
        // Subtracting (-300,0,0) adds 300 on x, so the panel starts 300 units right of its home
        // and slides back. For example, home x 500 starts at 800.
        ui.root_mainMsg.position = pos0 - new Vector3(-300f, 0f, 0f);
        var pos1 = ui.root_mainMsg.position;

        // One-second tween keyed on this GameObject, which the cancel above targets. Only the
        // image alpha changes; its RGB stays as captured.
        LeanTween.value(gameObject, (float t) => {
            ui.root_mainMsg.position = Vector3.Lerp(pos1, pos0, curve_move.Evaluate(t * 2f));
            img.color = new Color(c.r, c.g, c.b, curve_alpah.Evaluate(t));
        }, 0f, 1f, 1f);
    }

    public void HideMainMsg() {
        isShownMainMsg = false;
        ui.root_mainMsg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity's bool conversion makes this a no-op when the Text reference is missing or destroyed.
    /// </summary>
    public void UpdateMainMsg(string _msg) {
        if (ui.txt_mainMsg)
            ui.txt_mainMsg.text = _msg;
    }

    public void ShowSubMsg(string _msg) {
        ui.txt_subMsg.gameObject.SetActive(true);
        ui.txt_subMsg.text = _msg;
    }

    public void UpdateSubMsg(string _msg) {
        ui.txt_subMsg.text = _msg;
    }

    public void HideSubMsg() {
        ui.txt_subMsg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows coloured text, fades its alpha from 1 to 0 over 0.5 s after a 1.5 s delay, and hides
    /// it at 2 s. Cancelling first drops a previous call's pending fade and hide so they cannot cut
    /// this message short.
    /// </summary>
    public void ShowGameMsg(string msg, Color c) {
        var go = ui.txt_gameMsg.gameObject;
        LeanTween.cancel(go);
        go.SetActive(true);
        ui.txt_gameMsg.color = c;
        ui.txt_gameMsg.text = msg;
        LeanTween.value(go, (float t) => {
            ui.txt_gameMsg.color = new Color(c.r, c.g, c.b, t);
        }, 1f, 0f, 0.5f).setDelay(1.5f);
        LeanTween.delayedCall(go, 2f, () => {
            go.SetActive(false);
        });
    }

    public static void Log(string msg) {
        // With the console disabled, nothing is stored or shown.
        if (!ins.isConsoleAvailable) return;
        if (ins.consoleMsgs.Count > 10)
            ins.consoleMsgs.RemoveAt(0);

        ins.consoleMsgs.Add(msg);
        string log = string.Empty;
        // Rebuilds the whole text each call, with newlines between lines and none leading.
        for (int i = 0; i < ins.consoleMsgs.Count; i++) {
            if (i == 0)
                log += ins.consoleMsgs[i];
            else
                log += "\n" + ins.consoleMsgs[i];
        }
        ins.ui.txt_console.text = log;
    }

    public void ShowCountDown(string _msg, int _lTime, float _delay, System.Action _onComplete) {
        // Only one countdown runs at a time, and a new call restarts it.
        if (cor_cntDown != null)
            StopCoroutine(cor_cntDown);
        cor_cntDown = StartCoroutine(IEnum_showCountDown(_msg, _lTime, _delay, _onComplete));
    }

    /// <summary>
    /// Shows _msg, waits _delay, counts _lTime down to 1 with one second per number, shows Start,
    /// then hides the text and runs _onComplete. For example, _lTime 3 and _delay 1 show 3, 2, 1 at
    /// 1, 2 and 3 s, Start at 4 s, and call back at 5 s. An _lTime of 0 or less goes straight to
    /// Start.
    /// </summary>
    IEnumerator IEnum_showCountDown(string _msg, int _lTime, float _delay, System.Action _onComplete) {
        // The scale tweens below are keyed on this same object, so a restarted countdown clears
        // the old pop.
        LeanTween.cancel(ui.txt_mainMsg.gameObject);
        ui.txt_mainMsg.text = _msg;
        ui.root_mainMsg.gameObject.SetActive(true);
        ui.txt_mainMsg.gameObject.SetActive(true);
        yield return new WaitForSeconds(_delay);
        RectTransform txtTr = ui.txt_mainMsg.rectTransform;
        for (int i = _lTime; i > 0; i--) {
            ui.txt_mainMsg.text = i.ToString();
            // Each number pops from half size up to full size over 0.3 s.
            txtTr.localScale = Vector3.one * 0.5f;
            LeanTween.scale(txtTr.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutQuint);
            yield return new WaitForSeconds(1f);
        }

        ui.txt_mainMsg.text = "Start";
        aSource.PlayOneShot(aClip.start);
        txtTr.localScale = Vector3.one * 0.5f;
        LeanTween.scale(txtTr.gameObject, Vector3.one * 1.3f, 0.3f).setEase(LeanTweenType.easeOutQuint);
        yield return new WaitForSeconds(1f);
        // Only the text is hidden. root_mainMsg stays active.
        ui.txt_mainMsg.gameObject.SetActive(false);
        if (_onComplete != null)
            _onComplete.Invoke();
    }

    //-----------------------------------
    // Toast
    //-----------------------------------
    public void ShowToast(Type _type, string _s, float _duration = 1.5f, bool _showScreen = true, bool _isOverride = true) {
        // A non-overriding toast is dropped while another is up. Otherwise the new one replaces
        // it.
        if (!_isOverride)
            if (isShownToast)
                return;

        // Removes the earlier toast's pending hide timer so it cannot close this one early.
        LeanTween.cancel(ui.cg_toast.gameObject);

        isShownToast = true;
        switch (_type) {
            case Type.Notice:
                aSource.PlayOneShot(aClip.notice);
                break;
            case Type.Error:
                aSource.PlayOneShot(aClip.error);
                break;
        }
        // Optional blocking screen behind the toast, turned off again by the timer.
        ui.img_screen.gameObject.SetActive(_showScreen);
        ui.cg_toast.gameObject.SetActive(true);
        ui.cg_toast.gameObject.GetComponentInChildren<Text>().text = _s;

        Transform tr = ui.cg_toast.transform;
        // Resets the transform so a replaced toast restarts its pop from scale 0.6 at y -250.
        tr.localPosition = new Vector3(0, -250, 0);
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one * 0.6f;
        LeanTween.scale(ui.cg_toast.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);

        // After _duration seconds (1.5 by default), hides the toast and screen and clears
        // isShownToast.
        LeanTween.delayedCall(ui.cg_toast.gameObject, _duration, () => {
            ui.img_screen.gameObject.SetActive(false);
            ui.cg_toast.gameObject.SetActive(false);
            isShownToast = false;
        });
    }
    /// <summary>
    /// Clears isShownToast as the cancelled timer would have, so a later non-overriding toast shows.
    /// </summary>
    public void HideToast() {
        LeanTween.cancel(ui.cg_toast.gameObject);
        isShownToast = false;
        ui.img_screen.gameObject.SetActive(false);
        ui.cg_toast.gameObject.SetActive(false);
    }

    //-----------------------------------
    // Dialog
    //-----------------------------------
    IEnumerator IEnum_showDialog(string msg, System.Action onComplete = null, float _typingSpeed = 10f) {
        // Clears any leftover click so it cannot skip this message.
        isDialogClicked = false;
        ui.cg_dialog.gameObject.SetActive(true);
        Text txt = ui.cg_dialog.transform.Find("txt_msg").GetComponent<Text>();
        string dialog = string.Empty;
        int i = 0;
        // t starts at 1 so the first character shows on the first frame. t grows by _typingSpeed
        // per second, and each pass over 1 adds one character, so 10 gives about ten characters a
        // second, at most one per frame.
        float t = 1f;
        // A click only counts after 0.3 s of each phase.
        float t_foDelay = 0.3f;

        // Reading time is 0.1 s per character with a 1.5 s floor. Thirty characters give 3 s, and
        // ten give 1.5 s.
        float t_toRead = Mathf.Max(msg.Length * 0.1f, 1.5f);
        // Time shown in txt_dialogLeftT during typing: typing time plus reading time plus 1.
        // Thirty characters at speed 10 show 3 + 3 + 1 = 7.
        float totalT = msg.Length / _typingSpeed + t_toRead + 1f;

        while (i < msg.Length) {
            ui.txt_dialogLeftT.text = totalT.ToString("0");
            t_foDelay -= Time.deltaTime;
            t += Time.deltaTime * _typingSpeed;
            totalT -= Time.deltaTime;
            if (t > 1f) {
                t = 0f;
                aSource.PlayOneShot(aClip.typeWriter);
                dialog += msg[i];
                txt.text = dialog;
                i++;
            }
            // A click after the delay shows the full text at once and ends typing.
            if (isDialogClicked && t_foDelay < 0f) {
                txt.text = msg;
                break;
            }
            yield return null;
        }
        // Resets the click so the one that skipped typing does not also skip reading. The panel
        // then stays up for t_toRead or until a new click after 0.3 s.
        isDialogClicked = false;
        t_foDelay = 0.3f;
        totalT = t_toRead;
        while (totalT > 0f) {
            ui.txt_dialogLeftT.text = totalT.ToString("0");
            totalT -= Time.deltaTime;
            t_foDelay -= Time.deltaTime;
            if (isDialogClicked && t_foDelay < 0f)
                break;

            yield return null;
        }
        ui.cg_dialog.gameObject.SetActive(false);
        if (onComplete != null) {
            // The 0.5 s gap before the callback happens only when one is given.
            yield return new WaitForSeconds(0.5f);
            onComplete();
        }
    }

    /// <summary>
    /// Plays each entry in turn. The index advances only through the callback the single dialog
    /// runs when it finishes, and the loop waits on that coroutine. An empty list calls onComplete
    /// at once.
    /// </summary>
    public IEnumerator IEnum_showDialog(List<JLang.LongData> dials, System.Action onComplete = null, float _typingSpeed = 10f) {
        isJuiActivated = true;
        isDialogIng = true;
        int i = 0;
        while (i < dials.Count && isDialogIng) {
            var dial = dials[i];
            System.Action _onComplete = () => i++;
            // Each entry is turned into a string by JLang.ToStr. cor_dialog is kept so Stop_dialog
            // can stop the current message.
            cor_dialog = StartCoroutine(ins.IEnum_showDialog(JLang.ToStr(dial), _onComplete, _typingSpeed));
            yield return cor_dialog;
        }
        if (onComplete != null)
            onComplete.Invoke();

        isJuiActivated = false;
    }


    /// <summary>
    /// Button hook. The running dialog reads the flag on its next frame.
    /// </summary>
    public void OnClick_dialog() {
        isDialogClicked = true;
    }

    /// <summary>
    /// Stops the current message, ends the list loop, and hides the panel without running any
    /// callback.
    /// </summary>
    public void Stop_dialog() {
        isDialogIng = false;
        if (cor_dialog != null)
            StopCoroutine(cor_dialog);
        ui.cg_dialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the display, rebuilds both buttons' listeners, and yields until either is pressed.
    /// Caller callbacks are added before the closing ones, so they run first and still see the
    /// digits. On cancel, the text is cleared only after onCancle.
    /// </summary>
    public IEnumerator IEnum_showNumberKeyPad(UnityAction onOk, UnityAction onCancle) {
        bool isKeyInputFinished = false;
        ui.txt_numberKeyPadNumber.text = string.Empty;
        ui.cg_numberKeyPad.gameObject.SetActive(true);
        Button btnOk = ui.cg_numberKeyPad.transform.Find("pn_keys").Find("btn_ok").GetComponent<Button>();
        Button btnCancle = ui.cg_numberKeyPad.transform.Find("pn_keys").Find("btn_cancle").GetComponent<Button>();
        // Drops listeners from an earlier call so callbacks do not pile up.
        btnOk.onClick.RemoveAllListeners();
        btnCancle.onClick.RemoveAllListeners();
        if (onOk != null)
            btnOk.onClick.AddListener(onOk);
        if (onCancle != null)
            btnCancle.onClick.AddListener(onCancle);
        btnOk.onClick.AddListener(() => {
            isKeyInputFinished = true;
            ui.cg_numberKeyPad.gameObject.SetActive(false);
        });
        btnCancle.onClick.AddListener(() => {
            ui.txt_numberKeyPadNumber.text = string.Empty;
            isKeyInputFinished = true;
            ui.cg_numberKeyPad.gameObject.SetActive(false);
        });
        while (!isKeyInputFinished)
            yield return null;
    }

    public void OnClick_numberKeyPadNumber(string number) {
        // Caps the entry at four characters.
        if (ui.txt_numberKeyPadNumber.text.Length < 4)
            ui.txt_numberKeyPadNumber.text += number;
    }

    /// <summary>
    /// Fills the slider as t/time from 0 to 1 over time seconds, or drains it from 1 to 0 when
    /// isInverse. Then it hides the panel and calls onFinished. A time of 0 or less skips both
    /// loops.
    /// </summary>
    public IEnumerator IEnum_showProgress(string msg, float time, bool isInverse, UnityAction onFinished) {

        ui.cg_progress.gameObject.SetActive(true);
        Text txt = ui.cg_progress.transform.Find("Text_msg").GetComponent<Text>();
        txt.text = msg;
        Slider slider = ui.cg_progress.GetComponentInChildren<Slider>();
        if (isInverse) {
            var t = time;
            while (t > 0f) {
                t -= Time.deltaTime;
                slider.value = t / time;
                yield return null;
            }
        } else {
            var t = 0f;
            while (t < time) {
                t += Time.deltaTime;
                slider.value = t / time;
                yield return null;
            }
        }
        ui.cg_progress.gameObject.SetActive(false);
        if (onFinished != null)
            onFinished();
    }

    /// <summary>
    /// The slider's maximum and starting value are both maxVal. Either button runs the caller's
    /// callback and then hides the panel.
    /// </summary>
    public void ShowPopupSlide(string msg, float maxVal, UnityAction _onOk, UnityAction _onCancle) {
        ui.cg_slidePopup.gameObject.SetActive(true);
        Slider sl = ui.cg_slidePopup.transform.Find("Slider").GetComponent<Slider>();
        sl.maxValue = maxVal;
        sl.value = maxVal;

        Button btnOk = ui.cg_slidePopup.transform.Find("Button_ok").GetComponent<Button>();
        Button btnCancle = ui.cg_slidePopup.transform.Find("Button_cancle").GetComponent<Button>();
        btnOk.onClick.RemoveAllListeners();
        btnCancle.onClick.RemoveAllListeners();
        if (_onOk != null)
            btnOk.onClick.AddListener(_onOk);
        if (_onCancle != null)
            btnCancle.onClick.AddListener(_onCancle);
        btnOk.onClick.AddListener(() => {
            ui.cg_slidePopup.gameObject.SetActive(false);
        });
        btnCancle.onClick.AddListener(() => {
            ui.cg_slidePopup.gameObject.SetActive(false);
        });

        Text txt = ui.cg_slidePopup.transform.Find("Text_msg").GetComponent<Text>();
        txt.text = msg;
    }

    public void OnSliderValueChanged(float val) {
        sliderVal = val;
        // Shown rounded to a whole number, so 2.6 displays as 3.
        ui.txt_sliderPopupVal.text = val.ToString("0");
    }

    public void ShowPopupYesNo(string msg, UnityAction onYes, UnityAction onNo = null) {
        // Starts 2000 units above and slides to 0 over 0.3 s. Estimated time makes the tween run
        // on real time, so it still moves when timeScale is 0.
        ui.cg_yesNoPopup.transform.localPosition = new Vector3(0, 2000, 0);
        ui.cg_yesNoPopup.gameObject.SetActive(true);
        ui.img_screen.gameObject.SetActive(true);
        LeanTween.cancel(ui.cg_yesNoPopup.gameObject);
        LeanTween.moveLocalY(ui.cg_yesNoPopup.gameObject, 0f, 0.3f).setEase(LeanTweenType.easeOutQuint).setUseEstimatedTime(true);

        Text txt = ui.cg_yesNoPopup.transform.Find("txt_msg").GetComponent<Text>();
        Button btnYes = ui.cg_yesNoPopup.transform.Find("btn_yes").GetComponent<Button>();
        Button btnNo = ui.cg_yesNoPopup.transform.Find("btn_no").GetComponent<Button>();
        btnYes.onClick.RemoveAllListeners();
        btnNo.onClick.RemoveAllListeners();
        if (onYes != null)
            btnYes.onClick.AddListener(onYes);
        if (onNo != null)
            btnNo.onClick.AddListener(onNo);
        // Both buttons close the popup after the caller's callback.
        btnYes.onClick.AddListener(() => {
            HidePopupYesNo();
        });
        btnNo.onClick.AddListener(() => {
            HidePopupYesNo();
        });

        txt.text = msg;
    }

    public void HidePopupYesNo() {
        ui.img_screen.gameObject.SetActive(false);
        // Slides back up over 0.3 s and deactivates after 1 s of real time.
        LeanTween.moveLocalY(ui.cg_yesNoPopup.gameObject, 2000f, 0.3f).setEase(LeanTweenType.easeOutQuint).setUseEstimatedTime(true);
        LeanTween.delayedCall(ui.cg_yesNoPopup.gameObject, 1f, () => {
            ui.cg_yesNoPopup.gameObject.SetActive(false);
        }).setUseEstimatedTime(true);
    }

    //-----------------------------------
    // popup Ok
    //-----------------------------------
    public void Show_popupOk(string msg, UnityAction actOnOk = null) {
        // Turns on the popup and the screen behind it, then pulses it to 1.1 scale and back once.
        // The button runs actOnOk, then hides both.
        ui.root_popupOk.gameObject.SetActive(true);
        ui.img_screen.gameObject.SetActive(true);
        LeanTween.cancel(ui.root_popupOk.gameObject);
        LeanTween.scale(ui.root_popupOk.gameObject, Vector3.one * 1.1f, 0.07f).setEase(LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);

        Text txt = ui.root_popupOk.Find("txt_msg").GetComponent<Text>();
        Button btn = ui.root_popupOk.GetComponentInChildren<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => {
            if (actOnOk != null)
                actOnOk();

            ui.root_popupOk.gameObject.SetActive(false);
            ui.img_screen.gameObject.SetActive(false);
        });

        txt.text = msg;
    }


    public void ShowInputField(
        string title, InputField.ContentType _type, int _minChar, int _maxChar, 
        System.Action<string> _actOnOk = null, System.Action _actOnCancle = null) {
        ui.root_popupInputField.gameObject.SetActive(true);
        LeanTween.cancel(ui.root_popupInputField.gameObject);
        LeanTween.scale(ui.root_popupInputField.gameObject, Vector3.one * 1.1f, 0.07f).setEase(LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);

        Text txt_title = ui.root_popupInputField.Find("txt_title").GetComponent<Text>();
        InputField inputField = ui.root_popupInputField.Find("InputField").GetComponent<InputField>();
        inputField.text = string.Empty;
        // _maxChar is enforced by the field itself, while _minChar is checked on OK.
        inputField.characterLimit = _maxChar;
        Button btn = ui.root_popupInputField.Find("btn_ok").GetComponent<Button>();

        txt_title.text = title;
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => {
            // Too-short input shows an error toast built from JLang.Get, and the popup stays open.
            if (inputField.text.Length < _minChar)
                Jui.ins.ShowToast(Jui.Type.Error, JLang.Get(_minChar + "글자 이상 입력해주세요.", "Please type over " + _minChar + " characters."));
            else {
                if (_actOnOk != null)
                    _actOnOk(inputField.text);
                ui.root_popupInputField.gameObject.SetActive(false);
            }
        });

        // Stored rather than wired to a button, and run only by HideInputField.
        actOnCancle = _actOnCancle;
    }
    public void HideInputField() {
        // Hides the popup and runs the cancel callback stored by the last ShowInputField.
        ui.root_popupInputField.gameObject.SetActive(false);
        if (actOnCancle != null)
            actOnCancle();
    }
}
