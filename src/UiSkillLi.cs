/*
 * Shows one upgradable row and spends currency when it is upgraded. Init stores the price type,
 * cost and upgrade action and sets the title, icon and lock state. It then hands the rest to
 * OnLvChanged, which refreshes the level, description and cost or shows MAX. Open removes the lock
 * later. OnClick_upgrade passes the stored cost and action to User.UseMoney.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSkillLi : MonoBehaviour {
    
    public RectTransform rt;
    [SerializeField] Text txt_lv, txt_title, txt_desc, txt_cost, txt_lock;
    [SerializeField] Image img_icon, img_cost;
    [SerializeField] RectTransform rt_lock;
    [SerializeField] Button btn_upgrade;
    Money.Type moneyType;
    float cost;
    System.Action actOnUpgrade, actOnLvChanged;
    bool isDeactiveAtNotOpen;

    
    
    
    /// <summary>
    /// In hide mode the whole row is hidden until it opens. Otherwise it stays visible, and the
    /// lock overlay states the requirement: requrieTitle "X" with level 10 gives "X 10 Lv.
    /// Required" in English.
    /// </summary>
    public void Init(bool isMaxValReached, bool isOpen, string requrieTitle, float reqruieLv, float lv, string title, string desc, float cost, Sprite sprite, Money.Type priceType, System.Action act_onLvUpBtn, bool _isDeactiveAtNotOpen = false) {
        moneyType = priceType;
        this.cost = cost;
        actOnUpgrade = act_onLvUpBtn;
        isDeactiveAtNotOpen = _isDeactiveAtNotOpen;
        
        txt_title.text = title;
        img_icon.sprite = sprite;
        img_cost.sprite = GameInfo.ins.moneys[priceType];
        
        if(isDeactiveAtNotOpen) {
            gameObject.SetActive(isOpen);
            if(rt_lock) rt_lock.gameObject.SetActive(!isOpen);
        } else {
            if(isOpen) {
                if(rt_lock) rt_lock.gameObject.SetActive(false);
            } else {
                if(rt_lock) {
                    txt_lock.text = requrieTitle + " " + reqruieLv + JLang.Get(" 레벨 필요", " Lv. Required");
                    rt_lock.gameObject.SetActive(true);
                }
            }
        }
        
        // Passing null keeps any callback stored earlier, which then also runs during Init.
        OnLvChanged(isMaxValReached, lv, cost, desc, null);
    }
    
    public void Open() {
        if(isDeactiveAtNotOpen) gameObject.SetActive(true);
        if(rt_lock) rt_lock.gameObject.SetActive(false);
    }
    

    public void OnLvChanged(bool isMaxValReached, float lv, float _cost, string desc, System.Action _actOnLvChanged) {
        cost = _cost;
        // A level of 0 or below leaves the level label empty.
        txt_lv.text = lv > 0 ? "Lv." + lv : string.Empty;
        txt_desc.text = desc;
        // Formats with thousands separators and no decimals, for example 12345.6 becomes "12,346"
        // in an English culture.
        txt_cost.text = cost.ToString("N0");
        // A null argument keeps the previous callback, which runs on every level change once set.
        if(_actOnLvChanged != null) actOnLvChanged = _actOnLvChanged;
        if(actOnLvChanged != null) actOnLvChanged();

        // At the maximum level the button is disabled and MAX replaces the cost text written
        // above.
        if(isMaxValReached) {
            btn_upgrade.interactable = false;
            txt_cost.text = "MAX";
        } else {
            btn_upgrade.interactable = true;
        }
    }
    
    
    public void OnClick_upgrade() {
        // Hands the stored money type and the latest cost to User.UseMoney, with the upgrade
        // action as its callback; whether and when that action runs is decided there.
        User.ins.UseMoney(moneyType, cost, false, () => {
            actOnUpgrade();
        });
    }
}
