using UnityEngine;

/// <summary>
/// Also moves with the scroll velocity; Init must run before the first Update or scrollM is null.
/// </summary>
public class PickupCoin: Pickup {
    private ScrollManager scrollM;

    public void Init(float _amount) {
        scrollM = ScrollManager.ins;
        amount = _amount;
    }

    protected override void Update() {
        base.Update();
        tr.position += scrollM.vel * Time.deltaTime;
    }

    public override void OnTriggerWithLocalCharacter(Character _charadter) {
        // Only the first trigger returns it to the pool; a repeat would queue it twice.
        if (!isOn) return;
        base.OnTriggerWithLocalCharacter(_charadter);
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
