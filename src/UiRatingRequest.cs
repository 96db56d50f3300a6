/*
 * Shows a rating prompt after a random delay of 30 to 300 seconds, but only while a PlayerPrefs
 * counter is below 2. Cancel adds 1 to the counter, so two cancels end the prompts. OK adds 10,
 * which ends them at once, and it also opens User.ins.url.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRatingRequest : MonoBehaviour {

    [SerializeField] RectTransform rootRt;

    private void Start() {
        if (!PlayerPrefs.HasKey("ratingRequstCnt"))
            PlayerPrefs.SetInt("ratingRequstCnt", 0);
        var cnt = PlayerPrefs.GetInt("ratingRequstCnt");

        if (cnt < 2)
            LeanTween.delayedCall(Random.Range(30f,300f), ()=> rootRt.gameObject.SetActive(true));
    }

    public void OnClick_ok() {
        PlayerPrefs.SetInt("ratingRequstCnt", PlayerPrefs.GetInt("ratingRequstCnt") + 10);
        rootRt.gameObject.SetActive(false);
        Application.OpenURL(User.ins.url);
    }

    public void OnClikc_cancle() {
        PlayerPrefs.SetInt("ratingRequstCnt", PlayerPrefs.GetInt("ratingRequstCnt") + 1);
        rootRt.gameObject.SetActive(false);
    }
}
