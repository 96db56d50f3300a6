/*
 * Keeps reusable objects in queues: Shot instances keyed by their prefab, and other transforms
 * keyed by name. A Get call dequeues and reactivates a waiting instance, or instantiates a new one
 * named after the prefab and parented under a child root with that name. Objects join a queue only
 * when they are returned, and the name lookups depend on instances keeping the prefab's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {
	public Dictionary<Shot, Queue<Shot>> shots; // 총알
	public Dictionary<string, Queue<Transform>> pools; // 이펙트
	public static PoolManager ins;
	Transform tr;
		
	Dictionary<string, Transform> poolRoots = new Dictionary<string, Transform>();

	void Awake() {
		ins = this;
		tr = transform;
		shots = new Dictionary<Shot, Queue<Shot>>();
		pools = new Dictionary<string, Queue<Transform>>();
	}
	/// <summary>
	/// 원하는 Shot 스크립트가 붙은 오브젝트를 풀로부터 받아와 원하는 위치에 생성한다. 만약 없으면 생성해주고 반환한다.
	/// </summary>
	public Shot GetShot(Shot prefab, Vector3 pos, Quaternion rot) {
		if (shots.ContainsKey(prefab)) {
			Queue<Shot> q = shots[prefab];
			if(q.Count > 0) {
				Shot sGo = q.Dequeue();
				// Placement is set before activation, so OnEnable code sees the new position.
				sGo.tr.position = pos;
				sGo.tr.rotation = rot;
				sGo.gameObject.SetActive(true);
				return sGo;
			} else {
				Shot sGo = Instantiate(prefab.gameObject, pos, rot).GetComponent<Shot>();
				sGo.name = prefab.name;
				// The root is found by name under this object; it was created by the first request
				// for this prefab.
				sGo.tr.SetParent(tr.Find(prefab.name));
				return sGo;
			}
		} else {
			Transform poolRoot = new GameObject(prefab.name).transform;
			// Dictionary.Add throws on a duplicate key, so each name gets only one root.
			poolRoots.Add(prefab.name, poolRoot);
			poolRoot.SetParent(tr);
			Shot sGo = Instantiate(prefab.gameObject, pos, rot).GetComponent<Shot>();
			sGo.name = prefab.name;
			sGo.tr.SetParent(poolRoot);
			shots.Add(prefab, new Queue<Shot>());
			return sGo;
		}
	}
	/// <summary>
	/// Transform 오브젝트를 풀로부터 받아와 원하는 위치에 생성한다. 만약 없으면 생성해주고 반환한다.
	/// </summary>
	public Transform GetObjectFromPool(Transform prefabTr, Vector3 pos, Quaternion rot) {
		if (pools.ContainsKey(prefabTr.name)) {
			Queue<Transform> q = pools[prefabTr.name];
			if(q.Count > 0) {
				Transform tGo = q.Dequeue();
				tGo.position = pos;
				tGo.rotation = rot;
				tGo.gameObject.SetActive(true);
				return tGo;
			} else {
				Transform tGo = Instantiate(prefabTr.gameObject, pos, rot).transform;
				tGo.name = prefabTr.name;
				tGo.SetParent(tr.Find(prefabTr.name));
				return tGo;
			}
		} else {
			Transform poolRoot = new GameObject(prefabTr.name).transform;
			poolRoots.Add(prefabTr.name, poolRoot);
			poolRoot.SetParent(tr);
			Transform tGo = Instantiate(prefabTr.gameObject, pos, rot).transform;
			tGo.name = prefabTr.name;
			tGo.SetParent(tr.Find(prefabTr.name));
			pools.Add(prefabTr.name, new Queue<Transform>());
			return tGo;
		}
	}
	/// <summary>
	/// The prefab must have been requested before, or shots[prefab] throws; the instance keeps its
	/// current parent.
	/// </summary>
	public void ReturnObjToPool(Shot prefab, Shot instance) {
		instance.gameObject.SetActive(false);
		shots[prefab].Enqueue(instance);
	}
	public void ReturnObjToPoolAndSetParentToPoolRoot(Shot prefab, Shot instance) {
		shots[prefab].Enqueue(instance);
		instance.tr.SetParent(poolRoots[prefab.name]);
		instance.gameObject.SetActive(false);
	}
	public void ReturnObjToPool(Transform _tr) {
		pools[_tr.name].Enqueue(_tr);
		_tr.gameObject.SetActive(false);
	}
	public void ReturnObjToPoolAndSetParentToPoolRoot(Transform _tr) {
		pools[_tr.name].Enqueue(_tr);
		_tr.SetParent(poolRoots[_tr.name]);
		_tr.gameObject.SetActive(false);
	}
	/// <summary>
	/// Also accepts objects that never came from the pool: an unknown name gets a new root and
	/// queue, and an object with no parent or a parent named like itself is moved under the
	/// manager's child of that name.
	/// </summary>
	public void CheckAndReturnObjToPool(Transform _tr) {
		if(!pools.ContainsKey(_tr.name)) {
			Transform poolRoot = new GameObject(_tr.name).transform;
			poolRoot.SetParent(tr);
			poolRoot.name = _tr.name;
			_tr.SetParent(poolRoot);
			pools.Add(_tr.name, new Queue<Transform>());
		}
		if(_tr.parent == null || _tr.parent.name == _tr.name) {
			_tr.parent = tr.Find(_tr.name);
		}
		pools[_tr.name].Enqueue(_tr);
		_tr.gameObject.SetActive(false);
	}
	public void ReturnObjToPool(Transform _prefab, Transform _ins) {
		pools[_prefab.name].Enqueue(_ins);
		_ins.gameObject.SetActive(false);
	}
	/// <summary>
	/// Reparents under the named child first; the queue is still chosen by the object's own name.
	/// </summary>
	public void ReturnObjToPool(Transform _tr, string parentName) {
		_tr.SetParent(tr.Find(parentName));
		pools[_tr.name].Enqueue(_tr);
		_tr.gameObject.SetActive(false);
	}
}
