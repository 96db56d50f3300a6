/*
 * Row for one present entry: shows its title, description and money, and calls s.ins.Use when the
 * reward is claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPresentLi : MonoBehaviour
{
    public RectTransform rt;
    [SerializeField] private Text txt_title;
    [SerializeField] private Text txt_desc;
    [SerializeField] private Text txt_money;
    [SerializeField] private Image img_icon;
    [SerializeField] private Button btn;
    private Present.S s;

    public void Init(Present.S _s)
    {
        s = _s;
        // Registered on the present before drawing, so code holding the present can reach this
        // row.
        s.ins.uiLi = this;
        UpdateUi();
    }

    public void UpdateUi()
    {
        txt_title.text = s.ins.title;
        txt_desc.text = s.ins.desc;
        txt_money.text = s.ins.money.ToString();

        // Once the entry is marked received, the claim button stays disabled on every redraw.
        if(s.receive)
            btn.interactable = false;
        else 
            btn.interactable = true;
    }

    public void OnClick_getReward()
    {
        s.ins.Use();
    }
}
