/*
 * One costume row. It shows title, description, price and currency icon, and switches between a
 * buy and an equip button depending on whether the user's saved costume list has an entry with
 * this set id and type. Selecting shows the costume on the character. Buying spends money, adds a
 * cloned save entry and equips it. Equipping and unequipping flip that entry's isEquiped flag,
 * while the owning panel's callbacks keep one equipped and one selected row per type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCostumeLi : MonoBehaviour
{
    public RectTransform rt;
    [SerializeField] private Text txt_title;
    [SerializeField] private Text txt_desc;
    [SerializeField] private Text txt_cost;
    [SerializeField] private Text txt_equip;
    [SerializeField] private Image img_icon;
    [SerializeField] private Image img_cost;
    [SerializeField] private Image img_selected;
    [SerializeField] private Button btn_buy;
    [SerializeField] private Button btn_equip;
    private Item.Costume c;
    /// <summary>
    /// Save entry for this costume. It is null until owned, or holds the costume's template entry
    /// c.s after a select while unowned.
    /// </summary>
    private Item.Costume.S cS;
    private System.Action actOnEquip;
    private System.Action actOnSelect;
    public bool isSelected;

    public void Init(Item.Costume _c, System.Action _actOnEquip, System.Action _actOnSelect)
    {
        c = _c;
        actOnEquip = _actOnEquip;
        actOnSelect = _actOnSelect;
        isSelected = false;

        txt_title.text = c.title;
        txt_desc.text = c.desc;
        txt_cost.text = c.money.ToString("N0");
        img_icon.sprite = c.icon;
        img_cost.sprite = GameInfo.ins.moneys[c.moneyType];
        // Looked up once here; a purchase later assigns it directly.
        cS = User.ins.s.costumeSs.Find(x => x.setId == c.s.setId && x.type == c.s.type);

        UpdateUi();
    }

    public void UpdateUi()
    {
        bool isOwn = User.ins.s.costumeSs.Exists(x => x.setId == c.s.setId && x.type == c.s.type);
        if (isOwn)
        {
            btn_buy.gameObject.SetActive(cS == null);
            btn_equip.gameObject.SetActive(cS != null);
            // Orange marks the equipped state and blue an equippable one.
            btn_equip.GetComponent<Image>().color = cS.isEquiped ? new Color(1, .5f, 0) : new Color(0, .5f, 1);
            txt_equip.text = cS.isEquiped ? JLang.Get("장착중", "Equiped") : JLang.Get("장착가능", "Equip");
        }
        else
        {
            btn_buy.gameObject.SetActive(true);
            btn_equip.gameObject.SetActive(false);
        }
        img_selected.gameObject.SetActive(isSelected);
    }

    public void OnClick_select()
    {
        if (cS == null)
        {
            // An unowned costume uses its template entry c.s, linked back to c through ins, as its
            // entry.
            c.s.ins = c;
            cS = c.s;
        }
        if (c.s.ins == null) c.s.ins = c;

        GM.ins.character.SetCostume(c, true);
        // actOnSelect runs before isSelected is set. If the previous selection was this same row,
        // the panel clears it and this row sets it back to true right after.
        actOnSelect();
        isSelected = true;

        UpdateUi();
    }

    public void OnClick_buy()
    {
        User.ins.UseMoney(c.moneyType, c.money, true, () =>
        {
            // Runs only when UseMoney invokes the callback. The clone, not the template, becomes
            // the owned entry, and equipping it runs actOnEquip so the panel unequips the previous
            // row of this type.
            cS = c.s.Clone();
            User.ins.s.costumeSs.Add(cS);
            OnClick_equip();
            User.ins.UpdateStats();
        });
    }

    public void OnClick_equip()
    {
        if (!cS.isEquiped)
        {
            cS.isEquiped = true;
            actOnEquip();
            GM.ins.character.SetCostume(c, false);
            UpdateUi();
        }
    }

    public void Unequip()
    {
        // The guard makes repeated calls do nothing once the entry is already unequipped.
        if (cS.isEquiped)
        {
            cS.isEquiped = false;
            UpdateUi();
        }
    }
}
