/*
 * A clickable toggle that mirrors isOn in its Animator by playing Highlighted or Normal, refreshed
 * on enable and on Toggle. Clicking an off toggle turns it on and informs its group. Clicking an
 * on toggle turns it off only when the group's isTglOffOnClickSameTgl allows it. The group then
 * sets each toggle's final state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiToggle: MonoBehaviour, IPointerClickHandler {
    public bool isOn;

    [SerializeField]Animator anim;

    [SerializeField] UiToggleGroup group;

    public RectTransform rt;

    void OnEnable() {
        UpdateUi();
    }

    public void Toggle(bool _isOn) {
        isOn = _isOn;
        UpdateUi();
    }

    private void UpdateUi() {
        if (isOn) {
            if (anim)
                anim.Play("Highlighted", 0, 0f);
        } else {
            if (anim)
                anim.Play("Normal", 0, 0f);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (isOn) {
            if (group && group.isTglOffOnClickSameTgl) {
                isOn = false;
                if (group)
                    group.OnToggle(this);
            }
        } else {
            isOn = !isOn;
            if (group)
                group.OnToggle(this);
        }
    }
}
