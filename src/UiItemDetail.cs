/*
 * Popup reached through the static ins that shows a title, description and icon and plays a popup
 * sound. Awake registers it and starts it hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiItemDetail : MonoBehaviour
{
    public static UiItemDetail ins;
    [SerializeField] private Text txt_title;
    [SerializeField] private Text txt_desc;
    [SerializeField] private Image img_icon;
    [SerializeField] private RectTransform rootRt;

    private void Awake()
    {
        ins = this;
        // Starts hidden, so it appears only after a Show call.
        Hide();
    }

    public void Show(string title, string desc, Sprite icon)
    {
        SoundManager.Play(SoundManager.Type.Popup);
        txt_title.text = title;
        txt_desc.text = desc;
        img_icon.sprite = icon;
        rootRt.gameObject.SetActive(true);
    }

    public void Hide()
    {
        rootRt.gameObject.SetActive(false);
    }
}
