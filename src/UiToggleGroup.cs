/*
 * Keeps its child UiToggles exclusive and reports each change to the IUiToggleGroup found on
 * listenrGo. Awake gathers both, and Start turns on the first toggle. OnToggle turns the clicked
 * toggle on and all others off, calling OnToggleOn or OnToggleOff per index. The second argument
 * of OnToggleOff is true only for the clicked toggle and in ToggleOffAll.
 */
using UnityEngine;

public class UiToggleGroup: MonoBehaviour {

    [SerializeField] private GameObject listenrGo;
    [SerializeField] private RectTransform rt;
    public bool isTglOffOnClickSameTgl;

    private UiToggle[] tgls;
    private int activeIdx = 0;

    private IUiToggleGroup listner;

    void Awake() {
        tgls = GetComponentsInChildren<UiToggle>();
        listner = listenrGo.GetComponent<IUiToggleGroup>();
    }

    void Start() {
        OnToggle(tgls[activeIdx]);
    }

    public void ToggleOffAll() {
        for(int i =0; i < tgls.Length; i++) {
            tgls[i].Toggle(false);
            listner.OnToggleOff(i,true);
        }
    }

    public void OnToggle(UiToggle _tgl) {
        for (int i = 0; i < tgls.Length; i++) {
            if (_tgl == tgls[i]) {
                // UiToggle has already cleared isOn for a click on an on toggle, so that toggle
                // stays off.
                if (isTglOffOnClickSameTgl && !tgls[i].isOn) {
                    tgls[i].Toggle(false);
                    listner.OnToggleOff(i, true);
                } else {
                    activeIdx = i;
                    tgls[i].Toggle(true);
                    listner.OnToggleOn(i);
                }
            } else {
                tgls[i].Toggle(false);
                listner.OnToggleOff(i, false);
            }
        }
    }
}
