/*
 * Shows one relic row whose quantity label is measured against a fixed cap of 20, for example
 * "Quantity\n3 / 20", in Korean or English through JLang. UpdateUi rewrites only that label, as
 * after a gamble. OnLvChanged replaces the description and stores the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRelicLi : MonoBehaviour {

    public RectTransform rt;
    [SerializeField] Text txt_title;
    [SerializeField] Text txt_desc;
    [SerializeField] Text txt_qunatity;
    [SerializeField] Image img_icon;

    float cost;

    public void Init(string title, string desc, int quantity, Sprite icon) {
        txt_title.text = title;
        txt_desc.text = desc;
        img_icon.sprite = icon;

        UpdateUi(quantity);
    }

    public void UpdateUi(int quantity) {
        txt_qunatity.text = JLang.Get("보유개수\n" + quantity + " / 20", "Quantity\n" + quantity + " / 20");
    }

    public void OnLvChanged(float lv, float _cost, string desc) {
        cost = _cost;
        txt_desc.text = desc;
    }
}
