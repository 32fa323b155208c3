/*
 * Activates the listed objects and their children when the player enters a module and deactivates
 * them on exit, skipping null entries.
 */
using UnityEngine;

public class ToggleOnPlayerEnterOrExit : MonoBehaviour {
	public GameObject[] objectsToToggle;
	
	public void OnPlayerEnterMod () {
		foreach ( GameObject go in objectsToToggle )
			if ( go )
				go.SetActiveRecursively ( true );
	}
	public void OnPlayerExitMod () {
		foreach ( GameObject go in objectsToToggle )
			if ( go )
				go.SetActiveRecursively ( false );
	}
}
