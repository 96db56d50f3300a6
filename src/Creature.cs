/*
 * Drives a pooled enemy creature. Each time it is enabled it resets to Idle, rescales its Hp and
 * Pow to the stage or raid level, registers with GM and starts a coroutine state machine. Every
 * 0.1 s that coroutine chooses a target point and decides when to charge and strike the player.
 * FixedUpdate moves the rigidbody toward that point at a smoothed speed that depends on the state.
 * OnHit remembers the state to return to and runs a hit coroutine, which either kills the creature
 * and pools it or pauses the state machine and restarts it.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class Creature : Character
{
    [SerializeField] bool isHumanoid;
    Vector3 targetPos;
    Vector3 lastPos;
    float targetSpeed;
    float lastPosZ;
    float animSpeedFactor;
    /// <summary>
    /// State to resume after a hit. It is captured only outside Knockback and Stun, so a hit
    /// landing during a knockback keeps the earlier state.
    /// </summary>
    Character.State initState;

    [SerializeField] float knockBackChance = 1f;
    [SerializeField] float attackDist = 2.3f;

    float speed = 2;
    float dtMulti = 1;

    protected override void OnEnable()
    {
        // State must be Idle before Init, because Init starts the state machine, which reads it
        // straight away.
        state = State.Idle;
        
        Init(s);
    }

    protected override void OnDisable()
    {
        // Undoes the Add in Init, so a pooled creature is never listed twice.
        GM.ins.creatures.Remove(this);
    }

    public override void Init(S _s)
    {
        s = _s;

        dtMulti = 1;

        if (GM.ins.isOnRaid)
        {
            // For example, raidIdx 2 gives level 605.
            s.l = 5 + GM.ins.raidIdx * 300;
        }
        else
        {
            s.l = Mathf.Max(0, User.ins.s.curStage);
        }
        

        for (int i = 0; i < s.statSs.Count; i++)
        {
            Stat.S t = s.statSs[i];

            // If a stat type appears twice, only the first entry is kept.
            if (!stats.ContainsKey(t.t))
            {
                stats.Add(t.t, t);
            }
        }

        // Hp and Pow grow by 10% per level above 1. Level 5 gives i × 1.4, and level 0 gives i ×
        // 0.9. Setting m afterwards makes the creature start at full Hp.
        stats[Stat.Type.Hp].c = stats[Stat.Type.Hp].i * (1 + 0.1f * (s.l - 1));
        stats[Stat.Type.Hp].m = stats[Stat.Type.Hp].c;

        stats[Stat.Type.Pow].c = stats[Stat.Type.Pow].i * (1 + 0.1f * (s.l - 1));

        GM.ins.creatures.Add(this);

        StartCoroutine("IEnum_fsm");
    }

    public void ReturnToPool()
    {
        PoolManager.ins.ReturnObjToPool(tr);
    }

    protected IEnumerator IEnum_fsm()
    {
        col.enabled = true;
        rg.isKinematic = false;

        anim.Play("loco");

        GM.ins.OnCreatureUiInfoChanged(this);

        // t starts at 11, so the first Idle wait pushes it past 11 and the creature charges at
        // once. After that, only the 1–3 s Idle waits count toward the next charge.
        float t = 11;

        while (true)
        {
            switch (state)
            {
                case State.Idle:

                    targetPos = new Vector3(Random.Range(-5f, 5f), 0, Random.Range(10f, 20f));
                    targetSpeed = 2;

                    float t0 = Random.Range(1f, 3f);
                    yield return new WaitForSeconds(t0);
                    t += t0;

                    if (t > 11)
                    {
                        t = 0;
                        state = State.SkillMove;
                    }

                    break;

                case State.SkillMove:

                    targetSpeed = 6;
                    targetPos = GM.ins.character.rg.position;

                    Vector3 diff = (targetPos - rg.position);
                    float dist = diff.magnitude;

                    // Inside attackDist the creature holds still and plays the attack. Damage is
                    // read from Pow 0.5 s into the swing, and it returns to Idle 0.5 s later.
                    if (dist < attackDist)
                    {
                        state = State.Hold;

                        targetPos = tr.position;

                        anim.CrossFade("attack", 0.04f, 0, 0);
                        yield return new WaitForSeconds(0.5f);
                        float dmg = stats[Stat.Type.Pow].c;

                        // DontRequireReceiver means no error is raised if the player has no OnHit.
                        GM.ins.character.SendMessage("OnHit", new DmgInfo() { dmg = dmg }, SendMessageOptions.DontRequireReceiver);

                        yield return new WaitForSeconds(0.5f);
                        state = State.Idle;
                    }

                    break;

                case State.Knockback:
                case State.Stun:
                    targetSpeed = 0;
                    break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime * dtMulti;
        Vector3 pos = rg.position;
        
        // Speed eases toward targetSpeed by dt × 3 each physics step, so a change from 2 to 6
        // takes several steps.
        speed = Mathf.Lerp(speed, targetSpeed, dt * 3);
        // The z distance moved since the last step, scaled by 25 and smoothed, minus a share of
        // the scroll velocity, so the animation reflects movement relative to the scrolling
        // ground.
        animSpeedFactor = Mathf.Lerp(animSpeedFactor, (lastPosZ - pos.z) * 25, dt * 3) - ScrollManager.ins.velZ * 0.025f;

        anim.SetFloat("speedZ", animSpeedFactor);

        switch (state)
        {
            case State.Idle:

                Vector3 diff = (targetPos - pos);
                float dist = diff.magnitude;

                // The 0.5 dead zone stops the creature jittering once it reaches its target.
                if (dist > 0.5f)
                {
                    rg.MovePosition(pos + diff.normalized * dt * speed);
                }

                break;
            
            case State.SkillMove:

                Vector3 diff1 = (targetPos - pos);
                float dist1 = diff1.magnitude;

                if (dist1 > 0.5f)
                {
                    rg.MovePosition(pos + diff1.normalized * dt * speed);
                }

                break;

            case State.Knockback:
                break;
            case State.Stun:
                break;
            
            case State.Dead:

                // A dead body has no state-machine target and simply drifts with the scroll
                // velocity.
                rg.MovePosition(pos + ScrollManager.ins.vel * dt);
                break;
        }

        lastPosZ = pos.z;
        lastPos = pos;
    }

    void OnHit(DmgInfo d)
    {
        // Hits are ignored after death, so a new hit cannot cancel the death sequence in the hit
        // coroutine.
        if (state == State.Dead)
            return;

        if (state != State.Knockback && state != State.Stun)
        {
            initState = state;
        }

        // Restarting by name cancels the waits of an earlier hit still in progress.
        StopCoroutine("IEnum_onHit");
        StartCoroutine("IEnum_onHit", d);
    }

    IEnumerator IEnum_onHit(DmgInfo d)
    {
        float criChance = User.ins.stats[Stat.Type.CriChance].c;

        // A single roll decides whether the enchant fires. Its id then picks the effect.
        if (Random.Range(0f, 1f) < d.enchant.chance)
        {
            switch (d.enchant.s.id)
            {
                case Skill.Craft.Enchant.Id.CriChance50up:
                    criChance += d.enchant.val;
                    break;

                case Skill.Craft.Enchant.Id.KnockBack:
                    d.force *= 1 + d.enchant.val;
                    break;

                case Skill.Craft.Enchant.Id.Pow30up:
                    d.dmg *= 1 + d.enchant.val;
                    break;

                case Skill.Craft.Enchant.Id.RegenHp:

                    float regenHp = d.dmg * d.enchant.val;

                    var user = GM.ins.character;
                    var hp = user.stats[Stat.Type.Hp];

                    hp.c += regenHp;
                    // The heal is capped at the user's Hp stat, the full Hp a stage starts with.
                    hp.c = Mathf.Min(hp.c, User.ins.stats[Stat.Type.Hp].c);

                    GM.ins.OnCharacterUiInfoChanged(user);

                    break;

                case Skill.Craft.Enchant.Id.Stun:
                    // Setting Stun here sends the hit branch below into the stun wait for the
                    // enchant's duration.
                    state = State.Stun;
                    break;
            }
        }

        // For example, with criRate 0.5 a critical turns 100 damage into 150. The text then shows
        // "CRITICAL!" instead of the number.
        bool isCritical = Random.Range(0f, 1f) < criChance;

        if (isCritical)
        {
            float criRate = User.ins.stats[Stat.Type.CriRate].c;
            d.dmg = d.dmg * (1 + criRate);
            UiUpText.ins.Show(tr.position + uiMarkOffset, "CRITICAL!");
        }
        else
        {
            UiUpText.ins.Show(tr.position + uiMarkOffset, d.dmg.ToString("N0"));
        }

        stats[Stat.Type.Hp].c -= d.dmg;

        GM.ins.OnCreatureUiInfoChanged(this);

        hitEffect.OnHitEffect();

        if (stats[Stat.Type.Hp].c <= 0)
        {
            // Death turns off collision and physics and stops the state machine. After 2.5 s
            // physics resumes, and 1.5 s later the object returns to the pool.
            state = State.Dead;

            col.enabled = false;
            rg.isKinematic = true;

            StopCoroutine("IEnum_fsm");

            anim.CrossFade("die", 0.05f, 0, 0);

            GM.ins.OnCreatureDie(this);

            yield return new WaitForSeconds(2.5f);

            rg.isKinematic = false;


            yield return new WaitForSeconds(1.5f);

            PoolManager.ins.ReturnObjToPool(tr);
        }
        else
        {
            // In these states the hit pauses the state machine. In Idle and the other states the
            // creature only flinches and the state machine keeps running.
            switch (state)
            {
                case State.Hold:
                case State.SkillMove:
                case State.Knockback:
                case State.Stun:

                    anim.CrossFade("hit", 0.05f, 0, 0);
                    rg.AddForce(d.force, ForceMode.Impulse);

                    StopCoroutine("IEnum_fsm");
                    
                    if (state == State.Stun)
                    {
                        yield return new WaitForSeconds(d.enchant.duraiton);
                    }
                    else if (Random.Range(0f, 1f) < knockBackChance)
                    {
                        state = State.Knockback;
                        yield return new WaitForSeconds(1);
                    }
                    else
                    {
                        yield return null;
                    }

                    // Hold comes back as Idle because the interrupted attack never finishes, and
                    // the state machine has no Hold case, so a creature left in Hold would never
                    // act again.
                    if (initState == State.Hold)
                    {
                        state = State.Idle;
                    }
                    else
                    {
                        state = initState;
                    }
                    

                    // The restart re-enables the collider, replays loco and resets the charge
                    // timer, so the next Idle wait starts a new charge.
                    StartCoroutine("IEnum_fsm");
                    break;

                default:

                    anim.CrossFade("hit", 0.05f, 0, 0);
                    rg.AddForce(d.force, ForceMode.Impulse);
                    break;
            }
        }

        yield return null;
    }
}
