/*
 * StartMusic enables the component and plays the first track. After that, each time a track stops,
 * a random next one is chosen, and it may be the same track.
 */
using UnityEngine;

public class LoopMultipleMusicTracksInRandomOrder : MonoBehaviour {
	public AudioSource[] musicTracks;
	private AudioSource currTrack;
	private float randomNum;

	public LoopMultipleMusicTracksInRandomOrder ()
	{
	}

	public void StartMusic ()
	{
		enabled = true;
		currTrack = musicTracks[0];
		currTrack.Play();
	}
	
	public void Update () {
		if ( ! currTrack.isPlaying ) {
			currTrack = musicTracks[PullRandomMusicTrackNumber()];
			currTrack.Play ();
		}
	}

	public int PullRandomMusicTrackNumber ()
	{
		randomNum = Random.value;
		// A value of zero would give index -1; with three tracks, 0.5 maps to ceil(1.5) - 1 = 1.
		if ( randomNum == 0 )
			return 0;
		else
			return Mathf.CeilToInt ( musicTracks.Length * randomNum ) - 1;	//track numbers zero-indexed
	}
}
