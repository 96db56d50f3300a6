/*
 * Serializable data for ScrollManager: background units with prefabs, fog color and pooled
 * instances, and creature spawn entries whose curve and stage range yield a weight.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class Scroll {
    [System.Serializable]
    public class BgUnit {
        public Color fogColor;
        public Transform[] bgPs;
        public Transform[] objPs;
        [HideInInspector] public List<Transform> bgInss;
    }

    [System.Serializable]
    public class CreatureInfo {
        public Creature creature;
        [HorizontalGroup("H"), HideLabel] public AnimationCurve spawnCurve;
        [HorizontalGroup("H"), HideLabel] public float minStage, maxStage;
        /// <summary>
        /// Cached 1/(maxStage-minStage), set in ScrollManager.Awake.
        /// </summary>
        [HideInInspector] public float minMaxStageDiffR;
        [HideInInspector] public float chanceFactor;
    }
}
