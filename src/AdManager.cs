using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows Unity video ads. Once ads are removed (the no-ad package), a show asks for no ad and
/// counts as watched to the end.
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager ins;
    [SerializeField] private float readyTimeout = 10f; // 광고 준비 대기 시간(초)

    bool isAdDisabled;

    private void Awake()
    {
        ins = this;
    }

    private void Start()
    {
        // The purchase is kept in the save, so ads stay removed after a restart.
        if (User.ins != null && User.ins.s != null && User.ins.s.isRemoveAd)
            DisableAllAds();
    }

    public void DisableAllAds()
    {
        isAdDisabled = true;
    }

    /// <summary>
    /// Waits up to readyTimeout seconds for the placement, shows it and calls back with the
    /// result. Any callback may be null.
    /// </summary>
    public IEnumerator IEnum_showUnityAdWhenReady(Action onFinished, Action onSkipped, Action onFailed, string placementId)
    {
        if (isAdDisabled)
        {
            if (onFinished != null)
                onFinished();
            yield break;
        }

        float waitT = 0f;
        while (!Advertisement.IsReady(placementId))
        {
            if (waitT > readyTimeout)
            {
                if (onFailed != null)
                    onFailed();
                yield break;
            }
            waitT += Time.unscaledDeltaTime;
            yield return null;
        }

        Advertisement.Show(placementId, new ShowOptions
        {
            resultCallback = result =>
            {
                switch (result)
                {
                    case ShowResult.Finished:
                        if (onFinished != null)
                            onFinished();
                        break;
                    case ShowResult.Skipped:
                        if (onSkipped != null)
                            onSkipped();
                        break;
                    case ShowResult.Failed:
                        if (onFailed != null)
                            onFailed();
                        break;
                }
            }
        });
    }
}
