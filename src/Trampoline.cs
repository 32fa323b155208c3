/*
 * On start, loads the current track again by its id.
 */
using UnityEngine;

public class Trampoline : MonoBehaviour {

	public Trampoline ()
	{
	}

	public void Start ()
	{
		Game.Inst.LoadTrack ( Game.Inst.CurrTrack.id );
	}
}
