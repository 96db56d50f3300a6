/*
 * Draws a lightning bolt as a LineRenderer trail that chases a target actor in fixed 0.02 s steps.
 * When it arrives, it can fork into up to two cloned bolts aimed at the nearest other targets.
 * Init resolves the target and resets the trail before the stepping coroutine starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ShotElectirc : Shot {
	Transform targetTr;
	[SerializeField] LineRenderer lr;
	Material mat;
	Vector3 pos = new Vector3();
	List<Vector3> poss = new List<Vector3> ();
	public override void Init(DmgInfo _d)
	{
		base.Init (_d);
		if(d.to == null){
			var a = Detector.GetClosestActor(d.from.tag, tr.position,tr, 30, 256);
			// With nobody in range the bolt goes straight back to the pool.
			if (a == null) { PoolManager.ins.ReturnObjToPool(d.p, this); return; }
			targetTr = a.tr;
		}else{
			targetTr = d.to.tr;
		}
		mat = lr.material;
		poss.Clear ();
		pos = tr.position;
		StartCoroutine("IEnum_update");
	}
	IEnumerator IEnum_update(){
		// The fixed step is set here and overrides any inspector value.
		delT = 0.02f;
		var isReached = false;
		var isSubShotGenerated = false;
		while (true) {
			mat.mainTextureOffset += new Vector2 (-7 * delT, 0);
			var diff = (targetTr.position) - pos;
			// The chase speed is proportional to distance and capped at 20 units per second. At
			// 0.5 units away the speed is 10, so the head moves 0.2 per step.
			pos += Vector3.ClampMagnitude(diff * 20, 20) * delT;
			isReached = Vector3.Distance (pos, targetTr.position) < 0.3f;
			// While travelling, the list holds at most 15 points. At 15 the oldest is dropped, so
			// the trail stays about 14 to 15 points long.
			if (poss.Count < 15) {
				if (isReached == false) {
					poss.Add (pos);
				} else {
					if (poss.Count > 0) {
						poss.RemoveAt (0);
					}
					if (isSubShotGenerated == false) {
						isSubShotGenerated = true;
						// Each fork has a leftSubShotCnt one lower than its parent, which bounds
						// how deep the chain goes. Forks start at the reached target and use the
						// same pool prefab.
						if (d.leftSubShotCnt > 0) {
							var ts = Detector.GetClosestTargets (d.from.tag, targetTr.position,targetTr, 20, 256);
							var targetCnt = Mathf.Min (ts.Count, 2);
							for (int i = 0; i < targetCnt; i++) {
								var d2 = (DmgInfo)d.Clone ();
								d2.leftSubShotCnt--;
								d2.to = ts [i].GetComponent<Actor> ();
								var sp = PoolManager.ins.GetShot (d2.p, targetTr.position, Quaternion.LookRotation (d2.to.tr.position - targetTr.position));
								sp.Init (d2);
							}
						}
					}
				}
			} else {
				if (poss.Count > 0) {
					poss.RemoveAt (0);
				}
			}
			lr.positionCount = poss.Count;
			for (int i = 0; i < poss.Count; i++) {
				lr.SetPosition (i, poss [i]);
			}
			// The bolt is returned only after arriving and after its trail has shrunk to nothing.
			if (isReached == true && poss.Count <= 0) {
				PoolManager.ins.ReturnObjToPool(d.p, this);
			}
			yield return new WaitForSeconds (delT);
		}
	}
}
