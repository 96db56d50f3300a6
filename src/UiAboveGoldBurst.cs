using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Money icons that burst upward from a button and vanish, when a mining skill pays out.
/// </summary>
public class UiAboveGoldBurst : MonoBehaviour
{
    [SerializeField] private Image imgP; // 아이콘 템플릿
    [SerializeField] private int maxCnt = 10;
    [SerializeField] private float spread = 80f;
    [SerializeField] private float rise = 150f;
    [SerializeField] private float duration = 0.6f;

    private void Awake()
    {
        imgP.gameObject.SetActive(false);
    }

    /// <summary>
    /// One icon per unit of money, at least one and at most maxCnt.
    /// </summary>
    public void Burst(Money.Type type, float amount, Transform from)
    {
        int cnt = Mathf.Clamp(Mathf.CeilToInt(amount), 1, maxCnt);
        Sprite sprite = Money.infos[type].icon;
        for (int i = 0; i < cnt; i++)
        {
            Image img = JMethod.Inatnatiate(imgP, transform);
            img.sprite = sprite;
            RectTransform rt = img.rectTransform;
            Vector3 startPos = from.position;
            Vector3 endPos = startPos + new Vector3(Random.Range(-spread, spread), rise + Random.Range(0f, spread), 0f);
            rt.position = startPos;
            LeanTween.value(img.gameObject, (float t) =>
            {
                rt.position = Vector3.Lerp(startPos, endPos, t);
            }, 0f, 1f, duration).setEaseOutCubic().setOnComplete(() => Destroy(img.gameObject));
        }
    }
}
