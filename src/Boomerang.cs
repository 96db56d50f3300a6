/*
 * Runs one boomerang through a loop of states. It starts as a physical Forge object that can merge
 * with a twin of the same level, and it also has a copy that waits in a row under GM's queue root.
 * That copy flies out from the character, bounces off walls and enemies, comes back and then
 * returns to the row. A Forge instance spawns its queued copy, called shot, and adds itself to
 * GM.ins.boomerangQ. The character's coroutine later sets the front entry's shot to QtoField, and
 * FixedUpdate carries it through Field and FieldToQ back to Q. Both objects share one S, so
 * ApplyLv shows a Merge level change on both, and the AttackSpeed stat scales all motion.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using Sirenix.Serialization;
using System.Linq;
[System.Serializable]
public class Boomerang : SerializedMonoBehaviour
{
    #region 초기화
    /// <summary>
    /// FixedUpdate reads this phase on every physics step, and SetState applies the matching
    /// collider, layer, physics, scale and shadow settings for each value.
    /// </summary>
    [SerializeField] protected State state;
    /// <summary>
    /// Level data that a Forge object and its queued shot share by reference, so a change to idx is
    /// seen by both.
    /// </summary>
    public S s;
    [SerializeField] Renderer ren; // 투명화 적용하기 위해 마테리얼 링크
    [SerializeField] MeshFilter meshFilter;
    [SerializeField] float life;
    [System.Serializable]
    public class S
    {
        /// <summary>
        /// Index into Info.all and into the user's skillCraftESs.
        /// </summary>
        public int idx;
        /// <summary>
        /// Set only when Init runs in the Forge state, pointing at the Forge object; Merge uses it
        /// to reach that object and its shot.
        /// </summary>
        [System.NonSerialized] public Boomerang ins;
        /// <summary>
        /// Shallow copy: idx is copied and ins still refers to the same Forge object. It gives each
        /// extra one-time boomerang an S object apart from the shared one.
        /// </summary>
        public S Clone()
        {
            return (S)MemberwiseClone();
        }
    }
    void Awake()
    {
        tr = transform;
        rg = GetComponent<Rigidbody>();
        aSource = GetComponent<AudioSource>();
        queueRotSpeed = UnityEngine.Random.Range(500f, 1000f);
    }
    [SerializeField] Transform targetTr;
    [SerializeField] Transform meshTr;
    /// <summary>
    /// For Forge, s.ins must be set before SetState, because SetState(Forge) creates the shot that
    /// shares this S, and Merge later reaches both through s.ins. The damage source is GM's current
    /// character, and the hit count and timer restart.
    /// </summary>
    public void Init(S _s, State _state)
    {
        s = _s;
        state = _state;
        if (state == State.Forge)
            s.ins = this;

        charac = GM.ins.character;
        d = new DmgInfo() { dmg = 10f, from = charac };
        // Runs before ApplyLv, so in Forge the shot already exists and ApplyLv also passes the
        // mesh and texture on to it.
        SetState(state);
        ApplyLv(s.idx);
        hitCnt = 0f;
        lMask = 513;
        // Copies the after-image material once, so the texture set in ApplyLv does not change the
        // shared asset for every boomerang.
        if (!isMatAfterImgCopied)
            mat_afterImg = new Material(mat_afterImg);
        isMatAfterImgCopied = true;
        t = 0f;
    }

    [SerializeField] Transform p_hit = default;
    [SerializeField] Transform p_hitNoSound = default;
    [HideInInspector] public Transform tr;
    [HideInInspector] public Rigidbody rg;
    /// <summary>
    /// A queued shot has origin set to its Forge object and shot null, and a Forge object has shot
    /// set. The extra one-time boomerangs have both null, which is how Field decides to pool them
    /// when they return.
    /// </summary>
    [HideInInspector] public Boomerang origin = null;
    [HideInInspector] public Boomerang shot = null;
    /// <summary>
    /// Position at the end of the previous Field step; the sphere cast starts here, so the path
    /// between two steps is still checked.
    /// </summary>
    Vector3 oldPos;

    Character charac;
    DmgInfo d;
    [SerializeField] AnimationCurve curve_rotDamp = default;
    [SerializeField] AnimationCurve curve_speed = default;
    [SerializeField] Material mat_afterImg;
    bool isMatAfterImgCopied;

    [SerializeField] AudioClip ac_shot;
    [SerializeField] AudioClip ac_merge;
    AudioSource aSource;
    [SerializeField] Transform mergePtc;

    /// <summary>
    /// Effects keyed by battle skill id. They start on launch when that skill is active and stop
    /// when the flight ends.
    /// </summary>
    [SerializeField]
    Dictionary<string, ParticleSystem> ptcs;
    #endregion
    float queueRotSpeed;
    public class Info
    {
        public int idx;
        public string name;
        public float powMulti = 1f;
        public string assetName;
        /// <summary>
        /// Indexed by S.idx, so entry order must match idx; Merge stops at the last entry.
        /// </summary>
        public static List<Info> all;
        /// <summary>
        /// Builds the table once, on first use of Info. powMulti rises by 0.5 per idx, from 1 at
        /// idx 0 to 15.5 at idx 29, and OnHit multiplies the Pow stat by it.
        /// </summary>
        static Info()
        {
            var tempL = new List<Info>();
            tempL.Add(new Info(0, "나무 부메랑", "Wood boomerang", 1f, ""));
            tempL.Add(new Info(1, "인디언 부메랑", "Indian Boomerang", 1.5f, ""));
            tempL.Add(new Info(2, "여름 부메랑", "Summer Boomerang", 2f, ""));
            tempL.Add(new Info(3, "표범무늬 부메랑", "Leopard boomerang", 2.5f, ""));
            tempL.Add(new Info(4, "상어 부메랑", "Shark Boomerang", 3f, ""));
            tempL.Add(new Info(5, "갈메기 부메랑", "Seagull boomerang", 3.5f, ""));
            tempL.Add(new Info(6, "비비드 부메랑", "Vivid Boomerang", 4f, ""));
            tempL.Add(new Info(7, "세발 부메랑", "Tripod Boomerang", 4.5f, ""));
            tempL.Add(new Info(8, "둥근 부메랑", "Rounded boomerang", 5f, ""));
            tempL.Add(new Info(9, "소드 부메랑", "Sword boomerang", 5.5f, ""));
            tempL.Add(new Info(10, "직각자 부메랑", "Ruler boomerang", 6f, ""));
            tempL.Add(new Info(11, "토끼 부메랑", "Rabbit boomerang", 6.5f, ""));
            tempL.Add(new Info(12, "미꾸라지 부메랑", "Loach Boomerang", 7f, ""));
            tempL.Add(new Info(13, "컴파스 부메랑", "Compass boomerang", 7.5f, ""));
            tempL.Add(new Info(14, "권총 부메랑", "Pistol boomerang", 8f, ""));
            tempL.Add(new Info(15, "양말 부메랑", "Socks boomerang", 8.5f, ""));
            tempL.Add(new Info(16, "라켓 부메랑", "Racket boomerang", 9f, ""));
            tempL.Add(new Info(17, "보라 도끼", "Purple axe", 9.5f, ""));
            tempL.Add(new Info(18, "고등어", "Mackerel", 10f, ""));
            tempL.Add(new Info(19, "신사의 부메랑", "Gentleman boomerang", 10.5f, ""));
            tempL.Add(new Info(20, "회오리 부메랑", "Tornado boomerang", 11f, ""));
            tempL.Add(new Info(21, "닌자 부메랑", "Ninja boomerang", 11.5f, ""));
            tempL.Add(new Info(22, "비행기", "Airplane", 12f, ""));
            tempL.Add(new Info(23, "아다만티움 방패", "Adamantium Shield", 12.5f, ""));
            tempL.Add(new Info(24, "천둥 망치", "Thunder hammer", 13f, ""));
            tempL.Add(new Info(25, "스컬 부메랑", "Skull boomerang", 13.5f, ""));
            tempL.Add(new Info(26, "얼음 부메랑", "Ice boomerang", 14f, ""));
            tempL.Add(new Info(27, "악마 도끼", "Devil axe", 14.5f, ""));
            tempL.Add(new Info(28, "살라만더 도끼", "Salamander axe", 15f, ""));
            tempL.Add(new Info(29, "궁극의 도끼", "Ultimate axe", 15.5f, ""));


            all = tempL;

        }
        public Info(int _idx, string _koNmae, string _enName, float _powMulti, string assetName)
        {
            idx = _idx;
            // JLang.Get picks between the Korean and the English string.
            name = JLang.Get(_koNmae, _enName);
            powMulti = _powMulti;
        }
        Mesh mesh_;
        /// <summary>
        /// Loaded lazily and cached: idx 7 loads the mesh of Boomerangs/7. The texture uses the
        /// same path, and the icon loads from IconsBoomerang/b7.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (mesh_ == null)
                    mesh_ = Resources.Load<MeshFilter>("Boomerangs/" + idx).sharedMesh;
                return mesh_;
            }
            private set { }
        }
        Texture2D tex_;
        public Texture2D tex
        {
            get
            {
                if (tex_ == null)
                    tex_ = Resources.Load<Texture2D>("Boomerangs/" + idx);
                return tex_;
            }
            private set { }
        }

        Sprite icon_;

        public Sprite icon
        {
            get
            {
                if (icon_ == null)
                    icon_ = Resources.Load<Sprite>("IconsBoomerang/b" + idx);
                return icon_;
            }
            private set { }
        }
    }
    /// <summary>
    /// Shows the level stored in s.idx. It sets the mesh and puts the main texture on both the
    /// renderer's material and the copied after-image material. A Forge object passes the call on
    /// to its shot, which holds the same S and so shows the same idx.
    /// </summary>
    public void ApplyLv(int lv)
    {
        var info = Info.all[s.idx];
        meshFilter.mesh = info.mesh;
        ren.material.SetTexture("_MainTex", info.tex);
        mat_afterImg.SetTexture("_MainTex", info.tex);
        if (shot)
            shot.ApplyLv(lv);
    }
    int lMask;
    [HideInInspector] public bool isOneTime;
    /// <summary>
    /// All states except Forge turn the collider off, move the hierarchy to layer 15 and make the
    /// body kinematic without gravity, and the queue and transit states also use half scale and no
    /// shadow. Forge is a full-size, colliding physics object on layer 16, the layer that
    /// OnCollisionEnter searches.
    /// </summary>
    public void SetState(State _state)
    {
        state = _state;
        switch (state)
        {
            case State.Field:
                hitCnt = 0f;
                GetComponent<Collider>().enabled = false;
                JMethod.ChangeLayersRecursively(tr, 15);
                rg.useGravity = false;
                rg.isKinematic = true;
                tr.localScale = Vector3.one * 1f;
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                break;

            case State.QtoField:
                GetComponent<Collider>().enabled = false;
                // The two transit states restart t because it is the growing Lerp factor of their
                // moves.
                t = 0f;
                JMethod.ChangeLayersRecursively(tr, 15);
                rg.useGravity = false;
                rg.isKinematic = true;
                tr.localScale = Vector3.one * 0.5f;
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                break;

            case State.Q:
                GetComponent<Collider>().enabled = false;
                JMethod.ChangeLayersRecursively(tr, 15);
                rg.useGravity = false;
                rg.isKinematic = true;
                tr.localScale = Vector3.one * 0.5f;
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                break;

            case State.FieldToQ:
                GetComponent<Collider>().enabled = false;
                t = 0f;
                JMethod.ChangeLayersRecursively(tr, 15);
                rg.useGravity = false;
                rg.isKinematic = true;
                tr.localScale = Vector3.one * 0.5f;
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                break;

            case State.Forge:
                GetComponent<Collider>().enabled = true;
                JMethod.ChangeLayersRecursively(tr, 16);
                rg.useGravity = true;
                rg.isKinematic = false;
                tr.localScale = Vector3.one * 1f;
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                // Forge spawns a pooled copy of itself as the queued shot. Setting shot.shot to
                // null keeps the copy from acting as a Forge object, and Init(s, Q) hands it the
                // same S.
                shot = PoolManager.ins.GetObjectFromPool(tr, Vector3.zero, Quaternion.identity).GetComponent<Boomerang>();
                shot.origin = this;
                shot.shot = null;
                shot.Init(s, State.Q);
                shot.tr.SetParent(GM.ins.boomerangQRoot);
                // The queue lists Forge objects, not shots. Each shot's slot is its index times
                // 0.65 on the root's local x, so the third entry, at index 2, sits at x 1.3.
                GM.ins.boomerangQ.Add(this);
                var order = GM.ins.boomerangQ.IndexOf(this);
                shot.tr.localPosition = Vector3.zero + new Vector3(order * 0.65f, 0f, 0f);

                break;
        }
    }

    float t;
    float t_afterImg;
    float hitCnt;
    void FixedUpdate()
    {
        // AttackSpeed scales every timer and speed below. At 1.5, one fixed step advances t by 1.5
        // steps' worth, and subMul shortens the after-image timings by the same factor.
        float mul = User.ins.stats[Stat.Type.AttackSpeed].c;

        float subMul = 1f / mul;
        float dt = Time.fixedDeltaTime * mul;
        switch (state)
        {
            case State.Field:
                t += dt;

                // With no target set, the boomerang returns to the character.
                if (targetTr == null)
                {
                    targetTr = charac.tr;
                }
                // Aims one unit above the target; subMag is the distance that decides when the
                // flight ends.
                Vector3 sub = (targetTr.position + new Vector3(0f, 1f, 0f)) - tr.position;
                float subMag = sub.magnitude;
                // The curves are read at a tenth of t, so at t=2, the earliest point a flight can
                // end, they are read at 0.2.
                float t2 = t * 0.1f;
                float rotDamp = curve_rotDamp.Evaluate(t2) * 35f;
                float speed = curve_speed.Evaluate(t2) * 15f * dt;

                // rotDamp limits how fast it turns toward the target, so it arcs instead of
                // snapping, then moves along its own forward.
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(sub), dt * rotDamp);
                tr.position = tr.position + tr.forward * speed;
                meshTr.rotation *= Quaternion.Euler(0f, 1600f * dt, 0f);


                // Each time t_afterImg passes 0.035/mul, it spawns a pooled copy of the spinning
                // mesh with the after-image material. The copy's tint alpha fades from 0.2 to 0
                // over 0.3/mul, and then the copy returns to the pool.
                if (t_afterImg > 0.035f * subMul)
                {
                    t_afterImg = 0f;
                    var afterImg = PoolManager.ins.GetObjectFromPool(meshTr, tr.position, tr.rotation);
                    var mr = afterImg.GetComponent<MeshRenderer>();
                    afterImg.GetComponent<MeshFilter>().sharedMesh = meshFilter.sharedMesh;
                    mr.material = mat_afterImg;
                    afterImg.position = meshTr.position;
                    afterImg.rotation = meshTr.rotation;
                    afterImg.localScale = meshTr.localScale;
                    var mat = mr.material;
                    LeanTween.value(afterImg.gameObject, (float t) =>
                    {
                        mat.SetColor(ShaderHelper.tintColor, new Color(0.5f, 0.5f, 0.5f, t));
                    }, 0.2f, 0f, 0.3f * subMul).setOnComplete(() => PoolManager.ins.ReturnObjToPool(afterImg));
                }
                else
                {
                    t_afterImg += dt;
                }

                RaycastHit hit;
                // Sweeps a sphere of radius 0.55 from last step's position for twice this step's
                // travel, against the layers in lMask.
                if (Physics.SphereCast(oldPos, 0.55f, tr.forward, out hit, speed * 2f, lMask))
                {
                    var target = hit.transform.gameObject;
                    hitCnt++;
                    // Layer 0 hits bounce without damage and set t to 0.3 per hit counted so far,
                    // enemy hits included. The third hit sets t to 0.9, which rewinds the curves
                    // and delays the return.
                    if (target.layer == 0) // 레이어를 Default() 벽?
                    {
                        t = 0.3f * hitCnt;
                        tr.forward = Vector3.Reflect(tr.forward, hit.normal);
                        if (p_hitNoSound)
                            PoolManager.ins.GetObjectFromPool(p_hitNoSound, hit.point, Quaternion.FromToRotation(p_hitNoSound.forward, hit.normal));
                    }
                    else if (!target.CompareTag(d.from.tag))
                    {
                        // Objects that don't share the character's tag take damage; objects with
                        // that tag are passed through.
                        OnHit(hit, target);
                    }
                }
                // The flight ends once t exceeds 2 and the boomerang is within 1.5 units of the
                // aim point. The extra one-time copies have neither origin nor shot and go back to
                // the pool. Otherwise the object is reparented and its origin is added to the end
                // of the queue.
                if (t > 2f && subMag < 1.5f)
                {
                    if (!origin && !shot)
                        PoolManager.ins.ReturnObjToPool(tr);
                    else
                    {
                        tr.SetParent(GM.ins.boomerangQRoot);
                        GM.ins.boomerangQ.Add(origin);
                        SetState(State.FieldToQ);
                    }
                    foreach (var p in ptcs)
                        p.Value.Stop();
                }

                oldPos = tr.position;
                break;
            case State.FieldToQ:
                t += dt * 1f;
                // Heads for its slot plus 0.35 on x; the Q state then slides it the remaining
                // 0.35.
                var order = GM.ins.boomerangQ.IndexOf(origin);
                Vector3 qPos = Vector3.zero + new Vector3(order * 0.65f + 0.35f, 0f, 0f);
                var dist = Vector3.Distance(tr.localPosition, qPos);
                // t grows every step and Lerp clamps it, so at t=1 the move lands on the target.
                // With a 0.02 fixed step and AttackSpeed 1, that takes 50 steps.
                tr.localPosition = Vector3.Lerp(tr.localPosition, qPos, t);
                tr.rotation = Quaternion.LookRotation(tr.forward, GM.ins.boomerangQRoot.up);
                meshTr.localRotation *= Quaternion.Euler(0f, 1000f * dt, 0f);
                if (dist < 0.1f)
                {
                    SetState(State.Q);
                }
                break;
            case State.Q:
                var order2 = GM.ins.boomerangQ.IndexOf(origin);
                // Moves toward its slot by 5*dt of the gap each step, so when the front entry
                // leaves the queue, the rest slide left one slot.
                tr.localPosition = Vector3.Lerp(tr.localPosition, Vector3.zero + new Vector3(order2 * 0.65f, 0f, 0f), dt * 5f);
                tr.rotation = Quaternion.identity;
                meshTr.rotation = Quaternion.identity;
                break;
            case State.QtoField:
                t += dt * 1f;
                // Flies to the character's center; as in FieldToQ, t reaching 1 finishes the move.
                var cPos = charac.tr.position + charac.centerOffset;
                var dist2 = Vector3.Distance(tr.position, cPos);
                tr.position = Vector3.Lerp(tr.position, cPos, t);
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(charac.tr.forward, Vector3.up), t);
                meshTr.localRotation *= Quaternion.Euler(0f, 1000f * dt, 0f);
                if (dist2 < 0.1f)
                {
                    // On arrival it launches. GM's aim arrow sets the direction, the shot sound
                    // plays at a random pitch, matching skill effects start, and extra one-time
                    // boomerangs spawn.
                    SetState(State.Field);
                    tr.forward = GM.ins.bDirArrow.forward;
                    aSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                    aSource.PlayOneShot(ac_shot, 0.4f);
                    foreach (var p in ptcs)
                    {
                        // Only effects whose key matches a currently active battle skill id are
                        // started.
                        if (GM.ins.curBattleSkillAs.Exists(x => x.s.id == p.Key))
                            p.Value.Play();
                    }
                    // The stat is truncated to a count. The first extra turns 25 degrees to the
                    // left of the character's facing, and each later one turns 25 degrees to the
                    // right.
                    var cnt = (int)User.ins.stats[Stat.Type.AdditionalB].c;
                    for (int i = 0; i < cnt; i++)
                    {
                        var t0 = PoolManager.ins.GetObjectFromPool(tr, tr.position, Quaternion.LookRotation(charac.tr.forward));
                        var b0 = t0.GetComponent<Boomerang>();
                        b0.origin = null;
                        b0.shot = null;
                        b0.isOneTime = true;
                        // Each extra gets its own shallow clone of S. With origin and shot null,
                        // it is pooled at the end of its flight instead of rejoining the queue.
                        b0.Init(s.Clone(), State.Field);
                        float angle = i == 0 ? -25f : 25f;
                        b0.tr.rotation = charac.tr.rotation * Quaternion.Euler(0f, angle, 0f);
                    }


                }

                break;
            case State.Forge:
                break;
        }
    }
    /// <summary>
    /// Damage is the Pow stat times this level's powMulti: Pow 20 at idx 3 (2.5) deals 50. The
    /// enchant comes from the craft entry at the same idx. Capping t at 1.5 stops an enemy hit from
    /// pushing the flight clock past that point. The boomerang then reflects off the hit normal,
    /// and the target gets OnHit with the DmgInfo if it has such a method.
    /// </summary>
    void OnHit(RaycastHit hit, GameObject hitGo)
    {
        var info = Info.all[s.idx];
        d.dmg = User.ins.stats[Stat.Type.Pow].c * info.powMulti;
        d.force = tr.forward * 7.5f;
        var es = User.ins.s.skillCraftESs[s.idx];
        d.enchant = es.ins;
        t = Mathf.Min(t, 1.5f);
        tr.forward = Vector3.Reflect(tr.forward, hit.normal);
        hitGo.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);

        if (p_hit)
            PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.FromToRotation(p_hit.forward, hit.normal));
    }

    float lastColT = 0f;
    /// <summary>
    /// Only the Forge object that GM marks as boomerangToMerge reacts, and at most once per 0.1 s,
    /// counted from the start of a check. It looks within 0.25 units on layer 16 for another
    /// boomerang with the same idx and merges the first match into itself.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (Time.time < lastColT + 0.1f)
            return;
        if (state != State.Forge)
            return;
        if (GM.ins.boomerangToMerge != this)
            return;
        lastColT = Time.time;
        Boomerang b0 = null;
        var cols = Physics.OverlapSphere(tr.position, 0.25f, 1 << 16).ToList();
        for (int i = 0; i < cols.Count; i++)
        {
            if (cols[i].transform == tr)
                continue;
            var b = cols[i].GetComponent<Boomerang>();
            if (b.s.idx == s.idx)
            {
                b0 = b;
                break;
            }
        }
        if (b0)
        {
            bool isMerge = Merge(s, b0.s);
            if (isMerge)
            {
                PoolManager.ins.GetObjectFromPool(mergePtc, tr.position, Quaternion.identity);
                aSource.PlayOneShot(ac_merge);
            }
        }
    }
    /// <summary>
    /// Merges s1 into s0: s1's forge object and shot go back to the pool and are removed from the
    /// lists, and s0 moves up one idx. Nothing is changed when s0's idx is locked or the last one.
    /// </summary>
    public static bool Merge(S s0, S s1)
    {
        if (s0.idx >= Info.all.Count - 1)
            return false;

        bool isLocked = User.ins.s.bLocks[s0.idx];
        if (isLocked)
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("부메랑이 잠겨있습니다.", "The boomerang is locked"), 1f, false, true);
            return false;
        }

        PoolManager.ins.ReturnObjToPool(s1.ins.shot.tr);
        PoolManager.ins.ReturnObjToPool(s1.ins.tr);
        // Merging two idx 4 boomerangs leaves one at idx 5, whose powMulti is 3.5.
        s0.idx++;
        s0.ins.ApplyLv(s0.idx);
        User.ins.s.bSs.Remove(s1);
        GM.ins.boomerangQ.Remove(s1.ins);
        GM.ins.OnBoomerangChnaged();

        // BIdxMax keeps the highest idx reached, and BMerge counts merges.
        User.ins.SetRecord(Record.Type.BIdxMax, Mathf.Max(s0.idx, User.ins.GetRecordV(Record.Type.BIdxMax)));
        User.ins.SetRecord(Record.Type.BMerge, User.ins.GetRecordV(Record.Type.BMerge) + 1);

        return true;
    }
    /// <summary>
    /// Field is the flight and Q is waiting in the row; QtoField and FieldToQ are the moves between
    /// them, and Forge is the physical object that can merge.
    /// </summary>
    public enum State
    {
        Field,
        QtoField,
        Q,
        FieldToQ,
        Forge,
    }
}
