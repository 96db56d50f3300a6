/*
 * Fills one row of the raid list for a boss or defense stage and keeps its enter button in step
 * with saved progress. Init takes the saved state and stage data for the mode and index, then
 * decides whether the stage is unlocked and whether its cooldown is over. An unlocked stage still
 * on cooldown gets a coroutine that keeps rewriting the button text with the time left.
 * OnClickStart passes the same mode and index to GM to start the raid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiRaidLi : MonoBehaviour {

    public RectTransform rt;
    [SerializeField] Text txt_title;
    [SerializeField] Text txt_ruby;
    [SerializeField] Text txt_emerald;
    [SerializeField] Text txt_btn;
    [SerializeField] Image img_icon;
    [SerializeField] Button btn_enter;

    int idx;
    Raid.Mode mode;

    Raid.S s;
    Raid raid;
    Creature p;

    public void Init(Raid.Mode _mode, int _idx) {
        // Stops any countdown left from an earlier Init so that only one coroutine writes the
        // button text. The string form of StopCoroutine only stops coroutines started by name, as
        // the countdown is further down.
        StopCoroutine("IEnum_updateLeftTime");

        mode = _mode;
        idx = _idx;

        var isBefore = false;
        var isTime = false;
        switch (mode) {
            case Raid.Mode.Boss:
                s = User.ins.s.bossSs[idx];
                raid = Raid.allBosses[idx];
                p = Resources.Load<Creature>("Bosses/" + raid.id);
                txt_title.text = p.fullName.ToStr();
                img_icon.sprite = p.icon;
                // A stage is unlocked when it is the first one or the stage before it is cleared;
                // index 2, for example, needs bossSs[1].isCleared.
                if (_idx == 0) isBefore = true;
                else isBefore = User.ins.s.bossSs[_idx - 1].isCleared;
                // Now minus nextTrialTime is positive only once the trial time has passed, so
                // isTime means the cooldown is over.
                if (isBefore) isTime = System.DateTime.Now.Subtract(User.ins.s.bossSs[idx].nextTrialTime).TotalSeconds > 0;
                break;
            case Raid.Mode.Defense:
                s = User.ins.s.defenseSs[idx];
                raid = Raid.allDefenses[idx];
                // A defense row loads no creature, so its title and icon are left blank.
                txt_title.text = string.Empty;
                img_icon.sprite = null;
                if (_idx == 0) isBefore = true;
                else isBefore = User.ins.s.defenseSs[_idx - 1].isCleared;
                if (isBefore) isTime = System.DateTime.Now.Subtract(User.ins.s.defenseSs[idx].nextTrialTime).TotalSeconds > 0;
                break;
        }

        if (isBefore) {
            img_icon.color = Color.white;
            if (isTime) {
                btn_enter.interactable = true;
                txt_btn.text = JLang.Get("입장가능", "Enter");
            }
            else {
                btn_enter.interactable = false;
                // Unity will not start a coroutine on an inactive object, so the countdown starts
                // only while the row is active in the hierarchy.
                if (gameObject.activeInHierarchy)
                    StartCoroutine("IEnum_updateLeftTime");
            }
        }
        else {
            img_icon.color = Color.black;
            btn_enter.interactable = false;
            txt_btn.text = JLang.Get("입장불가", "can not Enter");
        }

        // Equal bounds show a single amount, such as "X 5"; otherwise a range, such as "X 3~8".
        if (raid.minRuby == raid.maxRuby) txt_ruby.text = "X " + raid.minRuby;
        else txt_ruby.text = "X " + raid.minRuby + "~" + raid.maxRuby;

        if (raid.minEmerald == raid.maxEmerald) txt_emerald.text = "X " + raid.minEmerald;
        else txt_emerald.text = "X " + raid.minEmerald + "~" + raid.maxEmerald;
    }

    public void OnClickStart() {
        GM.ins.OnToggleOff(6, true);
        GM.ins.StartRaid(mode, idx);
        // The raid toggle is switched off only after the raid has been started.
        UiRaid.ins.tgl_raid.isOn = false;
    }

    IEnumerator IEnum_updateLeftTime() {
        while (true) {
            switch (mode) {
                case Raid.Mode.Boss:
                    var tsBoss = User.ins.s.bossSs[idx].nextTrialTime.Subtract(System.DateTime.Now);
                    // Only the Minutes and Seconds parts are shown, with no zero padding, so 65
                    // seconds left reads "1:5" and any hours are dropped.
                    txt_btn.text = tsBoss.Minutes + ":" + tsBoss.Seconds;
                    break;
                case Raid.Mode.Defense:
                    var tsDefense = User.ins.s.defenseSs[idx].nextTrialTime.Subtract(System.DateTime.Now);
                    txt_btn.text = tsDefense.Minutes + ":" + tsDefense.Seconds;
                    break;
            }

            // The loop refreshes ten times a second until the next Init stops it by name.
            yield return new WaitForSeconds(0.1f);
        }
    }

}
