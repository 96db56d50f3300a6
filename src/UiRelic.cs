/*
 * Builds the relic panel's two lists one frame after start and runs the ruby gamble that raises a
 * relic's count. Each relic row is kept by id in relicLiInss so the gamble can refresh it later.
 * The advanced list gets rows only for relics that have a saved entry. The gamble picks a random
 * relic below 20; in the UseMoney callback for 200 rubies it adds one, shows the details,
 * refreshes the row and stats, and counts the record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiRelic : UiBottomPanel{

    Dictionary<string, RectTransform> relicLiInss = new Dictionary<string, RectTransform>();

    IEnumerator Start() {
        // Waiting one frame lets the other objects' Start run first.
        yield return null;

        var pn = panels[0];

        var relics = Item.Relic.all;

        for (int i = 0; i < relics.Count; i++) {
            var x = relics[i];
            var s = User.ins.s.relicSs.Find(y=> y.id == x.s.id);

            var ins = JMethod.Inatnatiate(pn.liP, pn.liRoot);
            relicLiInss.Add(x.s.id, ins);
            // s.q is read without a null check, so every relic must have a saved entry.
            ins.GetComponent<UiRelicLi>().Init(x.title, x.GetDesc(), s.q, x.icon);
        }

        pn = panels[1];
        for (int i = 0; i < Item.RelicAdv.all.Count; i++) {
            var x = Item.RelicAdv.all[i];

            var s = User.ins.s.relicAdvSs.Find(y => y.id == x.s.id);
            if (s != null) {
                var ins = JMethod.Inatnatiate(pn.liP, pn.liRoot);
                ins.GetComponent<UiRelicAdvLi>().Init(s);
            }
        }
    }

    public override void Show() {
        base.Show();
    }

    public override void OnToggleOn(int idx) {
        panels[idx].root.gameObject.SetActive(true);
    }

    public override void OnToggleOff(int idx, bool isAllTglOff = false) {
        panels[idx].root.gameObject.SetActive(false);
    }

    public void OnClick_relicGamble() {
        var ss = User.ins.s.relicSs.FindAll(x => x.q < 20);
        if (ss.Count > 0) {
            User.ins.UseMoney(Money.Type.Ruby, 200f, true, () => {
                var s = ss[Random.Range(0, ss.Count)];
                s.q++;
                UiItemDetail.ins.Show(s.ins.title, s.ins.GetDesc(), s.ins.icon);
                relicLiInss[s.id].GetComponent<UiRelicLi>().UpdateUi(s.q);
                User.ins.UpdateStats();

                User.ins.SetRecord(Record.Type.Relic, User.ins.GetRecordV(Record.Type.Relic) + 1);
            });
        }
    }

    public void OnClick_advRelicGamble() {

    }
}
