/*
 * Collection screen listing each entry of Boomerang.Info.all as one row under the first sub-panel.
 * Rows are created on the first UpdateUi and kept in liInss, so later calls, which Show makes
 * every time, refresh the same rows by index. A row counts as open when its index is at most the
 * user's BIdxMax record. Open rows show name, power and icon, open the shared detail popup on
 * click, and toggle this boomerang's lock flag in the user's save data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCollection : UiBottomPanel
{
    public static UiCollection ins;
    [SerializeField] private Sprite spr_locked;
    [SerializeField] private Sprite spr_unlocked;
    private bool isInited;
    private List<RectTransform> liInss = new List<RectTransform>();

    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    public void UpdateUi()
    {
        var panel = panels[0];
        // This local shadows the static ins field inside this method and holds the row being
        // filled.
        RectTransform ins = null;
        for (int i = 0; i < Boomerang.Info.all.Count; i++)
        {
            int idx = i;
            var info = Boomerang.Info.all[i];
            // For example, with BIdxMax 2, rows 0 to 2 are open and rows 3 onward stay covered by
            // img_screen.
            bool isOpend = i <= User.ins.GetRecordV(Record.Type.BIdxMax);
            float pow = User.ins.stats[Stat.Type.Pow].c * info.powMulti;
            // Reusing rows by index assumes Boomerang.Info.all keeps the count and order it had
            // when the rows were built.
            if (isInited) ins = liInss[i];
            else
            {
                ins = (JMethod.Inatnatiate(panel.liP, panel.liRoot));
                liInss.Add(ins);
            }
            ins.Find("img_screen").gameObject.SetActive(!isOpend);
            var btn = ins.GetComponent<Button>();
            // Listeners are cleared on every refresh, so handlers do not stack and rows that are
            // not open end up with no click action.
            btn.onClick.RemoveAllListeners();
            if (isOpend) 
            {
                var btn_lock = ins.Find("btn_lock").GetComponent<Button>();
                var isLocked = User.ins.s.bLocks[idx];
                ins.Find("txt_title").GetComponent<Text>().text = info.name;
                ins.Find("txt_pow").GetComponent<Text>().text = JLang.Get("파워 - ", "Power - ") + pow;
                ins.Find("img_icon").GetComponent<Image>().sprite = info.icon;
                btn_lock.GetComponent<Image>().sprite = isLocked ? spr_locked : spr_unlocked;
                btn.onClick.RemoveAllListeners();
                btn_lock.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    UiItemDetail.ins.Show(info.name, JLang.Get("파워 - ", "Power - ") + pow, info.icon);
                });
                // idx is a per-iteration copy, so each lock button flips and redraws its own entry
                // of bLocks.
                btn_lock.onClick.AddListener(() =>
                {
                    User.ins.s.bLocks[idx] = !User.ins.s.bLocks[idx];
                    btn_lock.GetComponent<Image>().sprite = User.ins.s.bLocks[idx] ? spr_locked : spr_unlocked;
                });
            }
        }
        isInited = true;
    }

    public override void Show()
    {
        UpdateUi();
        base.Show();
    }
}
