using UnityEngine;

public class LookAtFX : MonoBehaviour
{
	public Transform target;

	Transform mRoot;

	// Use this for initialization
	void Awake()
	{
		mRoot = this.transform;
	}

	// Update is called once per frame
	void Update()
	{
		mRoot.rotation = Quaternion.LookRotation(target.position - mRoot.position);
	}
}
