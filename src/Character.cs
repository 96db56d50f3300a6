/*
 * Runs the player's character. Init builds HP from the user's stats, collects the non-particle
 * renderers, equips saved costumes and starts a coroutine that throws boomerangs. The coroutine
 * pulls the front of GM's boomerang queue at intervals set by AttackSpeed and hands its shot to
 * Boomerang's QtoField state. Costume changes switch renderers found by mesh name and keep the hit
 * effect's renderer list current. Battle skills play particle and animation pairs, and OnHit
 * subtracts damage and reports death to GM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Linq;
public class Character : Actor
{
    #region 초기화
    [SerializeField] [FoldoutGroup("Ref")] protected Transform meshRoot; // 메쉬가 담긴 트랜스폼
    [SerializeField] [FoldoutGroup("Ref")] protected Collider col; // 콜라이더
    [SerializeField] [FoldoutGroup("Ref")] protected HitEffect hitEffect; // 히트 이팩트
    public S s;

    public enum State
    {
        Idle,
        Hold,
        Run,
        SkillMove,
        Knockback,
        Stun,
        Dead
    }

    [ReadOnly] public State state = State.Idle;
    public bool isLocal;
    /// <summary>
    /// The S equipped in each slot, or null when the slot is empty; SetCostume reads it to unequip
    /// and hide the previous piece.
    /// </summary>
    Dictionary<Item.Costume.Type, Item.Costume.S> curCostumes = new Dictionary<Item.Costume.Type, Item.Costume.S>() {
        { Item.Costume.Type.Head, null },
        { Item.Costume.Type.Upper, null },
        { Item.Costume.Type.Lower, null },
        { Item.Costume.Type.Bag, null },
        { Item.Costume.Type.Pet, null }
    };
    /// <summary>
    /// Init adds only Hp; OnHit reads and writes its c.
    /// </summary>
    [NonSerialized] public Dictionary<Stat.Type, Stat.S> stats = new Dictionary<Stat.Type, Stat.S>();
    [HideInInspector] public Animator anim;
    [HideInInspector] public Rigidbody rg;
    [SerializeField] [FoldoutGroup("Ref")] List<Renderer> rens; // 메쉬(의상)를 끄고 키vky 해주기 위한 렌더러들
    [SerializeField] [FoldoutGroup("Ref")] public List<BattleSkillEffect> bSkillEffects;
    [SerializeField] Transform p_hit = default;

    int aniHashSpeed;
    int aniHashMoveX;
    int aniHashMoveY;
    int obstacleCheckMask = 1537;
    [System.Serializable]
    public class S
    {
        public int l;
        public List<Stat.S> statSs;
    }
    protected virtual void Awake()
    {
        rg = tr.GetComponent<Rigidbody>();
        anim = meshRoot.GetComponent<Animator>();
    }
    /// <summary>
    /// HP starts full at the user's Hp stat. Renderers are gathered before InitCosutme because
    /// SetCostume finds meshes by name in that list.
    /// </summary>
    public virtual void Init(S cS)
    {
        s = cS;

        var id = User.ins.s.id;
        var hpMax = User.ins.stats[Stat.Type.Hp].c;
        fullName = new JLang.Data(id, id);
        stats.Add(Stat.Type.Hp, new Stat.S() { i = hpMax, c = hpMax });
        rens = GetComponentsInChildren<Renderer>().ToList();
        rens = rens.FindAll(x => x.GetType() != typeof(ParticleSystemRenderer));
        InitCosutme();

        GM.ins.OnCharacterUiInfoChanged(this);
        StartCoroutine("IEnum_fsm");
    }
    float moveX;
    float t;
    /// <summary>
    /// For a real equip, ss is the user's saved entry with the same set and type. In preview, ss is
    /// the item's own S and isEquiped flags stay as they are. The previous piece's renderer is
    /// hidden and the new one is shown with its texture from Characters/&lt;tex&gt;; pets go to Pet
    /// instead.
    /// </summary>
    public void SetCostume(Item.Costume c, bool isJustSelect = false) // 의상 장작
    {
        var ss = User.ins.s.costumeSs.Find(x => x.setId == c.s.setId && x.type == c.s.type);
        if (isJustSelect) // 제작창 프리뷰용 <- 의상을 장착하는 게 아니라 설명창에서 옷만 갈아입혀 보여주기목적
            ss = c.s;
        var curCostumeS = curCostumes[c.s.type];

        switch (ss.type)
        {
            case Item.Costume.Type.Pet:
                if (curCostumeS != null && !isJustSelect)
                {
                    curCostumeS.isEquiped = false;
                }
                Pet.ins.Init(ss); // 펫 관련 처리는 펫에서
                break;
            default: // 아니면 다 이거
                if (curCostumeS != null)
                {
                    if (!isJustSelect)
                        curCostumeS.isEquiped = false;

                    rens.Find(x => x.name == curCostumeS.ins.mesh).gameObject.SetActive(false);
                }
                var ren = rens.Find(x => x.name == ss.ins.mesh);
                if (ren)
                {
                    ren.gameObject.SetActive(true);
                    ren.material.SetTexture("_MainTex", Resources.Load<Texture>("Characters/" + ss.ins.tex));
                }
                break;
        }

        if (!isJustSelect)
            ss.isEquiped = true;

        curCostumes[ss.type] = ss;
        // Hit flashes apply only to renderers currently shown.
        hitEffect.rens = rens.FindAll(x => x.gameObject.activeSelf);
    }
    /// <summary>
    /// Hides every renderer and clears the pet first, so only costumes marked as equipped end up
    /// shown.
    /// </summary>
    public void InitCosutme()
    {
        for (int i = 0; i < rens.Count; i++)
        {
            rens[i].gameObject.SetActive(false);
        }
        Pet.ins.Init(null);

        for (int i = 0; i < User.ins.s.costumeSs.Count; i++)
        {
            if (User.ins.s.costumeSs[i].isEquiped)
                SetCostume(User.ins.s.costumeSs[i].ins);
        }
    }
    #endregion
    #region 스킬
    [System.Serializable]
    public class BattleSkillEffect
    {
        [ValueDropdown("GetIds")] public string id;
        public ParticleSystem ptc;
        public string ani;
        public static List<string> GetIds()
        {
            List<string> l = new List<string>();
            for (int i = 0; i < Skill.Battle.Active.all.Count; i++)
            {
                l.Add(Skill.Battle.Active.all[i].s.id);
            }
            return l;
        }
    }
    /// <summary>
    /// Finds the effect by skill id. Turning it on plays its particle and animation state, and
    /// turning it off stops the particle and cross-fades back to loco.
    /// </summary>
    public void UseActiveBattleSkill(Skill.Battle.Active.S s, bool isOn)
    {
        var be = bSkillEffects.Find(x => x.id == s.id);
        if (isOn)
        {
            be.ptc.Play();
            anim.Play(be.ani);
        }
        else
        {
            be.ptc.Stop();
            anim.CrossFade("loco", 0.1f);
        }


    }
    #endregion
    /// <summary>
    /// After a 2 s delay, checks the queue every 1/AttackSpeed seconds, so every 0.5 s at 2. A
    /// throw happens only once the front shot is within 0.1 of slot 0. Removing its origin lets the
    /// remaining shots slide up one slot.
    /// </summary>
    IEnumerator IEnum_fsm()
    {

        yield return new WaitForSeconds(2f);
        while (true)
        {
            float mul = User.ins.stats[Stat.Type.AttackSpeed].c;
            var dt = 1f / mul;
            if (GM.ins.boomerangQ.Count > 0)
            {
                var b = GM.ins.boomerangQ[0].shot;
                if (b.tr.localPosition.x < 0.1f)
                {
                    b.tr.SetParent(null);
                    b.SetState(Boomerang.State.QtoField);
                    GM.ins.boomerangQ.Remove(b.origin);
                    anim.CrossFade("throw000", 0.05f, 1, 0f);
                }
            }
            yield return new WaitForSeconds(dt);
        }


    }

    void FixedUpdate()
    {
        // The locomotion blend follows the scroll speed, scaled by 0.6.
        anim.SetFloat("moveY", ScrollManager.ins.velZ * 0.6f);
    }
    /// <summary>
    /// Hits after HP reaches 0 are ignored, so OnLCharacterDie runs once per death: 30 HP taking 50
    /// drops to -20 and triggers it. The flash and hit particle are skipped while GM's isOnCustume
    /// is set.
    /// </summary>
    void OnHit(DmgInfo d)
    {
        var hp = stats[Stat.Type.Hp].c;
        if (hp <= 0f)
        {
            return;
        }
        if (!GM.ins.isOnCustume)
        {
            hitEffect.OnHitEffect();
            if (p_hit)
                PoolManager.ins.GetObjectFromPool(p_hit, tr.position + centerOffset, Quaternion.identity);
        }
        hp -= d.dmg;
        stats[Stat.Type.Hp].c = hp;
        GM.ins.OnCharacterUiInfoChanged(this);
        if (hp <= 0f)
            GM.ins.OnLCharacterDie();
    }
}
