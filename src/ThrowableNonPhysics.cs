/*
 * Moves a thrown object with hand-integrated gravity on a fixed delT tick. Each step is
 * sphere-cast to find contacts. The object bounces a set number of times, then either damages what
 * it touches or comes to rest and expires. Arrows stick into what they hit and return to the pool
 * three seconds later.
 */
using UnityEngine;

public class ThrowableNonPhysics : Shot {
	[SerializeField] int maxBounceCnt = 3;
	[SerializeField] float bounceFactor = 0.3f;
	Vector3 vel;
	Vector3 oldPos;
	RaycastHit hit;
	Vector3 gravity;
	[SerializeField] float gravityMultiflier = 1f;
	[SerializeField] bool isDestroyOnHit;
	[SerializeField] bool isFaceVelDir;
	[SerializeField] bool isArrow;
	[SerializeField] bool isDmgOnHit;
	[SerializeField] Transform meshRoot;
	Transform hitTr;
	TrailRenderer trail;
	int bounceCnt;
	float leftLife;
	float t_deltaT;
	bool isStoped;

	protected override void Awake()
	{
		base.Awake ();
		trail = GetComponent<TrailRenderer> ();
		// Gravity is scaled once here, so changing the multiplier later has no effect.
		gravity = Physics.gravity * gravityMultiflier;
	}

	public override void Init(DmgInfo _d)
	{
		// The trail is cleared so a reused pooled object does not streak from its old position.
		trail.Clear ();
		leftLife = life;
		d = _d;
		vel = tr.forward * _d.speed;
		oldPos = tr.position;
		// A shot that is destroyed on hit gets no bounces, so its first contact counts as the hit.
		bounceCnt = (isDestroyOnHit == true) ? 0 : maxBounceCnt;
		isStoped = false;
		enabled = true;
	}

	void Update()
	{
		t_deltaT += Time.deltaTime;
		if (t_deltaT < delT) {
			return;
		}
		t_deltaT = 0f;
		leftLife -= delT;
		if (leftLife > 0) {
			if (isStoped == false) {
				vel += gravity * delT;
				tr.position += vel * delT;
				Vector3 diff = tr.position - oldPos;
				// The 0.3 radius sphere sweeps from the last position to the new one along this
				// step's movement.
				if (Physics.SphereCast (oldPos, 0.3f, diff, out hit, diff.magnitude, lmask_attackable)) {
					if (bounceCnt > 0) {
						tr.position = hit.point + hit.normal * 0.05f;
						// The object is pushed 0.05 off the surface, and its reflected speed is
						// scaled down. With a factor of 0.3, a speed of 10 becomes 3.
						vel = Vector3.Reflect (vel, hit.normal) * bounceFactor;
						bounceCnt--;
					} else {
						hitTr = hit.transform;
						if (hitTr && d.from && isDestroyOnHit) {
							// A hit on the shooter's own tag changes nothing unless it is tagged
							// H, and the shot keeps flying.
							if (hitTr.CompareTag (d.from.tag) == false || hitTr.CompareTag ("H") == true) {
								if (p_hit) {
									var t = PoolManager.ins.GetObjectFromPool (p_hit, hit.point, p_hit.rotation * Quaternion.FromToRotation (p_hit.forward, hit.normal));
									t.SendMessage ("Init", d, SendMessageOptions.DontRequireReceiver);
								}
								hitTr.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
								if (isArrow) {
									enabled = false;
									tr.SetParent (hitTr);
									// The arrow stays parented to what it hit for 3 s. It is then
									// returned, and its parent is reset to the pool root.
									LeanTween.delayedCall (3, () => {
										PoolManager.ins.ReturnObjToPoolAndSetParentToPoolRoot (d.p, this);
									});
								} else {
									PoolManager.ins.ReturnObjToPool (d.p, this);
								}
							}
						} else {
							isStoped = true;
							tr.position = hit.point;
							// Setting life to zero makes the next tick return the object to the
							// pool.
							leftLife = 0;
						}
					}
				}
				oldPos = tr.position;
				if (isFaceVelDir) {
					meshRoot.forward = vel;
				}
			}
		} else {
			PoolManager.ins.ReturnObjToPool (d.p, this);
		}
	}
}
