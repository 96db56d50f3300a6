/*
 * Drives one crafting skill button the same way as the battle button, with two additions. Update
 * first checks whether the skill is enabled, and while it is disabled the cooldown mask stays
 * full. When a cooldown ends, a skill marked for auto-use fires itself through OnClick_this
 * instead of enabling the button. That click restarts the cooldown check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSkillBtnCraft : MonoBehaviour
{
    [SerializeField] Image img_coolMask;
    [SerializeField] Image img_icon;
    [SerializeField] Button btn;
	
    Skill.Craft.Active.S s;
    bool isOn, isOnCheckLeftTime;
    
    
	public void Show (Skill.Craft.Active.S _skillS) {
		gameObject.SetActive(true);
        s = _skillS;
        img_icon.sprite = s.ins.Icon();
        isOnCheckLeftTime = true;
	}
    
    public void Hide() {
        gameObject.SetActive(false);
    }


    void Update()
    {
        if(s != null) {
            // A disabled skill skips the cooldown check entirely, and the mask is held at 1.
            if(s.ins.isEnabled) {
                if(isOnCheckLeftTime) {
                    float leftSec = (float)s.nextUseTime.Subtract(System.DateTime.Now).TotalSeconds;

                    if(leftSec > 0) {
                        if(isOn) {
                            isOn = false;
                            btn.interactable = false;
                        }
                        
                        // For example, 6 seconds left of a 12-second cooldown fills half the mask.
                        float img_coolMaskFill = leftSec / (s.ins.coolTime);
                        img_coolMask.fillAmount = img_coolMaskFill;
                    } else if(isOn == false) {
                        isOn = true;
                        isOnCheckLeftTime = false;
                        img_coolMask.fillAmount = 0;
                        
                        // Auto-use calls OnClick_this right after isOn becomes true, so the skill
                        // is used and checking restarts; the button is not re-enabled on this
                        // path.
                        if(s.ins.isAutoUse) OnClick_this();
                        else btn.interactable = true;
                    }
                }
            } else {
                img_coolMask.fillAmount = 1;
            }
        }
    }

    public void OnClick_this() {
        if(isOn) {
            s.ins.Use();
            isOnCheckLeftTime = true;
        }
    }
}
