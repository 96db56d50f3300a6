/*
 * Base class for bottom-bar panels. Show and Hide switch rt_root on and off. A toggle group opens
 * and closes sub-panels by index into panels. Each sub-panel has a liP item that subclasses pass
 * with liRoot to JMethod.Inatnatiate to create list rows, and Awake hides every liP.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiBottomPanel : MonoBehaviour, IUiToggleGroup
{
    [SerializeField] protected RectTransform rt_root;
    [SerializeField] protected List<Panel> panels;

    [System.Serializable]
    public class Panel
    {
        public RectTransform root;
        public RectTransform liRoot;
        public RectTransform liP;
    }

    protected virtual void Awake()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].liP.gameObject.SetActive(false);
        }
    }

    public virtual void Show()
    {
        rt_root.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        rt_root.gameObject.SetActive(false);
    }

    public virtual void OnToggleOn(int idx)
    {
        SoundManager.Play(SoundManager.Type.Click);
        // idx indexes panels directly, so the toggle group must only send values below
        // panels.Count.
        panels[idx].root.gameObject.SetActive(true);
    }

    public virtual void OnToggleOff(int idx, bool isAllTglOff)
    {
        panels[idx].root.gameObject.SetActive(false);
    }
}
