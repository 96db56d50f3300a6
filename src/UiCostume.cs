/*
 * Costume shop panel with one sub-panel per costume slot. Each sub-panel gets a row for every
 * costume whose type value equals the sub-panel's index. Two maps keyed by costume type remember
 * the currently equipped row and the currently selected row. The callbacks handed to each row use
 * these maps so that one row per type holds each role. Hiding the panel calls InitCosutme on the
 * game character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCostume : UiBottomPanel
{
    //0(Helmet) - 1(Suit) - 2(Pants) - 3(Bag) - 4(Pet)
    private Dictionary<Item.Costume.Type, RectTransform> curEquipedLis = new Dictionary<Item.Costume.Type, RectTransform>
    {
        { Item.Costume.Type.Head, null},
        { Item.Costume.Type.Upper, null},
        { Item.Costume.Type.Lower, null},
        { Item.Costume.Type.Bag, null},
        { Item.Costume.Type.Pet, null},
    };
    /// <summary>
    /// Tracks the row last selected per type, kept separate from the equipped row.
    /// </summary>
    private Dictionary<Item.Costume.Type, RectTransform> selectedLis = new Dictionary<Item.Costume.Type, RectTransform>
    {
        { Item.Costume.Type.Head, null},
        { Item.Costume.Type.Upper, null},
        { Item.Costume.Type.Lower, null},
        { Item.Costume.Type.Bag, null},
        { Item.Costume.Type.Pet, null},
    };

    private IEnumerator Start()
    {
        // Yields one frame before reading User.ins and Item.Costume.all to build rows.
        yield return null;
        for (int i = 0; i < panels.Count; i++)
        {
            var panel = panels[i];
            // Panel order must match the numeric values of Item.Costume.Type; for example,
            // panels[3] lists the costumes whose type value is 3.
            var costumes = Item.Costume.all.FindAll(x => (int)x.s.type == i);
            for (int j = 0; j < costumes.Count; j++)
            {
                var costume = costumes[j];
                var sj = User.ins.s.costumeSs.Find(x => x.type == costume.s.type && x.setId == costume.s.setId);
                var ins = JMethod.Inatnatiate(panel.liP, panel.liRoot);
                ins.gameObject.SetActive(true);
                // Seeds the equipped map from save data, so equipping another row of this type
                // first unequips this one.
                if (sj != null && sj.isEquiped) curEquipedLis[costume.s.type] = ins;
                ins.GetComponent<UiCostumeLi>().Init(costume, () =>
                {
                    // Equip callback: unequips the previously recorded row of the same type, if
                    // any, then records this row.
                    if (curEquipedLis[costume.s.type]) curEquipedLis[costume.s.type].GetComponent<UiCostumeLi>().Unequip();
                    curEquipedLis[costume.s.type] = ins;
                }, () =>
                {
                    // Select callback: clears and redraws the previously selected row of this type
                    // before recording this one.
                    if (selectedLis[costume.s.type]) 
                    {
                        selectedLis[costume.s.type].GetComponent<UiCostumeLi>().isSelected = false;
                        selectedLis[costume.s.type].GetComponent<UiCostumeLi>().UpdateUi();
                    }
                    selectedLis[costume.s.type] = ins;
                });
            }
        }
    }

    public override void Hide()
    {
        base.Hide();
        GM.ins.character.InitCosutme();
    }
}
