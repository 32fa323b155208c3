using UnityEngine;

/*
A CollectableControl object takes a reference to a Collectable object. When it is told that the collectable has been collected, the CollectableControl will respawn it after a certain amount of time.
*/

public class CollectableControl : MonoBehaviour {
	private bool collected;
	private float timeCollected;
	public float respawnTime;
	public GameObject collectable;
	private Collectable collectableComp;
	
	public CollectableControl ()
	{
		collected = false;
	}

	public void Start () {
		collectableComp = ( Collectable ) collectable.GetComponent ( "Collectable" );
	}

	public void Collected () {
		timeCollected = 0;
		collected = true;
	}

	public void FixedUpdate () {
		if ( collected ) {
			timeCollected += Time.deltaTime;
			if ( timeCollected > respawnTime ) {
				collectable.SetActiveRecursively ( true );
				collectableComp.AddToSpawnedCount ();
				collected = false;
			}
		}
	}
}
