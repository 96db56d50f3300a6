/*
 * Builds shot, effect and pickup prefabs in code, registers them with Resources, takes copies from
 * PoolManager and steps the simulation to check movement, damage and return to the pool. Start
 * zeroes crit chance and seeds the random generator, so damage figures come out exact. Dispose
 * runs after each test and fails it if any engine error was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Shots' prefabs built as their callers would, fired behind the character (-z); every test runs clean.
public class ShotTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so this check runs once
	/// per test.
	/// </summary>
	public void Dispose() => Assert.Empty(Engine.errors);

	/// <summary>
	/// Layer masks: Ground is bit 0 (1) and Actors is bits 8 and 9 (256 + 512 = 768); each Shot
	/// prefab gets 769.
	/// </summary>
	const int Ground = 1, Actors = 1 << 8 | 1 << 9;
	static PoolManager Pool => PoolManager.ins;
	static readonly Quaternion Q = Quaternion.identity;
	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

	static void Start()
	{
		World.StartGame();
		// With crit chance 0 every hit deals exactly its dmg; seed 7 fixes the remaining random
		// choices.
		User.ins.stats[Stat.Type.CriChance].c = 0f;
		UnityEngine.Random.InitState(7);
	}

	// A prefab as its caller builds it: an asset that never wakes.
	static T Prefab<T>(string name, Action<T> set = null, Type type = null) where T : Component
	{
		T c = null;
		Engine.Build(() =>
		{
			var go = new GameObject(name);
			// Reuses an existing component of the requested type or adds one. The optional type
			// lets a Shot-typed prefab carry a subclass, as in the thrown-shot theory.
			c = (T)(go.GetComponent(type ?? typeof(T)) ?? go.AddComponent(type ?? typeof(T)));
			if (c is Shot shot)
				shot.lmask_attackable = Ground | Actors;
			set?.Invoke(c);
			Resources.Register("Test/" + name, go);
		});
		return c;
	}

	static T Fire<T>(T p, Vector3 pos, Vector3 dir, float speed, Actor to = null, float dmg = 100f) where T : Shot
	{
		// Takes a pooled copy facing dir and inits it as fired by the character, with the enchant
		// from the first craft skill slot.
		var s = (T)Pool.GetShot(p, pos, Quaternion.LookRotation(dir));
		s.Init(new DmgInfo { dmg = dmg, speed = speed, from = GM.ins.character, to = to, p = p, enchant = User.ins.s.skillCraftESs[0].ins });
		return s;
	}

	// Creatures wander: each is placed just before its shot.
	static Creature Enemy(float x, float z) =>
		Pool.GetObjectFromPool(Resources.Load<Creature>("Creatures/Slime").tr, V(x, 0f, z), Q).GetComponent<Creature>();

	static float Hp(Creature c) => c.stats[Stat.Type.Hp].c;
	static bool On(Component c) => c.gameObject.activeSelf;

	[Fact]
	public void PoolHandsOutNamedCopiesUnderTheirRootAndTakesThemBack()
	{
		Start();
		var fx = Prefab<Transform>("fx");
		var a = Pool.GetObjectFromPool(fx, Vector3.one, Q);
		var b = Pool.GetObjectFromPool(fx, Vector3.zero, Q);
		var root = a.parent;
		// The pool keeps one root per prefab, named after it, under the pool transform; each copy
		// gets the prefab's name and the requested position.
		Assert.True(a.name == "fx" && root.name == "fx" && root.parent == Pool.transform && b.parent == root && a.position == Vector3.one);
		Pool.ReturnObjToPool(a);
		Assert.False(On(a));
		// A returned copy is deactivated and handed out first the next time.
		Assert.True(Pool.GetObjectFromPool(fx, Vector3.up, Q) == a && On(a) && a.position == Vector3.up);
		a.SetParent(null);
		// A copy detached from its root is put back under the root on return.
		Pool.ReturnObjToPoolAndSetParentToPoolRoot(a);
		Pool.ReturnObjToPool(fx, b);
		Assert.True(a.parent == root && !On(b));
		Assert.Same(a, Pool.GetObjectFromPool(fx, Vector3.zero, Q));
		b.SetParent(null);
		Pool.ReturnObjToPool(Pool.GetObjectFromPool(fx, Vector3.zero, Q), "fx");
		Assert.True(b.parent == root && !On(b));

		var stray = new GameObject("stray").transform;
		// An object the pool has never seen gets its own root, named after it, and is reused from
		// there.
		Pool.CheckAndReturnObjToPool(stray);
		Assert.True(!On(stray) && stray.parent.name == "stray" && stray.parent.parent == Pool.transform);
		Assert.Same(stray, Pool.GetObjectFromPool(stray, Vector3.zero, Q));

		var p = Prefab<Shot>("shot");
		var s = Pool.GetShot(p, Vector3.one, Q);
		Assert.True(s.name == "shot" && s.tr.parent.name == "shot");
		Pool.ReturnObjToPool(p, s);
		Assert.True(!On(s) && Pool.GetShot(p, Vector3.zero, Q) == s);
		var s2 = Pool.GetShot(p, Vector3.zero, Q);
		s2.tr.SetParent(null);
		Pool.ReturnObjToPoolAndSetParentToPoolRoot(p, s2);
		// s is in use, so the pool makes a new copy s2; returning it puts it under the same root,
		// inactive.
		Assert.True(s2 != s && s2.tr.parent == s.tr.parent && !On(s2));
	}

	[Fact]
	public void BulletReflectsPiercesHitsEnemiesOnceAndEndsInThePool()
	{
		Start();
		Bullet Make(string n, int reflect, int pierce) => Prefab<Bullet>(n, b =>
		{
			(b.reflectCnt, b.penatrateCnt) = (reflect, pierce);
			Scenes.Set(b, "trails", new[] { b.gameObject.AddComponent<TrailRenderer>() });
		});
		var bounce = Make("bounce", 1, 0);
		var s = Fire(bounce, V(0f, 1f, -30f), Vector3.right, 30f);
		Device.Step(0.1f);
		// 30 units/s for 0.1 s moves the bullet from x 0 to x 3.
		Assert.Equal(3f, s.tr.position.x, 0);
		Device.Step(0.2f);          // off WallR
		// Straight on it would reach x 9 by now; it is below 6.5 and heading along -x instead.
		Assert.True(s.tr.position.x < 6.5f && s.tr.forward.x < -0.99f);
		var e = Enemy(-2f, -30f);
		var h = Hp(e);
		Device.Step(0.3f);          // into the enemy at 10% damage
		// 10% of 100 is 10; the bullet then leaves play because it has no pierces.
		Assert.True(Hp(e) == h - 10f && !On(s));
		// The same pooled copy is reused. It is still active at 2.9 s and gone by 3.1 s, which
		// brackets its life.
		Assert.Same(s, Fire(bounce, V(0f, 1f, -40f), -Vector3.forward, 30f));
		Device.Step(2.9f);
		Assert.True(On(s));
		Device.Step(0.2f);          // end of life
		Assert.False(On(s));

		var e1 = Enemy(-2f, -50f);
		var e2 = Enemy(-5f, -50f);
		// Stunned so they stay in place while the slow bullet reaches them.
		e1.state = e2.state = Character.State.Stun;
		// Slow enough that the ray reaches e1 on several frames: one pierce each, full damage first.
		s = Fire(Make("pierce", 0, 2), V(2f, 1f, -50f), -Vector3.right, 5f, null, 10f);
		Device.Step(2.5f);
		// e1 loses only the full 10 although the ray reaches it on several frames, and e2 loses 2;
		// the bullet then goes back to the pool.
		Assert.True(Hp(e1) == h - 10f && Hp(e2) == h - 2f && !On(s));
	}

	[Fact]
	public void GuidedShotHomesOnItsTargetAndHitsIt()
	{
		Start();
		var e = Enemy(0f, -20f);
		var h = Hp(e);
		// Straight on it would pass the enemy 5 units wide.
		var p = Prefab<ShotGuided>("guided");
		var s = Fire(p, V(-5f, 1f, -30f), V(1f, 0f, 1f), 20f, e, 10f);
		Device.Step(1f);
		Assert.True(Hp(e) == h - 10f && !On(s));
		// Fired again from the pool without a target, it flies straight.
		var e2 = Enemy(-5f, -20f);
		Assert.Same(s, Fire(p, V(-5f, 1f, -30f), Vector3.forward, 20f, null, 10f));
		Device.Step(1f);
		// Fired again from the pool with no target, the copy hits e2 straight ahead at x -5, and e
		// loses nothing more.
		Assert.True(Hp(e2) == h - 10f && Hp(e) == h - 10f && !On(s));
	}

	// An actor the bolts may pick: they search layer 8 (mask 256).
	static Actor Target(float x, float z)
	{
		var go = new GameObject("target", typeof(SphereCollider)) { layer = 8, tag = "Enemy" };
		go.transform.position = V(x, 1f, z);
		return go.AddComponent<Actor>();
	}

	[Fact]
	public void ElectricBoltReachesTheClosestActorAndChainsToTwoNearby()
	{
		Start();
		var p = Prefab<ShotElectirc>("bolt", b => Scenes.Set(b, "lr", b.gameObject.AddComponent<LineRenderer>()));
		Target(0f, -30f);
		var b1 = Target(4f, -30f);
		var b2 = Target(-4f, -32f);
		Target(0f, -38f);           // third nearest: not chained
		// The first target, at distance 5, is the closest to z -25; leftSubShotCnt 1 lets the hit
		// send further bolts.
		var s = (ShotElectirc)Pool.GetShot(p, V(0f, 1f, -25f), Q);
		s.Init(new DmgInfo { from = GM.ins.character, p = p, leftSubShotCnt = 1 });
		var lr = s.GetComponent<LineRenderer>();
		Device.Step(0.2f);
		// After 0.2 s the line has reached past z -26, towards the first target.
		Assert.True(lr.positionCount > 1 && lr.GetPosition(lr.positionCount - 1).z < -26f);
		Device.Step(2f);
		// After 2 s the pool root holds three bolts, the first and two chained ones, all inactive.
		var bolts = s.tr.parent.Cast<Transform>().ToList();
		Assert.True(bolts.Count == 3 && !bolts.Any(On));
		// Each chained bolt aims at a point 4 units ahead of it. From (0, -30), b1 is 4 away and
		// b2 about 4.47, while the last target is 8 away, so b1 and b2 are picked.
		var aims = bolts.Where(t => t != s.tr).Select(t => t.position + t.forward * 4f).ToList();
		Assert.True(aims.Any(v => (v - b1.tr.position).magnitude < 0.5f) && aims.Any(v => (v - b2.tr.position).magnitude < 0.5f));
		// With nobody in range a bolt goes back to the pool.
		s = (ShotElectirc)Pool.GetShot(p, V(0f, 1f, 25f), Q);
		s.Init(new DmgInfo { from = GM.ins.character, p = p });
		Assert.False(On(s));
	}

	[Fact]
	public void EjectMissileTurnsToTheClosestEnemyPiercesItAndHitsTheWall()
	{
		Start();
		// One pierce and a constant speed curve make its path easy to predict.
		var p = Prefab<ShotEjectMissile>("missile", m => { m.penatrateCnt = 1; Scenes.Set(m, "curve_speed", AnimationCurve.Linear(0f, 1f, 1f, 1f)); });
		var e = Enemy(4f, -10f);
		// Layer 8 puts the enemy in the layer the missile searches.
		e.gameObject.layer = 8;
		var h = Hp(e);
		var s = Fire(p, Vector3.up, -Vector3.forward, 30f, null, 10f);
		Device.Step(0.5f);          // ejected backwards
		Assert.True(s.tr.position.z < -2f && s.tr.forward.z < -0.99f);
		Device.Step(2f);
		// After turning to the enemy at x 4 it deals 10, pierces and stops at the right wall near
		// x 6.5.
		Assert.True(Hp(e) == h - 10f && !On(s) && Mathf.Abs(s.tr.position.x - 6.5f) < 1f);   // stays at the wall
	}

	[Fact]
	public void BoomerangShotFliesOutBouncesHitsAndComesBackToTheThrower()
	{
		Start();
		var p = Prefab<ShotBoomerang>("boomerang", b =>
		{
			b.life = 10f;
			var mesh = new GameObject("mesh", typeof(MeshRenderer));
			mesh.transform.SetParent(b.transform, false);
			Scenes.Set(b, "meshTr", mesh.transform);
			// The rotation damp curve rises from 0 to 1 between 0.15 and 0.2; the speed curve
			// stays at 1.
			Scenes.Set(b, "curve_rotDamp", AnimationCurve.Linear(0.15f, 0f, 0.2f, 1f));
			Scenes.Set(b, "curve_speed", AnimationCurve.Linear(0f, 1f, 1f, 1f));
		});
		var e = Enemy(-4f, -2f);
		var h = Hp(e);
		// Thrown along -x at the enemy at x -4 with a 10 s life.
		var s = Fire(p, V(0f, 1f, -2f), -Vector3.right, 25f, null, 5f);
		var imgs = s.tr.Cast<Transform>().Where(t => t.name == "mesh(Clone)").ToList();
		float far = 0f;
		for (int i = 0; i < 150 && On(s); i++)
		{
			Device.Step(1f / 30f);
			// Tracks the furthest x reached after it turns back, which must stay below the wall at
			// 6.5.
			far = Mathf.Max(far, s.tr.position.x);
			if (i == 10)
				Assert.Contains(imgs, t => t.parent == null && On(t));   // after-images left behind
		}
		Assert.True(!On(s) && far > 5f && far < 6.5f && Hp(e) <= h - 5f);   // back off the enemy, off WallR
		// It ends within 1.5 units of a point one unit above the character.
		Assert.True((s.tr.position - GM.ins.character.tr.position - Vector3.up).magnitude < 1.5f);
	}

	[Theory]
	[InlineData(typeof(ThrowableNonPhysics))]
	[InlineData(typeof(ThrowableNonPhysicsSpherecast))]
	public void ThrownShotFallsBouncesThenStopsOrSticksInItsTarget(Type type)
	{
		Start();
		// A 14 × 1 × 20 floor centred at y -0.5 has its top at y 0 and spans z -50 to -30.
		var floor = new GameObject("floor").AddComponent<BoxCollider>();
		(floor.size, floor.transform.position) = (V(14f, 1f, 20f), V(0f, -0.5f, -40f));
		Shot Make(string n, int bounces, bool arrow) => Prefab<Shot>(n, t =>
		{
			t.gameObject.AddComponent<TrailRenderer>();
			Scenes.Set(t, "maxBounceCnt", bounces);
			Scenes.Set(t, "isDestroyOnHit", arrow);
			Scenes.Set(t, "isArrow", arrow);
		}, type);
		var s = Fire(Make("rock", 1, false), V(0f, 5f, -45f), V(0f, -1f, 1f), 20f);
		var ps = new List<Vector3> { s.tr.position };
		for (int i = 0; i < 90 && On(s); i++)
		{
			Device.Step(1f / 30f);
			ps.Add(s.tr.position);
		}
		// The first step where y rises marks the bounce.
		int up = Enumerable.Range(2, ps.Count - 2).First(i => ps[i].y > ps[i - 1].y);   // bounced
		// The z step after the bounce is 0.3 of an early step, so the bounce keeps 30% of the
		// forward speed.
		Assert.Equal(0.3f, (ps[up + 1].z - ps[up].z) / (ps[2].z - ps[1].z), 2);
		Assert.True(!On(s) && Mathf.Abs(s.tr.position.y) < 0.05f);   // stopped on the second contact

		var e = Enemy(0f, -50f);
		var h = Hp(e);
		// The arrow deals 10, then parents to the enemy and stays active until somewhere between
		// 3.1 s and 3.3 s after firing.
		s = Fire(Make("arrow", 0, true), V(0f, 1.2f, -55f), Vector3.forward, 30f, null, 10f);
		Device.Step(0.3f);
		Assert.True(Hp(e) == h - 10f && s.tr.parent == e.tr);   // sticks
		Device.Step(2.8f);
		Assert.True(On(s));
		Device.Step(0.2f);
		Assert.True(!On(s) && s.tr.parent.name == "arrow");
		if (type != typeof(ThrowableNonPhysicsSpherecast)) return;

		// Out of life in the air, its expiry effect shows where it is.
		var lob = Make("lob", 0, false);
		(lob.p_hit, lob.life) = (Prefab<Transform>("expiry"), 0.2f);
		// Fired upward with a 0.2 s life, it runs out in the air, and its p_hit copy from the pool
		// sits where the shot ended.
		s = Fire(lob, V(0f, 5f, -45f), Vector3.up, 5f);
		Device.Step(0.5f);
		Assert.True(!On(s) && (Pool.transform.Find("expiry").GetChild(0).position - s.tr.position).magnitude < 0.01f);
	}

	[Fact]
	public void EffectsFlashShakeSpinAndGoBackToThePool()
	{
		Start();
		var c = GM.ins.character;
		var fx = c.GetComponent<HitEffect>();
		var ren = c.GetComponentInChildren<SkinnedMeshRenderer>();
		fx.rens.Add(ren);
		// The blood particle returns after 0.5 s and the blood pool after 0.3 s, with no vertical
		// move.
		Scenes.Set(fx, "p_bloodPtc", Prefab<PoolObject>("blood", o => Scenes.Set(o, "delayToPool", 0.5f)).transform);
		Scenes.Set(fx, "p_bloodPool", Prefab<PoolObject>("pool", o => { Scenes.Set(o, "delayToPool", 0.3f); Scenes.Set(o, "posYmove", 0f); }).transform);
		Scenes.Set(fx, "debriss", new[] { new HitEffect.Debris { prefab = Prefab<Rigidbody>("debris").transform, quantity = 2 } });
		fx.OnHitEffect();
		var b = Pool.transform.Find("blood").GetChild(0);
		var bp = Pool.transform.Find("pool").GetChild(0);
		// The hit sets _Add to 10 and places the blood at y 1.5; after 0.2 s _Add is back to 0.
		Assert.True(ren.material.GetFloat("_Add") == 10f && b.position.y == 1.5f);
		Device.Step(0.2f);
		Assert.Equal(0f, ren.material.GetFloat("_Add"));
		Device.Step(0.2f);
		// At 0.4 s the blood pool has gone back while the blood particle is still active.
		Assert.True(!On(bp) && On(b));
		Device.Step(1.2f);          // sinks to y -1 over 1 s, then back to the pool
		Assert.True(!On(b) && Mathf.Abs(b.position.y + 1f) < 0.01f);

		fx.ExplodeDebris();
		var ds = Pool.transform.Find("debris").Cast<Transform>().Select(d => d.GetComponent<Rigidbody>().lastForce.y).ToList();
		// Each of the two debris pieces gets an upward force of 10 to 20.
		Assert.True(ds.Count == 2 && ds.All(y => y >= 10f && y <= 20f));
		var p0 = c.tr.position;
		fx.Shake();
		Device.Step(0.05f);
		// Shake moves the character for a moment; by 0.15 s it is back where it started.
		Assert.NotEqual(p0, c.tr.position);
		Device.Step(0.1f);
		Assert.Equal(p0, c.tr.position);

		var shake = Device.Find("CamRig/shake").transform;
		// SetShake sets the private shakePosFactor to 0.01, read back by reflection below; the hit
		// shake moves the shake transform and leaves it at zero by 0.6 s.
		CamEffect.ins.SetShake(0.01f, 0f);
		CamEffect.ins.DoHitShake(1f, 5f, 0.5f);
		Device.Step(0.2f);
		Assert.True(shake.localPosition.magnitude > 0.05f);
		Device.Step(0.4f);
		Assert.Equal(Vector3.zero, shake.localPosition);
		Assert.Equal(0.01f, (float)typeof(CamEffect).GetField("shakePosFactor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CamEffect.ins));
		CamEffect.ins.SetClipDistMin(0.5f);
		Assert.Equal(0.5f, Device.Find("shake/Main Camera").GetComponent<Camera>().nearClipPlane);

		// Spinning at 90° per second about y for 1 s gives 90°.
		var t = Pool.GetObjectFromPool(Prefab<JAniRotation>("spin", j => Scenes.Set(j, "angSpeed", V(0f, 90f, 0f))).transform, Vector3.zero, Q);
		Device.Step(1f);
		Assert.Equal(90f, t.eulerAngles.y, 0);
	}

	[Fact]
	public void PickupsRideTheScrollAndGoBackToThePoolBehindMinZOrOnContact()
	{
		Start();
		Transform Make<T>(string n) where T : Pickup =>
			Prefab<T>(n, p => { p.rg = p.gameObject.AddComponent<Rigidbody>(); Scenes.Set(p, "minZ", -10f); }).transform;
		var coinP = Make<PickupCoin>("coin");
		var soulP = Make<PickupSoul>("soul");
		var coin = Pool.GetObjectFromPool(coinP, V(0f, 0f, -5f), Q).GetComponent<PickupCoin>();
		coin.Init(3f);
		var soul = Pool.GetObjectFromPool(soulP, V(1f, 0f, -5f), Q).GetComponent<PickupSoul>();
		soul.Init();
		// Soul init pushes it along z with a force of 100 to 400.
		Assert.InRange(soul.rg.lastForce.z, 100f, 400f);
		float v = ScrollManager.ins.velZ;
		Device.Step(0.5f);
		// The coin moves towards -z with the scroll: from z -5 to z -5 - velZ × 0.5, and the soul
		// keeps the same z.
		Assert.True(v > 0f && Mathf.Abs(coin.tr.position.z + 5f + v * 0.5f) < 0.1f);
		Assert.Equal(coin.tr.position.z, soul.tr.position.z, 3);
		// A further 5 / velZ seconds moves them another 5 units, past minZ -10, so both go back to
		// the pool.
		Device.Step(5f / v);
		Assert.True(!On(coin) && !On(soul));
		Assert.Same(coin.tr, Pool.GetObjectFromPool(coinP, Vector3.zero, Q));
		coin.Init(1f);
		Assert.Same(soul.tr, Pool.GetObjectFromPool(soulP, Vector3.zero, Q));
		foreach (var p in new Pickup[] { coin, coin, soul, soul })
			p.OnTriggerWithLocalCharacter(GM.ins.character);   // a repeat is not queued again
		// After the touches each pool holds exactly one copy, so each pickup went back once.
		Assert.True(!On(coin) && !On(soul) && Pool.pools["coin"].Count == 1 && Pool.pools["soul"].Count == 1);
	}
}
