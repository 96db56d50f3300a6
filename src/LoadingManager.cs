/*
 * Runs the title screen: keeps the device awake, shows the version and a title for the system
 * language, and shows the start button only while User.ins reports its first load done. Starting
 * shows a loading image once and replaces the scene with "1_game" asynchronously.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class LoadingManager : MonoBehaviour {

	[SerializeField] RectTransform imgRt_loading;
	[SerializeField] RectTransform startBtnRt;
	[SerializeField] RectTransform titleEn;
	[SerializeField] RectTransform titleKo;
	[SerializeField] Text txt_version;

	bool isStarted;
    /// <summary>
    /// Static, so its value survives scene loads of this component.
    /// </summary>
    public static bool isAreadyGPSConnectTry = false;

    // Use this for initialization
    void Awake () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		imgRt_loading.gameObject.SetActive(false);

		// Update recomputes the button's visibility every frame from isInitLoadCompleted, so these
		// settings hold at most until the first Update.
		if(isAreadyGPSConnectTry == false) startBtnRt.gameObject.SetActive(false);
		if(Application.platform == RuntimePlatform.WindowsEditor) startBtnRt.gameObject.SetActive(true);
	}

	void Start() {
		txt_version.text = "v" + User.ins.version;

		if(Application.systemLanguage == SystemLanguage.Korean) {
			titleEn.gameObject.SetActive(false);
			titleKo.gameObject.SetActive(true);
		}else{
			titleEn.gameObject.SetActive(true);
			titleKo.gameObject.SetActive(false);
		}

	}
	
	// Update is called once per frame
	void Update () {
        if (User.ins.isInitLoadCompleted) {
            startBtnRt.gameObject.SetActive(true);
        } else {
            startBtnRt.gameObject.SetActive(false);
        }
	}

	public void Quit() {
		Application.Quit();
	}

	public void OnClick_start() {
		// Guards against repeated taps starting more than one scene load.
		if(isStarted == true) return;
		isStarted = true;
		imgRt_loading.gameObject.SetActive(true);
		SceneManager.LoadSceneAsync("1_game", LoadSceneMode.Single);
	}

	
}
