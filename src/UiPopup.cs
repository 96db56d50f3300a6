using UnityEngine;

/// <summary>
/// Base for popups that are shown and hidden by switching their root.
/// </summary>
public class UiPopup : MonoBehaviour
{
    [SerializeField] protected RectTransform root;

    public virtual void Show()
    {
        root.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        root.gameObject.SetActive(false);
    }
}
