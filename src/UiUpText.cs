using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating text (damage, critical) over a world position: it rises, fades out and is destroyed.
/// </summary>
public class UiUpText : MonoBehaviour
{
    public static UiUpText ins;
    [SerializeField] private Text txtP; // 텍스트 템플릿
    [SerializeField] private float rise = 100f;
    [SerializeField] private float duration = 0.8f;

    private void Awake()
    {
        ins = this;
        txtP.gameObject.SetActive(false);
    }

    public void Show(Vector3 worldPos, string str)
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;
        Vector3 sp = cam.WorldToScreenPoint(worldPos);
        // Nothing is shown for a point behind the camera.
        if (sp.z < 0f)
            return;

        Text txt = JMethod.Inatnatiate(txtP, txtP.transform.parent);
        txt.text = str;
        RectTransform rt = txt.rectTransform;
        Vector3 startPos = new Vector3(sp.x, sp.y, 0f);
        rt.position = startPos;
        Color c = txt.color;
        LeanTween.value(txt.gameObject, (float t) =>
        {
            rt.position = startPos + Vector3.up * rise * t;
            txt.color = new Color(c.r, c.g, c.b, 1f - t);
        }, 0f, 1f, duration).setEaseOutCubic().setOnComplete(() => Destroy(txt.gameObject));
    }
}
