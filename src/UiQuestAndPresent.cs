/*
 * Builds two lists one frame after start, in save order. Quest rows from the user's quests go
 * under the first sub-panel, and present rows from presentSs go under the second. Each clone is
 * activated and initialized with its saved entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiQuestAndPresent : UiBottomPanel
{
    private IEnumerator Start()
    {
        yield return null; //to awake scripts

        var pn = panels[0];
        for (int i = 0; i < User.ins.s.quests.Count; i++)
        {
            var item = User.ins.s.quests[i];
            var ins = JMethod.Inatnatiate(pn.liP, pn.liRoot);
            ins.gameObject.SetActive(true);
            ins.GetComponent<UiQuestLi>().Init(item);
        }

        pn = panels[1];
        for (int i = 0; i < User.ins.s.presentSs.Count; i++)
        {
            var item = User.ins.s.presentSs[i];
            var ins = JMethod.Inatnatiate(pn.liP, pn.liRoot);
            ins.gameObject.SetActive(true);
            ins.GetComponent<UiPresentLi>().Init(item);
        }
    }
}
