/*
 * Shakes the camera rig by easing its local position and rotation toward random offsets, and
 * stores field-of-view and near-clip settings. DoHitShake runs a timed burst in a coroutine that
 * scales the shake by ACurveManager.ins.zozzz, then restores the values saved before the burst.
 * The static ins is the last instance to wake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CamEffect : MonoBehaviour {
	public static CamEffect ins;
	[SerializeField] Transform tr;
	Camera cam;
	
	Vector3 randPos;
	Vector3 randAng;
	Coroutine coru_doHitShake;

	float shakePosFactor;
	float shakeAngFactor;
	/// <summary>
	/// Seconds between new random targets; the default 0.02 draws a new target about fifty times a
	/// second.
	/// </summary>
	float randPosAngInterval = 0.02f;
	float shakeLerpDamp = 30;
	float t;
	/// <summary>
	/// Saved when a burst starts while none is running, and written back when the burst ends.
	/// </summary>
	float initShakePosFactor, initShakeAngFactor, initRandPosAngInterval, initShakeLerpDamp;
	float fov = 50;
	float refFov;
	float fovDamp = 3;

	void Awake() {
		ins = this;
		cam = GetComponentInChildren<Camera>();
	}
	public void ToggleOn() {
		this.enabled = true;
	}
	public void SetClipDistMin(float _dist) {
		cam.nearClipPlane = _dist;
	}
	public void SetFov(float _fov, float _fovDamp) {
		fov = _fov;
		fovDamp = _fovDamp;
	}
	public void SetShake(float _shakePosFactor, float _shakeAngFactor, float _randPosAngInterval=0.02f, float _shakeLerpDamp=30) {
		shakePosFactor = _shakePosFactor;
		shakeAngFactor = _shakeAngFactor;
		randPosAngInterval = _randPosAngInterval;
		shakeLerpDamp = _shakeLerpDamp;
	}
	protected void UpdateShakeAndFov(float _delT) {
		t += _delT;
		// Targets are redrawn only after the interval; between redraws each frame lerps closer to
		// the same target, which smooths the jitter.
		if(t > randPosAngInterval) {
			randPos = Random.insideUnitSphere;
			randAng = Random.insideUnitSphere;
			t = 0;
		}
		// The lerp factor is _delT*shakeLerpDamp: at 60 fps and damp 30 it is 0.5, so the rig
		// covers half the remaining gap each frame.
		tr.localPosition = Vector3.Lerp(tr.localPosition, randPos*shakePosFactor, _delT*shakeLerpDamp);
		tr.localRotation = Quaternion.Lerp(tr.localRotation, Quaternion.Euler(randAng*shakeAngFactor), _delT*shakeLerpDamp);
	}
	public void DoHitShake(float _shakePosFactor, float _shakeAngFactor, float _duration, float _randPosAngInterval=0.02f, float _shakeLerpDamp=30) {
		// An inactive object cannot start coroutines, so the call is ignored.
		if(!gameObject.activeSelf) { return; }
		// A running burst is replaced, but the saved values from before the first burst are kept,
		// so a chain of hits still restores them.
		if(coru_doHitShake != null) {
			StopCoroutine(coru_doHitShake);
		} else {
			initShakePosFactor = shakePosFactor;		initShakeAngFactor = shakeAngFactor;
			initRandPosAngInterval = randPosAngInterval;	initShakeLerpDamp = shakeLerpDamp;
		}
		coru_doHitShake = StartCoroutine(IEnum_doHitShake(_duration, _shakePosFactor, _shakeAngFactor, _randPosAngInterval, _shakeLerpDamp));
	}
	/// <summary>
	/// 특정 시간동안 카메라 shake 시킴
	/// </summary>
	protected IEnumerator IEnum_doHitShake(float _duration, float _shakePosFactor, float _shakeAngFactor, float _randPosAngInterval, float _shakeLerpDamp) {
		float t = 0;
		// With a duration of 0.5, tSpan is 2 and t reaches 1 after half a second of unscaled time,
		// so the burst also runs while timeScale is zero.
		float tSpan = 1f/_duration;
		randPosAngInterval = _randPosAngInterval;
		shakeLerpDamp = _shakeLerpDamp;
				
		while(t < 1) {
			t += Time.unscaledDeltaTime*tSpan;
			float amountFactor = ACurveManager.ins.zozzz.Evaluate(t);
			shakePosFactor = _shakePosFactor*amountFactor;
			shakeAngFactor = _shakeAngFactor*amountFactor;
			UpdateShakeAndFov(Time.unscaledDeltaTime);
			yield return null;
		}
		shakePosFactor = initShakePosFactor;		shakeAngFactor = initShakeAngFactor;
		randPosAngInterval = initRandPosAngInterval;		shakeLerpDamp = initShakeLerpDamp;
		tr.localPosition = Vector3.zero;
		coru_doHitShake = null;
	}
}
