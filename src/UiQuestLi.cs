/*
 * Row for one quest. Progress is the user's record for the quest's record type against its target
 * value, and the reward button is usable once the target is met.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiQuestLi : MonoBehaviour
{
    public RectTransform rt;
    [SerializeField] private Text txt_title;
    [SerializeField] private Text txt_record;
    [SerializeField] private Text txt_money;
    [SerializeField] private Image img_icon;
    [SerializeField] private Image img_progress;
    [SerializeField] private Button btn;
    private float cost;
#pragma warning disable 0649
    private Quest.S s;

#pragma warning restore 0649
    public void Init(Quest.S _s)
    {
        s = _s;
        s.ins.uiLi = this;

        UpdateUi();
    }

    public void UpdateUi()
    {
        // For example, record 7 and target 10 show "7/10", fill the bar to 0.7 and disable the
        // button; at 10 or more the button is enabled.
        float cur = User.ins.GetRecordV(s.recordType);
        float max = s.targetVal;

        txt_title.text = s.ins.title;
        txt_record.text = cur + "/" + max;
        txt_money.text = s.ins.money.ToString("N0");
        img_progress.fillAmount = cur / max;

        if (cur < max)
            btn.interactable = false;
        else
            btn.interactable = true;
    }

    public void OnClick_receiveReward()
    {
        s.ins.OnRecieveReward();
    }
}
