/*
 * Daily attendance popup: keeps the next reward time in PlayerPrefs and, from a coroutine polling
 * every 0.3 s, grants the next reward in a repeating list once that time passes. Start loads or
 * initializes the time, Show rebuilds one row per reward and marks collected days, and Hide lets
 * the coroutine grant again, since it only grants while the popup is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UiAttenadace : UiPopup {
    public class PrefsKey {
        public const string nextPlayT = "nextPlayT";
    }

    public static UiAttenadace ins;

    [Serializable]
    public class Reward {
        public Sprite icon;
        [HorizontalGroup("H"), LabelWidth(30)] public int ruby;
        [HorizontalGroup("H"), LabelWidth(30)] public int emerald;
        [HorizontalGroup("H"), LabelWidth(30)] public int dia;
    }
    [SerializeField] List<Reward> rewards;

    [SerializeField] Text txt_totalDays;
    [SerializeField] Text txt_leftTime;

    [SerializeField] RectTransform btnRoot;
    [SerializeField] RectTransform btnP;

    DateTime nextRewardT;

    bool isPopupOn;

    bool isRewardedToday;

    List<RectTransform> btns = new List<RectTransform>();

    void Awake() {
        ins = this;
        root.gameObject.SetActive(false);
    }

    void Start() {
        if(PlayerPrefs.HasKey(PrefsKey.nextPlayT)) {
            // Saved with DateTime.ToString when a reward is granted; the isRewardedToday flag is
            // stored alongside it.
            nextRewardT = DateTime.Parse(PlayerPrefs.GetString(PrefsKey.nextPlayT));
            isRewardedToday = PlayerPrefs.GetInt("isRewardedToday") == 0 ? false : true;
        }
        else {
            // With no saved time the reward is due at once.
            nextRewardT = DateTime.Now;
            isRewardedToday = false;
        }

        // Once the saved time has passed, the day's reward counts as not yet taken.
        if(nextRewardT.Subtract(DateTime.Now).TotalSeconds <= 0) {
            isRewardedToday = false;
            PlayerPrefs.SetInt("isRewardedToday", 0);
        }
        StartCoroutine("IEnum_checkLeftT");
    }

    public override void Show() {
        base.Show();
        isPopupOn = true;
        var getedIdx = User.ins.GetRecordV(Record.Type.AttendaceIdx);
        var totalAttendance = User.ins.GetRecordV(Record.Type.TotalAttendance);
        txt_totalDays.text = JLang.Get("총 출석수 : " + totalAttendance + "일", "Total Attendance : " + totalAttendance + "Days");
        btnP.gameObject.SetActive(false);
        // Rows from the previous Show are destroyed and rebuilt from the template, which is kept
        // hidden.
        for(int i = 0; i < btns.Count; i ++) Destroy(btns[i].gameObject);
        btns.Clear();
        for(int i = 0; i < rewards.Count; i ++) {
            var iter = rewards[i];
            var li = JMethod.Inatnatiate(btnP, btnRoot);
            var btn = li.GetComponent<Button>();
            li.Find("img_icon").GetComponent<Image>().sprite = iter.icon;
            li.Find("txt_day").GetComponent<Text>().text = JLang.Get((i+1) + "일차", "Day " + (i+1));
            // Shows the first nonzero amount among ruby, emerald and dia; e.g. ruby 0, emerald 5
            // shows "X5".
            li.Find("txt_reward").GetComponent<Text>().text = "X" + (iter.ruby > 0 ? iter.ruby : iter.emerald > 0 ? iter.emerald : iter.dia);
            // Rows up to the last granted index show as complete.
            li.Find("img_complete").gameObject.SetActive(i <= getedIdx);
            btns.Add(li);
        }
    }

    public override void Hide() {
        base.Hide();
        isPopupOn = false;
    }

    IEnumerator IEnum_checkLeftT() {
        while(true) {
            var leftT = nextRewardT.Subtract(DateTime.Now);
            if(isPopupOn) {
                // While open, only the countdown is updated; granting waits until the popup is
                // hidden.
                txt_leftTime.text = leftT.Hours + ":" + leftT.Minutes + ":" + leftT.Seconds;
            }
            else if(isRewardedToday == false && leftT.TotalSeconds <= 0) {
                isRewardedToday = true;
                nextRewardT = DateTime.Now.AddDays(1);
                // Cycles through the list: with 7 rewards and 9 total attendances, index 2 (day 3)
                // is granted and the total becomes 10.
                int currIdx = (int)User.ins.GetRecordV(Record.Type.TotalAttendance) % rewards.Count;
                float totalAttendance = User.ins.GetRecordV(Record.Type.TotalAttendance) + 1;

                var reward = rewards[currIdx];
                User.ins.AddMoney(Money.Type.Ruby, reward.ruby);
                User.ins.AddMoney(Money.Type.Emerald, reward.emerald);
                User.ins.AddMoney(Money.Type.Dia, reward.dia);

                User.ins.SetRecord(Record.Type.TotalAttendance,totalAttendance);
                User.ins.SetRecord(Record.Type.AttendaceIdx, currIdx);
                PlayerPrefs.SetString(PrefsKey.nextPlayT, nextRewardT.ToString());
                PlayerPrefs.SetInt("isRewardedToday", 1);
                Jui.ins.ShowToast(Jui.Type.Notice,currIdx+1 + "일차 선물수령", 3, false, true);
                // Opens the popup to show the granted day, which also pauses granting until it is
                // hidden.
                Show();
            }
            yield return new WaitForSeconds(0.3f);
        }


    }
}
