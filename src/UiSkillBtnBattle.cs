/*
 * Drives one battle skill button. Show binds the skill and starts watching its cooldown. Each
 * frame, Update compares the skill's nextUseTime with now, shrinks the cooldown mask and keeps the
 * button disabled until the time passes. It then enables the button once and stops checking until
 * a click uses the skill.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiSkillBtnBattle : MonoBehaviour
{
    [SerializeField] Image img_coolMask;
    [SerializeField] Image img_icon;
    [SerializeField] Button btn;
	
    Skill.Battle.Active.S skillS;
    /// <summary>
    /// isOn means the skill is usable; isOnCheckLeftTime makes Update keep measuring the cooldown.
    /// </summary>
    bool isOn, isOnCheckLeftTime;
    
    
	public void Show (Skill.Battle.Active.S _skillS) {
		gameObject.SetActive(true);
        skillS = _skillS;
        img_icon.sprite = skillS.ins.Icon();
        isOnCheckLeftTime = true;
	}
    
    public void Hide() {
        gameObject.SetActive(false);
    }

    public void OnClick_this() {
        // Clicks are ignored while the cooldown runs; after use, checking resumes so the next
        // Update disables the button.
        if(isOn) {
            skillS.ins.Use();
            isOnCheckLeftTime = true;
        }
    }


    void Update()
    {
        if(skillS != null) {
            if(isOnCheckLeftTime) {
                float leftSec = (float)skillS.nextUseTime.Subtract(System.DateTime.Now).TotalSeconds;

                if(leftSec > 0) {
                    if(isOn) {
                        isOn = false;
                        btn.interactable = false;
                    }
                    
                    // The mask fraction is remaining time over full cooldown, so 3 seconds left of
                    // a 10-second cooldown gives 0.3.
                    float img_coolMaskFill = leftSec / (skillS.ins.coolTime);
                    img_coolMask.fillAmount = img_coolMaskFill;
                } else if(isOn == false) {
                    isOn = true;
                    isOnCheckLeftTime = false;
                    btn.interactable = true;
                    img_coolMask.fillAmount = 0;
                }
            }
        }
    }
}
