/*
 * Spawns one copy of each prefab next to this object when it starts, then, when this object is
 * destroyed, moves every copy under the network scene root and turns on its networking, animation,
 * AI, equipment and humanoid components.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class InstantiatePrefabSpawn : MonoBehaviour {
	public GameObject[] m_spawnPrefab;
	private List<GameObject> m_spawnedMobs;
	public InstantiatePrefabSpawn() {
		m_spawnedMobs = new List<GameObject>();
	}
	public void Start() {
		foreach (GameObject prefab in this.m_spawnPrefab) {
			// Parenting to this object's parent keeps the copies from being destroyed along with
			// it.
			var go = Object.Instantiate(prefab, this.transform.parent.transform);
			m_spawnedMobs.Add(go);
		}
	}
	public void OnDestroy() {
		foreach (GameObject go in m_spawnedMobs) {
			go.transform.SetParent(ZNetScene.instance.m_netSceneRoot.transform);
			EnableComponent<ZNetView>(go);
			EnableComponent<ZSyncTransform>(go);
			EnableComponent<ZSyncAnimation>(go);
			EnableComponent<MonsterAI>(go);
			EnableComponent<VisEquipment>(go);
			EnableComponent<Humanoid>(go);
		}
	}
	private void EnableComponent<T>(GameObject _gameObject) where T : MonoBehaviour {
		var component = _gameObject.GetComponent<T>();
		component.enabled = true;
	}
}
