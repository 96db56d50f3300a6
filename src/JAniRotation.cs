/*
 * Spins the object by angSpeed degrees per second; if randomizing is on, each enable picks a
 * random vector no longer than the original.
 */
using UnityEngine;

public class JAniRotation : MonoBehaviour {
	[SerializeField] Vector3 angSpeed;
	[SerializeField] bool isRandomizeOnEnable;
	Transform tr;
	float mag;

	void Awake() {
		tr = transform;
		mag = angSpeed.magnitude;
	}
	private void OnEnable() {
		if(isRandomizeOnEnable) {
			angSpeed = Random.insideUnitSphere * mag;
		}
	}
	void Update () {
		tr.rotation *= Quaternion.Euler(angSpeed * Time.deltaTime);
	}
}
