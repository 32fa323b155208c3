/// <summary>
/// Plays the boost sound when the player touches the tile while racing and Boost() returns true,
/// unless the sound is already playing, so overlapping hits do not restart it.
/// </summary>
[System.Serializable]
public  class BoostTile :  UnityEngine.MonoBehaviour
{
	public UnityEngine.AudioSource boostSound;

	public void OnPlayerCollision(
			CycleStatus status )
	{
		if ((status.IsRacing && status.Actuator.Boost()) && ! boostSound.isPlaying)
		{
			boostSound.Play();
		}
	}
}
