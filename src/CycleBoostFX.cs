/*
 * Spawns vapour trails while boosting. Start moves the vapour root under the ribbon's chassis and
 * caches its children as spawn points. OnBoostBegin creates a trail at each point, and OnBoostEnd
 * unparents every trail so it stays behind in the world.
 */
using System;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class CycleBoostFX : MonoBehaviour
{

	public Transform vaporRoot;
	public TrailRenderer vaporPrefab;

	private Transform[] tforms;

	public void Start()
	{
		Ribbon fx = (Ribbon) GetComponent(typeof(Ribbon));
		vaporRoot.parent = fx.Chasis;

		tforms = new Transform[vaporRoot.childCount];
		int c = 0;
		foreach (Transform tform in vaporRoot) {
			tforms[c++] = tform;
		}
	}

	public void OnBoostBegin()
	{
		foreach (Transform tform in tforms) {
			TrailRenderer instance = (TrailRenderer)Instantiate(vaporPrefab, tform.position, tform.rotation);
			instance.transform.parent = vaporRoot;
		}
	}

	public void OnBoostEnd()
	{
		foreach (TrailRenderer child in vaporRoot.GetComponentsInChildren(typeof(TrailRenderer))) {
			child.transform.parent = null;
		}
	}

}
