/*
 * Singleton playing one-shot clips by Type through one AudioSource; Play needs ins set and a clip
 * entry for the type, else the dictionary indexer throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class SoundManager : SerializedMonoBehaviour {
    public static SoundManager ins;
    [SerializeField] AudioSource aSource;
    [SerializeField] Dictionary<Type, AudioClip> acs;

    void Awake() {
        ins = this;
    }

    public static void Play(SoundManager.Type type) {
        ins.aSource.PlayOneShot(ins.acs[type]);
    }

    #region enum
    public enum Type {
        Click, Btn, Popup, Error
    }
    #endregion
}
