/*
 * Plays hit feedback for an object: pooled blood particles and a blood pool, a brief material
 * flash, pooled debris thrown with random impulses, and a short LeanTween position shake. All
 * spawns go through PoolManager.ins and are placed relative to the transform cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class HitEffect : MonoBehaviour {
	[System.Serializable]
	public class Debris {
		[HorizontalGroup("H")]
		[HideLabel]
		public Transform prefab;
		[HorizontalGroup("H")]
		[HideLabel]
		public int quantity;
	}
	
	[SerializeField] Transform p_bloodPtc;
	[SerializeField] Transform p_bloodPool;
	[SerializeField] Debris[] debriss;
	public List<Renderer> rens;
	Transform tr;

	void Awake() {
		tr = transform;
	}
	public void OnHitEffect() {
		if(!gameObject.activeInHierarchy){ return; }
		// Starting by name lets a repeat hit stop the previous flash first, so the 0.15 s timer
		// restarts instead of two coroutines setting _Add.
		StopCoroutine("IEnum_onHitEffect");
		StartCoroutine("IEnum_onHitEffect");
	}
	IEnumerator IEnum_onHitEffect(){
		Vector3 randPos = Random.insideUnitSphere*0.3f;
		if(p_bloodPtc){
			PoolManager.ins.GetObjectFromPool(p_bloodPtc, tr.position + Vector3.up * 1.5f, tr.rotation);
		}
		if(p_bloodPool){
			PoolManager.ins.GetObjectFromPool(p_bloodPool,tr.position + new Vector3(randPos.x,0,randPos.z), Quaternion.Euler(0,Random.Range(0f,360f),0));
		}
		for(int i = 0 ; i < rens.Count ; i++){
			// Reading material gives each renderer its own material instance, so only this object
			// flashes; _Add is set back to 0 after 0.15 s.
			rens[i].material.SetFloat("_Add", 10);
		}
		yield return new WaitForSeconds(0.15f);
		for(int i = 0 ; i < rens.Count ; i++){
			rens[i].material.SetFloat("_Add", 0);
		}
	}
	
	/// <summary>
	/// 조각나는 파편 효과 생성
	/// </summary>
	public void ExplodeDebris() {
		for(int i = 0, i_len = debriss.Length; i < i_len ; i++) {
			Debris debris = debriss[i];
			for(int j = 0, j_len = debris.quantity; j < j_len ; j++){
				Transform tDebris = PoolManager.ins.GetObjectFromPool(debris.prefab, tr.position + new Vector3(0,1.5f,0), tr.rotation);
				Rigidbody rigDebris = tDebris.GetComponent<Rigidbody>();
				rigDebris.maxAngularVelocity = 50;
				// Pooled debris can keep the motion it had when returned, so that motion is zeroed
				// before the new impulse.
				rigDebris.velocity = Vector3.zero;
				rigDebris.angularVelocity = Vector3.zero;
				rigDebris.AddForce(new Vector3(Random.Range(-10f,10f),Random.Range(10f,20f), Random.Range(0f,10f)), ForceMode.Impulse);
				rigDebris.AddTorque(Random.insideUnitSphere * 50, ForceMode.Impulse);
			}
		}
	}

	/// <summary>
	/// 타격시의 떨림 효과
	/// </summary>
	public void Shake() {
		Vector3 posTarget = tr.position + Random.insideUnitSphere*0.15f;
		LeanTween.move(gameObject, posTarget, 0.1f).setEaseShake();
	}
}
