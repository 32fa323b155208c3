using UnityEngine;

public class ToggleOnPlayerEnterOrExit : MonoBehaviour {
	public GameObject[] objectsToToggle;
	
	public void OnPlayerEnterMod () {
		foreach ( GameObject ua in objectsToToggle )
			if ( ua )
				ua.SetActiveRecursively ( true );
	}
	public void OnPlayerExitMod () {
		foreach ( GameObject ua in objectsToToggle )
			if ( ua )
				ua.SetActiveRecursively ( false );
	}
}
