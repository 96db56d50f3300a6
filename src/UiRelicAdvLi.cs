/*
 * Shows one advanced relic row tied to its saved entry. Init stores this row in s.ins.uiLi so the
 * relic object holds a reference to it, and UpdateUi redraws the level, second description and
 * price. Buy clicks go straight to s.ins.OnBuy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRelicAdvLi : MonoBehaviour {

    [SerializeField] Text txt_lv;
    [SerializeField] Text txt_title;
    [SerializeField] Text txt_desc0;
    [SerializeField] Text txt_desc1;
    [SerializeField] Text txt_money;
    [SerializeField] Image img_icon;

    Item.RelicAdv.S s;

    public void Init(Item.RelicAdv.S _s) {
        s = _s;
        s.ins.uiLi = this;

        txt_title.text = s.ins.title;
        txt_desc0.text = s.ins.GetDesc();
        img_icon.sprite = s.ins.icon;

        UpdateUi();
    }

    public void UpdateUi() {
        // At level 0 the level label is empty.
        if (s.l > 0) txt_lv.text = "Lv." + s.l;
        else txt_lv.text = string.Empty;

        txt_desc1.text = s.ins.GetDesc1();
        txt_money.text = s.ins.money.ToStr();
    }

    public void OnClick_buy() {
        s.ins.OnBuy();
    }
}
