/*
 * Runs a code-entry dialog as a coroutine that waits for the intro animation and then handles one
 * click at a time. A submitted code is lowercased, trimmed and matched against fixed strings, each
 * tied to a track, guard, color or stealth unlock in UnlockMgr or CustomizationMgr. A new unlock
 * reloads the menu model, queues a notification and closes the dialog. A false unlock result, or a
 * guard that is already enabled, shows the success text, and an unknown code shows the invalid
 * text.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AnimationFX))]
public class EnterCodeUI : MonoBehaviour {
	private AnimationFX anim;
	private MainMenuFX menuFX;
	
	public EnterCodeUI ()
	{
	}

	public IEnumerator Start ()
	{
		menuFX = (MainMenuFX) FindObjectOfType( typeof ( MainMenuFX ) );
		anim = (AnimationFX) GetComponent ( typeof ( AnimationFX ) );
		anim["Txt_Code"].ClearText();
		anim["Txt_Invalid"].enabled = false;
		anim["Txt_Success"].enabled = false;
		
		while ( ! anim.AtEnd )
			yield return null;
		while ( true ) {
			// Yields once per pass so that a click handled in this frame is not read again.
			yield return null;
			while ( ! anim.HasClick )
				yield return null;
			string clicked = anim.Click.id;
			if ( clicked == "Btn_Submit" ) {
				string code = anim["Txt_Code"].InputText.ToLower().Trim();
				if ( code == "thisisaplaceholder" ) {
					if ( UnlockMgr.Inst.UnlockTrack ( "UrbanSurvivalEasy", true ) ) {
						Destroy( gameObject );
						yield break;
					} else {
						ShowResultText(true);
					}
				} else if ( code == "betterstrongerfaster" ) {
					if ( CustomizationMgr.Inst.isBlackGuard ) {
						ShowResultText(true);
					} else {
						CustomizationMgr.Inst.EnableBlackGuard(true);
						// Waits for the menu model to reload before the notification is queued and
						// the dialog is destroyed.
						yield return StartCoroutine(menuFX.LoadModel());
						UnlockMgr.Inst.QueueNotification("SecretUnlocked", "BlackGuardUnlockBlurb");
						Destroy(gameObject);
						yield break;
					}
				} else if ( code == "theshining" ) {
					if ( CustomizationMgr.Inst.EnableSecretColor(true) ) {
						yield return StartCoroutine(menuFX.LoadModel());
						UnlockMgr.Inst.QueueNotification("SecretUnlocked", "ColorUnlockBlurb");
						Destroy(gameObject);
						yield break;
					} else {
						ShowResultText(true);
					}
				} else if ( code == "stealthy" ) {
					if ( CustomizationMgr.Inst.EnableStealth(true) ) {
						yield return StartCoroutine(menuFX.LoadModel());
						UnlockMgr.Inst.QueueNotification("SecretUnlocked", "BlackCycle");
						Destroy(gameObject);
						yield break;
					} else {
						ShowResultText(true);
					}
				} else {
					ShowResultText(false);
				}
			} else if ( clicked == "Btn_Back" ) {
				Destroy ( gameObject );
			}
		}
	}

	private void ShowResultText ( bool success ) {
		anim["Txt_Invalid"].enabled = ! success;
		anim["Txt_Success"].enabled = success;
	}
}
