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
        base.OnTriggerWithLocalCharacter(_charadter);
        // Goes back to the pool on every trigger, including repeats after isOn has been cleared.
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
