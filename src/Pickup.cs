/*
 * Base for collectable objects. While isContactWithMagnet is set, the object moves toward the
 * character at magnetForce scaled by curve_forMagnet. Once its z falls below minZ, it returns
 * itself to the pool. OnEnable resets isOn, and OnTriggerWithLocalCharacter clears it, so each
 * reuse is collected once.
 */
using UnityEngine;

public class Pickup: Actor {
    public Rigidbody rg;
    public float amount;
    protected bool isOn;
    protected bool isContactWithMagnet;
    protected Character character;
    protected float magnetRadiusR;
    protected float magnetForce;
    [SerializeField] protected AnimationCurve curve_forMagnet; 
    [SerializeField] protected float minZ;

    protected override void OnEnable() {
        isOn = true;
        isContactWithMagnet = false;
    }

    protected override void OnDisable() {
    }

    protected virtual void Update() {

        if (isContactWithMagnet) {
            Vector3 diff = character.tr.position - tr.position;
            Vector3 dir = diff.normalized;
            float dist = diff.magnitude;
            // magnetRadiusR turns distance into the curve's input. For example, 0.5 with a gap of
            // 4 reads the curve at 2.
            var speedRate = curve_forMagnet.Evaluate(dist * magnetRadiusR);
            tr.position += dir * magnetForce * speedRate * Time.deltaTime;
        }

        if (tr.position.z < minZ) {
            PoolManager.ins.ReturnObjToPool(tr);
        }
    }

    public virtual void OnTriggerWithLocalCharacter(Character _charadter) {
        if (!isOn) return;

        isOn = false;
    }
}
