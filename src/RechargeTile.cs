/*
 * Recharges a racing player's energy only once per entry into the module, because OnPlayerEnterMod
 * re-arms it; the sound is not restarted while it is playing.
 */
using UnityEngine;

public class RechargeTile : MonoBehaviour {
	public float energyRechargeOnCollision;
	public AudioSource energySound;
	private bool playerHit;

	public RechargeTile ()
	{
		energyRechargeOnCollision = 0.15f;
		playerHit = false;
	}

	public void OnPlayerEnterMod () {
		playerHit = false;
	}
	public void OnPlayerCollision ( CycleStatus status ) {
		if ( status.IsRacing && ! playerHit ) {
			status.RechargeEnergy ( energyRechargeOnCollision );
			status.SendMessage ( "OnRechargeTile" );
			if ( !energySound.isPlaying )
				energySound.Play ();
			playerHit = true;
		}
	}
}
