/*
 * Base for projectiles: holds inspector settings for layers, reflect and pierce counts, lifetime
 * and damage falloff, caches the transform, and spawns the pooled hit effect. Subclasses override
 * Init to reset their per-shot state.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Shot : MonoBehaviour {
	[FoldoutGroup("Shot")] public LayerMask lmask_attackable;
	[FoldoutGroup("Shot")] public int reflectCnt;
	[FoldoutGroup("Shot")] public int penatrateCnt;	
	[FoldoutGroup("Shot")] public float life = 3;
	[FoldoutGroup("Shot")] public float delT = 0.03f;
	[FoldoutGroup("Shot")] public float dmgReduceRateOnReflect = 0.1f;
	[FoldoutGroup("Shot")] public float dmgReduceRateOnPenatrate = 0.2f;
	[FoldoutGroup("Shot")] public Transform p_hit;
	[FoldoutGroup("Shot")] public Vector3 hitOffset;
	[FoldoutGroup("Shot")] public bool isHitFaceNormal;
	[FoldoutGroup("Shot")] public Buff.S buffS;
	[HideInInspector] public Transform tr;
	protected DmgInfo d;
	/// <summary>
	/// Working copies of the counts, so spending them leaves the inspector values unchanged.
	/// </summary>
	protected int reflectCnt_;
	protected int penatrateCnt_;
	protected virtual void Awake() {
		tr = transform;
	}
	public virtual void Init(DmgInfo _d) {
		d = _d;
	}
	public virtual void DoHitEffect(RaycastHit hit) {
		if(!p_hit) { return; }
		if(isHitFaceNormal){
			// FromToRotation turns the prefab's forward onto the surface normal, so the effect
			// faces out of the surface.
			PoolManager.ins.GetObjectFromPool(p_hit, hit.point+hitOffset, Quaternion.FromToRotation(p_hit.forward, hit.normal));
		}else {
			PoolManager.ins.GetObjectFromPool(p_hit, hit.point+hitOffset, p_hit.rotation);
		}
	}
}
