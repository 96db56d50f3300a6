/*
 * Skill crafting panel with three lists built one frame after start from the user's saved entries:
 * passives in the first sub-panel, actives in the second and per-boomerang enchants in the third.
 * A passive or active row's upgrade callback raises the entry's level, reapplies it, refreshes
 * user stats and redraws the row. It then opens the skill that requires this one once the required
 * level is reached. Enchant rows instead reroll that boomerang slot into a random enchant other
 * than None, and Show re-initializes them from current save data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//[Order][0(Passive) - 1(Active) -  2(Enchant only boomerang)]
public class UiCraftSkill : UiBottomPanel
{
    public static UiCraftSkill ins;
    /// <summary>
    /// Enchant rows ordered by boomerang index. Start fills this list and Show reads it by index,
    /// so Show relies on Start having already run.
    /// </summary>
    private List<UiSkillLi> eUiLis = new List<UiSkillLi>();

    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    private IEnumerator Start()
    {
        yield return null;

        string require = string.Empty;
        var panel = panels[0];
        for (int i = 0; i < User.ins.s.skillCraftPSs.Count; i++)
        {
            var s = User.ins.s.skillCraftPSs[i];
            // The prerequisite's title is shown on the row; an entry with no prerequisite found
            // gets an empty string.
            var prev = Skill.Craft.Passive.all.Find(x => x.s.id == s.ins.requireId);
            var ins = JMethod.Inatnatiate(panel.liP.GetComponent<RectTransform>(), panel.liRoot).GetComponent<UiSkillLi>();
            // Stored on the skill so that the prerequisite's upgrade callback can reach this row
            // later.
            s.ins.uiLi = ins;
            require = prev == null ? string.Empty : prev.title;
            ins.Init(s.ins.isMaxValReached, s.ins.isOpen, require, s.ins.requireSkillLv, s.lv, s.ins.title, s.ins.desc, s.ins.cost, s.ins.Icon(), s.ins.priceType, () =>
            {
                // For example, a passive at level 2 becomes 3, and ApplyLv(3) updates its values.
                // Stats and the boomerang are then refreshed before the row is redrawn.
                s.lv += 1;
                s.ins.ApplyLv(s.lv);
                User.ins.UpdateStats();
                GM.ins.OnBoomerangChnaged();
                ins.OnLvChanged(s.ins.isMaxValReached, s.lv, s.ins.cost, s.ins.desc, () =>
                {
                    // Passed to OnLvChanged, this finds the skill whose requireId is this id. If
                    // that skill is still at level 0 or below and this level meets its
                    // requireSkillLv, it is applied, redrawn and opened; with requireSkillLv 5, it
                    // opens on the upgrade to 5.
                    var next = User.ins.s.skillCraftPSs.Find(x => x.ins.requireId == s.id);
                    if (next != null && s.lv >= next.ins.requireSkillLv && next.lv <= 0)
                    {
                        next.ins.ApplyLv(next.lv);
                        next.ins.uiLi.OnLvChanged(next.ins.isMaxValReached, next.lv, next.ins.cost, next.ins.desc, null);
                        next.ins.uiLi.Open();
                    }
                });
            });
        }

        panel = panels[1];
        for (int i = 0; i < User.ins.s.skillCraftASs.Count; i++)
        {
            var s = User.ins.s.skillCraftASs[i];
            var prev = Skill.Craft.Active.all.Find(x => x.s.id == s.ins.requireId);
            var ins = JMethod.Inatnatiate(panel.liP.GetComponent<RectTransform>(), panel.liRoot).GetComponent<UiSkillLi>();
            s.ins.uiLi = ins;
            require = prev == null ? string.Empty : prev.title;
            ins.Init(s.ins.isMaxValReached, s.ins.isOpen, require, s.ins.requireSkillLv, s.lv, s.ins.title, s.ins.desc, s.ins.cost, s.ins.Icon(), s.ins.priceType, () =>
            {
                s.lv += 1;
                s.ins.ApplyLv(s.lv);
                User.ins.UpdateStats();
                ins.OnLvChanged(s.ins.isMaxValReached, s.lv, s.ins.cost, s.ins.desc, () =>
                {
                    var next = User.ins.s.skillCraftASs.Find(x => x.ins.requireId == s.id);
                    if (next != null && s.lv >= next.ins.requireSkillLv && next.lv <= 0)
                    {
                        next.ins.ApplyLv(next.lv);
                        next.ins.uiLi.OnLvChanged(next.ins.isMaxValReached, next.lv, next.ins.cost, next.ins.desc, null);
                        next.ins.uiLi.Open();
                    }
                    // Active skills also refresh the in-game skill buttons, whether or not a next
                    // skill opened.
                    GM.ins.UpdateSkillBtns();
                });
            });
        }

        panel = panels[2];
        for (int i = 0; i < User.ins.s.skillCraftESs.Count; i++)
        {
            int bIdx = i;
            var s = User.ins.s.skillCraftESs[i];
            var ins = JMethod.Inatnatiate(panel.liP.GetComponent<RectTransform>(), panel.liRoot).GetComponent<UiSkillLi>();
            // Enchant slot i is usable when i is at most the BIdxMax record.
            bool isUnlocked = i <= User.ins.GetRecordV(Record.Type.BIdxMax);
            eUiLis.Add(ins);
            // Enchant rows pass level -1, no requirement and a trailing true, which the passive
            // and active rows do not pass.
            ins.Init(s.ins.isMaxValReached, isUnlocked, string.Empty, 0, -1, s.ins.title, s.ins.desc, s.ins.cost, s.ins.Icon(), s.ins.priceType, () =>
            {
                // Reroll: picks uniformly among the enchants whose id is not None, clones the pick
                // for this boomerang index and replaces the saved entry. Reassigning s makes the
                // closure's later reads use the new entry.
                var all = Skill.Craft.Enchant.all.FindAll(x => x.s.id != Skill.Craft.Enchant.Id.None);
                var new_all = all[Random.Range(0, all.Count)];
                var new_s = new_all.s.Clone(bIdx);
                User.ins.s.skillCraftESs[bIdx] = new_s;
                s = new_s;

                ins.OnLvChanged(false, -1, s.ins.cost, s.ins.desc, () => { });
            }, true);
        }
    }

    public override void Show()
    {
        base.Show();

        // Calls Init again on each existing enchant row with the current saved entry, so the
        // unlock state and the shown enchant follow the latest BIdxMax record and any reroll.
        for (int i = 0; i < User.ins.s.skillCraftESs.Count; i++)
        {
            int bIdx = i;
            var s = User.ins.s.skillCraftESs[i];
            var ins = eUiLis[i];
            bool isUnlocked = i <= User.ins.GetRecordV(Record.Type.BIdxMax);
            eUiLis.Add(ins);
            ins.Init(s.ins.isMaxValReached, isUnlocked, string.Empty, 0, -1, s.ins.title, s.ins.desc, s.ins.cost, s.ins.Icon(), s.ins.priceType, () =>
            {
                var all = Skill.Craft.Enchant.all.FindAll(x => x.s.id != Skill.Craft.Enchant.Id.None);
                var new_all = all[Random.Range(0, all.Count)];
                var new_s = new_all.s.Clone(bIdx);
                User.ins.s.skillCraftESs[bIdx] = new_s;
                s = new_s;

                ins.OnLvChanged(false, -1, s.ins.cost, s.ins.desc, () => { });
            }, true);
        }
    }
}
