/*
 * Scrolls the scene along -z at speed velZ on each physics step, recycling two background tiles,
 * scattering decorations and spawning pooled treasure boxes, and picks creatures for a stage by
 * weighted chance. A current and a next tile move together; when the next one reaches the current
 * slot it takes over and a fresh next tile is placed one unit length ahead, reusing inactive
 * instances of the unit before instantiating. Other objects read vel to move with the scroll.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class ScrollManager : MonoBehaviour {
    public static ScrollManager ins;

    [ReadOnly] public float distZ;
    [SerializeField] float unitSizeZ;

    [SerializeField] TreasureBox treasureBoxP;

    public List<Scroll.BgUnit> units;
    [SerializeField] List<Scroll.CreatureInfo> creatures;

    Transform currBgIns, nextBgIns;
    /// <summary>
    /// Equals (0,0,-velZ), recomputed each physics step; TreasureBox moves by this per step.
    /// </summary>
    [HideInInspector] public Vector3 vel;
    [HideInInspector] public float velZR;
    private float velZ_;
    public float velZ {
        get {
            return velZ_;
        }

        set {
            velZ_ = value;
            velZR = 1f/velZ_;
            if(Mathf.Abs(velZ_) > 50f) {
            }
        }
    }
    Scroll.BgUnit bgC, bgN;
    float currUnitDistZ, nextUnitDistZ;
    float t_objSpawn;
    int bgIdx;

// ===============================================

    List<Transform> bgObjInss = new List<Transform>();

    /// <summary>
    /// Starts above the 20-second interval so the first box can come right away.
    /// </summary>
    float t_treasureBox = 300;

    void Awake() {
        ins = this;
        // Example with unitSizeZ 100: the current tile sits at -50 and is retired past -150, while
        // the next starts at +50 and takes over on reaching -50.
        currUnitDistZ = unitSizeZ * -0.5f;
        nextUnitDistZ = unitSizeZ * -1.5f;
        for(int i = 0; i < creatures.Count; i ++) {
            var c = creatures[i];
            creatures[i].minMaxStageDiffR = 1f / (c.maxStage - c.minStage);
        }
    }
    void FixedUpdate() {

        var dt = Time.fixedDeltaTime;
        vel = new Vector3(0, 0, -velZ);  
        distZ += velZ*dt;

        t_objSpawn += dt;

        t_treasureBox += dt;

        // 현재 bg
        if(currBgIns == null) {
            bgC = units[bgIdx];
            Transform sbg = bgC.bgInss.Find(x => x.gameObject.activeSelf == false);
            if(sbg) {
                currBgIns = sbg;
                currBgIns.position = new Vector3(0f, 0f, - unitSizeZ * 0.5f);
                currBgIns.gameObject.SetActive(true);
            }else {
                currBgIns = Instantiate(bgC.bgPs[UnityEngine.Random.Range(0, bgC.bgPs.Length)]);
                currBgIns.position = new Vector3(0f, 0f, - unitSizeZ * 0.5f);
                bgC.bgInss.Add(currBgIns);
            }
        }
        else {
            currBgIns.position += vel * dt;
            // Tiles are one unit apart, so as current passes -1.5 units the next reaches -0.5 and
            // replaces it in the block below.
            if(currBgIns.position.z <= nextUnitDistZ) {
                currBgIns.gameObject.SetActive(false);
                currBgIns = null;
            }
        }


        // 다음 bg
        if(nextBgIns == null) {
            bgN = units[bgIdx];
            Transform sbg = bgN.bgInss.Find(x => x.gameObject.activeSelf == false);
            if(sbg) {
                nextBgIns = sbg;
                nextBgIns.position = currBgIns.position + new Vector3(0, 0, unitSizeZ);
                nextBgIns.gameObject.SetActive(true);
            } else {
                nextBgIns = Instantiate(bgC.bgPs[UnityEngine.Random.Range(0, bgC.bgPs.Length)]);
                nextBgIns.position = currBgIns.position + new Vector3(0, 0, unitSizeZ);
                bgN.bgInss.Add(nextBgIns);
            }
        }
        else {
            nextBgIns.position += vel * dt;
            // Clearing nextBgIns makes this block place a new next tile on the following step.
            if(nextBgIns.position.z <= currUnitDistZ) {
                if(currBgIns) currBgIns.gameObject.SetActive(false);
                currBgIns = nextBgIns;
                nextBgIns = null;
            }
        }


        if(t_objSpawn > 0.2f) {
            t_objSpawn = 0f;
            if(UnityEngine.Random.Range(0F,1F) < 0.2f) {
                var dist = UnityEngine.Random.Range(-10f, 10f);
                // Offsets within 2.2 of x=0 are dropped, so decorations only land outside that
                // middle strip.
                if(Mathf.Abs(dist) > 2.2f) {
                    var tr = units[bgIdx].objPs[UnityEngine.Random.Range(0, units[bgIdx].objPs.Length)];
                    var quat = Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0);
                    var pos = new Vector3(dist, 0, 30);
                    var ins = Instantiate(tr, pos, quat);
                    ins.SetParent(nextBgIns ? nextBgIns : currBgIns);
                    bgObjInss.Add(ins);
                }
            }

            for(var i = 0; i < bgObjInss.Count; i ++) {
                var ins = bgObjInss[i];
                if(ins.position.z < -10) {
                    // Removal shifts later items down, so i steps back to revisit this index.
                    bgObjInss.Remove(ins);
                    Destroy(ins.gameObject);
                    i --;
                }
            }
        }


        if(t_treasureBox > 20) {
            var xPos = UnityEngine.Random.Range(-3f, 3f);
            // The timer resets only on a hit, so a box may come several steps after 20 s, always
            // at |x| above 2.
            if(Mathf.Abs(xPos) > 2) {
                t_treasureBox = 0;
                var pos = new Vector3(xPos, 3, 30);
                var tr = PoolManager.ins.GetObjectFromPool(treasureBoxP.tr, pos, Quaternion.identity);
            }
        }

    }

    public void Stop() {
        float initVelZ = velZ;
        // velZ eases from its value at call time to zero over 3 seconds.
        LeanTween.value(gameObject, t => {
            velZ = Mathf.Lerp(initVelZ,0,t);
        }, 0f, 1f, 3f).setEaseInOutSine();
    }

    /// <summary>
    /// Destroys all decorations and both last-shown units' tile instances and sets the new fog
    /// color; destroyed tiles compare equal to null in Unity, so FixedUpdate then spawns tiles from
    /// the new unit.
    /// </summary>
    public void ChangeBg(int _bgIdx) {
        bgIdx = _bgIdx;
        for(int i = 0; i < bgObjInss.Count; i ++) Destroy(bgObjInss[i].gameObject);
        bgObjInss.Clear();
        for(int i = 0; i < bgC.bgInss.Count; i ++) Destroy(bgC.bgInss[i].gameObject);
        for(int i= 0; i < bgN.bgInss.Count; i ++) Destroy(bgN.bgInss[i].gameObject);
        bgC.bgInss.Clear();
        bgN.bgInss.Clear();
        RenderSettings.fogColor = units[_bgIdx].fogColor;
    }

    /// <summary>
    /// Each creature at or above minStage gets weight
    /// spawnCurve((stage-minStage)/(maxStage-minStage)), and chanceFactor holds the running total.
    /// Example: weights 0.5 and 1.5 give factors 0.5 and 2.0, so f = 1.2 returns the second.
    /// Creatures below minStage keep factor 0 and are never picked; with no weight at all the
    /// result is null.
    /// </summary>
    public Creature GetCreaturePrefab(float stage) {
        float sPercent = 0f;
        for(int i = 0; i < creatures.Count; i ++) {
            var iter = creatures[i];
            if(stage < iter.minStage) {
                iter.chanceFactor = 0;
            }else {
                var r = (stage - iter.minStage) * iter.minMaxStageDiffR;
                var v = iter.spawnCurve.Evaluate(r);
                iter.chanceFactor = sPercent + v;
                sPercent += v;
            }
        }

        var f = UnityEngine.Random.Range(0, sPercent);
        for(int i = 0; i < creatures.Count; i ++) {
            var iter = creatures[i];
            if(f < iter.chanceFactor) return iter.creature;
        }
        return null;
    }

    /// <summary>
    /// Returns every creature whose inclusive stage range contains stage, in list order.
    /// </summary>
    public List<Creature> GetCreaturePrefabs(float stage) {
        var res = new List<Creature>();
        for(int i = 0; i < creatures.Count; i ++) {
            var iter = creatures[i];
            if(stage <= iter.maxStage && stage >= iter.minStage) res.Add(iter.creature);
        }
        return res;
    }
}
