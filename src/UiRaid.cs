/*
 * Raid panel that creates one row per saved boss under the first sub-panel a frame after start and
 * stores each row on its boss entry. Show, and switching to the first tab, re-initialize every row
 * in boss mode with its index.
 */
using System.Collections;
using UnityEngine;

public class UiRaid : UiBottomPanel
{
    public static UiRaid ins;
    [SerializeField] public UiToggle tgl_raid;

    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    private IEnumerator Start()
    {
        yield return null;

        var pn = panels[0];
        for (int i = 0; i < User.ins.s.bossSs.Count; i++)
        {
            var item = JMethod.Inatnatiate(pn.liP, pn.liRoot);
            // The row is stored on the boss entry, and Show and OnToggleOn reach it only through
            // that link.
            User.ins.s.bossSs[i].uiLi = item.GetComponent<UiRaidLi>();
        }
    }

    public override void Show()
    {
        base.Show();
        for (int i = 0; i < User.ins.s.bossSs.Count; i++)
        {
            User.ins.s.bossSs[i].uiLi.Init(Raid.Mode.Boss, i);
        }
    }

    public override void OnToggleOn(int idx)
    {
        base.OnToggleOn(idx);
        if (idx == 0)
        {
            for (int i = 0; i < User.ins.s.bossSs.Count; i++)
            {
                // Skips any boss whose row has not been assigned yet.
                if (User.ins.s.bossSs[i].uiLi) User.ins.s.bossSs[i].uiLi.Init(Raid.Mode.Boss, i);
            }
        }
    }
}
