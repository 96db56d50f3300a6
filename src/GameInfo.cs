/*
 * Awake-set singleton exposing an inspector-editable dictionary from each Money.Type to its
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

public class GameInfo : SerializedMonoBehaviour {
	public static GameInfo ins;

	public Dictionary<Money.Type, Sprite> moneys;

    // Use this for initialization
    void Awake () {
		ins = this;
	}

}
