/*
 * Shows one pet model at a time from the meshes under this object: Awake hides every child
 * renderer and animator, and Init swaps in the one named by the costume.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pet : MonoBehaviour {

    public static Pet ins;

    [SerializeField] Transform rt;
    Animator anim;
    Renderer smr;
    List<Animator> anims = new List<Animator>();
    [SerializeField] List<Renderer> smrs = new List<Renderer>();

    void Awake() {
        ins = this;
        anims = GetComponentsInChildren<Animator>().ToList();
        smrs = GetComponentsInChildren<Renderer>().ToList();
        for(int i = 0; i < smrs.Count; i ++) smrs[i].gameObject.SetActive(false);
        for(int i = 0; i < anims.Count; i ++) anims[i].gameObject.SetActive(false);
    }

    public void Init(Item.Costume.S s) {
        // 기본펫
        if(s == null) {
            // A null costume just hides the currently shown mesh.
            if(smr) smr.gameObject.SetActive(false);
            return;
        }
        if(smr) smr.gameObject.SetActive(false);
        if(anim) anim.gameObject.SetActive(false);
        // The costume's mesh name must match a child renderer, whose animator sits on its parent
        // or, failing that, its grandparent.
        smr = smrs.Find(x => x.name == s.ins.mesh);
        anim = smr.transform.parent.GetComponent<Animator>();
        if(anim == null) anim = smr.transform.parent.parent.GetComponent<Animator>();
        smr.gameObject.SetActive(true);
        anim.gameObject.SetActive(true);
    }
}
