/*
 * A soul pickup that Init launches with a random force through its Rigidbody, and that also drifts
 * each frame by ScrollManager.vel. Init must run before Update, which reads scrollM. The first
 * trigger with the character returns it to the pool.
 */
using UnityEngine;

public class PickupSoul : Pickup {
    private ScrollManager scrollM;

    public void Init() {
        scrollM = ScrollManager.ins;
        var forceVec = new Vector3(Random.Range(-300f, 300f), Random.Range(50f, 150f), Random.Range(100f, 400f));
        rg.AddForce(forceVec);
    }

    protected override void Update() {
        base.Update();
        tr.position += scrollM.vel * Time.deltaTime;
    }

    public override void OnTriggerWithLocalCharacter(Character _charadter) {
        if (!isOn) return;
        base.OnTriggerWithLocalCharacter(_charadter);
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
