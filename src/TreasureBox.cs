/*
 * Pooled box that drifts with the scroll and, when clicked, releases one flying money object whose
 * amount is credited only when its flight ends.
 */
using DG.Tweening;
using UnityEngine;

public class TreasureBox : MonoBehaviour {

    public Transform tr;
    [SerializeField] Rigidbody rg;


    public void OnClick() {
        var moneyType = Money.Type.Ruby;
        var moneyAmount = 1f;
        var f = UnityEngine.Random.Range(0f, 1f);
        // Under 0.2 gives Dia (20%), under 0.6 Emerald (40%), otherwise the default Ruby (40%).
        if(f < 0.2f) moneyType = Money.Type.Dia;
        else if(f < 0.6f) moneyType = Money.Type.Emerald;
        for(var i = 0; i < 1; i ++) {
            var m3d = PoolManager.ins.GetObjectFromPool(Money.infos[moneyType].p3d.tr, tr.position + Vector3.up, Quaternion.identity).GetComponent<Money3D>();
            m3d.Init(() => {
                User.ins.AddMoney(moneyType, moneyAmount);
            });
        }

        PoolManager.ins.ReturnObjToPool(tr);
    }

    void FixedUpdate() {
        var dt = Time.fixedDeltaTime;
		rg.MovePosition(rg.position + ScrollManager.ins.vel * dt);

        // Returned to the pool once it scrolls past z -5.
        if(rg.position.z < -5) {
            PoolManager.ins.ReturnObjToPool(tr);
        }
	}
}
