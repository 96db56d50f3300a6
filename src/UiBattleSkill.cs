/*
 * Builds the battle skill panels: passive skills fill panels[0] and active skills panels[1], one
 * UiSkillLi row each, and every row's level-up button raises the level, applies it and refreshes
 * stats and the row. For actives, reaching a prerequisite level opens the skill that requires this
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiBattleSkill : UiBottomPanel {
    IEnumerator Start() {
        // Defers the build by one frame; User.ins.s must be populated by then.
        yield return null;
        string requredTitle = string.Empty;

        // >>>>>>>>>>>>>>>>> 패시브 셋업
        var pn = panels[0];
        for(int i = 0; i < User.ins.s.skillBattlePSs.Count; i ++) {
            var iterS = User.ins.s.skillBattlePSs[i];
            var liIns = JMethod.Inatnatiate(pn.liP.GetComponent<RectTransform>(), pn.liRoot).GetComponent<UiSkillLi>();
            liIns.Init(
                isMaxValReached: iterS.ins.isMaxValReached, 
                isOpen: true, 
                requrieTitle: string.Empty, 
                reqruieLv: 0,
                lv: iterS.lv, 
                title: iterS.ins.title, 
                desc: iterS.ins.desc, 
                cost: iterS.ins.cost, 
                sprite: iterS.ins.Icon(), 
                priceType: iterS.ins.priceType,
                act_onLvUpBtn: () => {
                    // iterS and liIns are declared inside the loop, so each lambda keeps its own
                    // skill and row.
                    iterS.lv += 1;
                    iterS.ins.ApplyLv(iterS.lv);
                    liIns.OnLvChanged(iterS.ins.isMaxValReached, iterS.lv, iterS.ins.cost, iterS.ins.desc, null);
                    User.ins.UpdateStats();
                },
                _isDeactiveAtNotOpen: false
            );
        }

        // >>>>>>>>>>>>>>>>> 엑티브 셋업
        pn = panels[1];
        for(int i = 0; i < User.ins.s.skillBattleASs.Count; i ++) {
            var iterS = User.ins.s.skillBattleASs[i];
            // The prerequisite is the active skill whose id equals this skill's requireId; its
            // title is shown as the requirement, or empty when none.
            var iterD = Skill.Battle.Active.all.Find(x => x.s.id == iterS.ins.requireId);
            var liIns = JMethod.Inatnatiate(pn.liP.GetComponent<RectTransform>(), pn.liRoot).GetComponent<UiSkillLi>();
            // The row is stored on the skill so a prerequisite's level-up can reach and open it.
            iterS.ins.uiLi = liIns;
            requredTitle = iterD == null ? string.Empty : iterD.title;
            aLiInss.Add(iterS, liIns);
            liIns.Init(
                isMaxValReached: iterS.ins.isMaxValReached, 
                isOpen: iterS.ins.isOpen,
                requrieTitle: requredTitle,
                reqruieLv: iterS.ins.requireSkillLv, 
                lv: iterS.lv, 
                title: iterS.ins.title,
                desc: iterS.ins.desc, 
                cost: iterS.ins.cost, 
                sprite: iterS.ins.Icon(), 
                priceType: iterS.ins.priceType,
                act_onLvUpBtn: () => {
                    iterS.lv += 1;
                    iterS.ins.ApplyLv(iterS.lv);
                    User.ins.UpdateStats();
                    liIns.OnLvChanged(iterS.ins.isMaxValReached, iterS.lv, iterS.ins.cost, iterS.ins.desc, () => {
                        var nextS = User.ins.s.skillBattleASs.Find(x => x.ins.requireId == iterS.id);
                        // Example: if the dependent skill needs level 3 and its level is still 0,
                        // it is applied and its row opened when this skill reaches 3.
                        if(nextS != null && iterS.lv >= nextS.ins.requireSkillLv && nextS.lv <= 0) {
                            nextS.ins.ApplyLv(nextS.lv);
                            nextS.ins.uiLi.OnLvChanged(nextS.ins.isMaxValReached, nextS.lv, nextS.ins.cost, nextS.ins.desc, null);
                            nextS.ins.uiLi.Open();
                        }
                        // Skill buttons are refreshed after every active level-up, whether or not
                        // a skill opened.
                        GM.ins.UpdateSkillBtns();
                    });
                }, 
                _isDeactiveAtNotOpen: false
            );
        }
    }

    private Dictionary<Skill.Battle.Active.S, UiSkillLi> aLiInss = new Dictionary<Skill.Battle.Active.S, UiSkillLi>();
}
