/*
 * Drives the main menu as one coroutine state machine. Start waits for the intro animation and any
 * pending managers, then loops: it waits for a click on the current screen and swaps screens
 * through ChangeGui. Only one screen is held in gui at a time, and its GameObject name is the
 * state id the loop switches on. The usual flow is title, genderColor, track, mode. Choosing an
 * unlocked mode destroys the screen, shows a loading screen and loads the track. The buffering
 * overlay and the modal dialog hide the current screen and restore it afterwards.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class MainMenuUI : MonoBehaviour {
	public AnimationFX titleGuiPrefab;
	public AnimationFX genderColorGuiPrefab;
	public AnimationFX modeGuiPrefab;
	public AnimationFX trackGuiPrefab;
	public AnimationFX enterCodeGuiPrefab;
	public LoadingUI loadingGuiPrefab;
	public AnimationFX bufferingGuiPrefab;
	
	public float modeSelectRolloverInfoTime = 1.13f;
	
	public AudioSource audioSourceForUISounds;
	
	private AnimationFX gui = null; // current gui
	private TrackUI trackUI = null;
	private TrackChoice trackChoice;
	private AnimationFX modalDialog;
	
	MainMenuFX menuFX;
	
	private AnimationFX buffering;
	
	private LoadingUI loading;
	
	/// <summary>
	/// Creates the overlay only once, so repeated calls do nothing while it exists. The screen and
	/// modal are hidden, not destroyed, so HideBuffering can show them again.
	/// </summary>
	public void ShowBuffering () {
		if (!buffering) {
			buffering = (AnimationFX)Instantiate(bufferingGuiPrefab);
			if (gui) gui.hide = true;
			if (modalDialog) modalDialog.hide = true;
		}
	}
	
	/// <summary>
	/// Mirrors ShowBuffering and does nothing when no overlay exists.
	/// </summary>
	public void HideBuffering () {
		if (buffering) {
			if (gui) gui.hide = false;
			if (modalDialog) modalDialog.hide = false;
			Destroy(buffering.gameObject);
			buffering = null;
		}
	}

	void SetFullscreenLabel() {
		gui["BtnTxt_Fullscreen"].ShowLocalizedText(Screen.fullScreen ? "Windowed" : "FullScreen");
	}
	
	/// <summary>
	/// Always destroys the current screen first. An unknown id returns early with gui left null,
	/// and the Start loop then stops because it runs only while gui is set.
	/// </summary>
	void ChangeGui (string id) {
		DestroyGui ();

		switch (id) {
		case "title":
			gui = (AnimationFX)Instantiate(titleGuiPrefab);
			break;
		case "genderColor":
			gui = (AnimationFX)Instantiate(genderColorGuiPrefab);
			gui["Btn_LeftArrow"].enabled = false;
			gui["Btn_RightArrow"].enabled = false;
			break;
		case "mode":
			gui = (AnimationFX)Instantiate(modeGuiPrefab);
			gui["SimulationImage"].enabled = false;
			gui["SurvivalImage"].enabled = false;
			gui["Txt_BlurbSimulation"].enabled = false;
			gui["Txt_BlurbSurvival"].enabled = false;
			
			// Locked modes stay visible at half alpha but stop acting as buttons. This reads
			// trackChoice, which the track screen's Go click sets.
			if (trackChoice.pair.HasUnlockedSurvivalTrack) {
				gui["Btn_Survival"].tintMod.a = 1;
				gui["Btn_Survival"].isButton = true;
			} else {
				gui["Btn_Survival"].tintMod.a = 0.5f;
				gui["Btn_Survival"].isButton = false;
			}
			if (trackChoice.pair.HasUnlockedSimulationTrack) {
				gui["Btn_Simulation"].tintMod.a = 1;
				gui["Btn_Simulation"].isButton = true;
			} else {
				gui["Btn_Simulation"].tintMod.a = 0.5f;
				gui["Btn_Simulation"].isButton = false;
			}
			break;
		case "track":
			gui = (AnimationFX)Instantiate(trackGuiPrefab);
			trackUI = (TrackUI)gui.GetComponent(typeof(TrackUI));
			gui["Btn_LeftArrow"].enabled = false;
			gui["Btn_RightArrow"].enabled = false;
			break;
		default:
			print("unknown gui id: " + id);
			return;
		}
		
		// The Start loop switches on this name, so it must equal one of the case ids.
		gui.name = id;
		gui.audioSource = audioSourceForUISounds;
		
		menuFX.OnChangeState(id);
	}

	void DestroyGui() {
		if (gui != null) {
			// Saving happens only when the screen being removed is the gender/color screen,
			// whichever button led away from it.
			if (Game.Inst && gui.name == "genderColor") Game.Inst.Save();
			Destroy(gui.gameObject);
			gui = null;
		}
	}

	public IEnumerator Start () {
		menuFX = (MainMenuFX)GetComponent(typeof(MainMenuFX));
		
		while (menuFX.IsIntroAnimationPlaying()) {
			yield return null;
		}
		
		// Holds the menu behind the buffering overlay until both managers report that nothing is
		// pending.
		if (CyteraMgr.Inst.Pending || LocalizationMgr.Inst.isPending) {
			ShowBuffering();

			while (CyteraMgr.Inst.Pending || LocalizationMgr.Inst.isPending) {
				yield return null;
			}
			
			HideBuffering();
		}
		
		// Uses a stored state id when one exists and falls back to the title screen otherwise.
		if (!Game.Inst.Attribs.ContainsKey("MainMenuState")) Game.Inst.Attribs["MainMenuState"] = "title";
		
		SendMessage("StartMusic");
		ChangeGui (Game.Inst.Attribs["MainMenuState"]);
		
		// Each pass waits a frame and then handles one click for the current screen. A click that
		// matches no case leaves gui unchanged, so the same screen is handled again on the next
		// pass.
		while (gui) {
			yield return null;
			
			switch (gui.name) {
			case "title":
				// Refreshed on every pass so the label follows the fullscreen toggle below.
				SetFullscreenLabel();
				while(!gui.HasClick) {
					yield return null;
				}
				
				switch (gui.Click.id) {
				case "Btn_Play":
					ChangeGui("genderColor");
					break;
				case "Btn_Fullscreen":
					// Toggles between windowed mode and fullscreen at 1024x768.
					if (Screen.fullScreen)
						Screen.fullScreen = false;
					else
						Screen.SetResolution(1024, 768, true);
					break;
				case "Btn_EnterCode":
					// Create an instance of the enter code gui...  
					modalDialog = (AnimationFX)Instantiate(enterCodeGuiPrefab);
					
					// The title loop pauses until Unity's null check reports the dialog destroyed.
					while (modalDialog){
						yield return null;
					}
					modalDialog = null;
					break;
				}
				break;
			case "genderColor":
				// The model is loaded on every entry into this state, before the loop waits for a
				// click.
				yield return StartCoroutine(menuFX.LoadModel());
				while(!gui.HasClick) {
					yield return null;
				}
				switch (gui.Click.id) {
				case "Btn_GenderMale":
					// The model is reloaded only when SetGender returns true. The same holds for
					// EnableBlackGuard in the colour cases.
					if (CustomizationMgr.Inst.SetGender(CustomizationMgr.Gender.Male)) {
						yield return StartCoroutine(menuFX.LoadModel());
					}
					break;
				case "Btn_GenderFemale":
					if (CustomizationMgr.Inst.SetGender(CustomizationMgr.Gender.Female)) {
						yield return StartCoroutine(menuFX.LoadModel());
					}
					break;
				case "Btn_BackArrow":
					ChangeGui("title");
					break;
				case "Btn_Go":
					ChangeGui("track");
					break;
				
				// Each colour button sets a glow index (blue 0, orange 1, green 2) and turns black
				// guard off.
				case "Btn_ColorBlue":
					CustomizationMgr.Inst.SetGlowColor(0);
					if (CustomizationMgr.Inst.EnableBlackGuard(false)) {
						yield return StartCoroutine(menuFX.LoadModel());
					}
					break;
				
				case "Btn_ColorOrange":
					CustomizationMgr.Inst.SetGlowColor(1);
					if (CustomizationMgr.Inst.EnableBlackGuard(false)) {
						yield return StartCoroutine(menuFX.LoadModel());
					}
					break;
					
				case "Btn_ColorGreen":
					CustomizationMgr.Inst.SetGlowColor(2);
					if (CustomizationMgr.Inst.EnableBlackGuard(false)) {
						yield return StartCoroutine(menuFX.LoadModel());
					}
					break;
				}
				break;
			case "track":
				while(!gui.HasClick) {
					yield return null;
				}
				switch (gui.Click.id) {
				case "Btn_BackArrow":
					ChangeGui("genderColor");
					break;
				case "Btn_Go":
					trackChoice = trackUI.CurrentChoice();
					ChangeGui("mode");
					break;
				}
				break;
			case "mode":
				bool survivorHover;
				bool simulationHover;
				while(!gui.HasClick) {

					// Until a click arrives, the info panels follow the hover. Hovering one mode
					// button shows only that mode's image, title and blurb, and hovering neither
					// hides both sets.
					survivorHover = gui.Hover == gui["Btn_Survival"];
					simulationHover = gui.Hover == gui["Btn_Simulation"];
					
					gui["SurvivalImage"].enabled = survivorHover;
					gui["Txt_TitleSurvival"].enabled = survivorHover;
					gui["Txt_BlurbSurvival"].enabled = survivorHover;
					
					gui["SimulationImage"].enabled = simulationHover;
					gui["Txt_TitleSimulation"].enabled = simulationHover;
					gui["Txt_BlurbSimulation"].enabled = simulationHover;

					yield return null;
				}
				switch (gui.Click.id) {
				case "Btn_BackArrow":
					ChangeGui("track");
					break;
				case "Btn_Simulation":
					// Loading starts only for an unlocked mode. DestroyGui leaves gui null, so the
					// menu loop ends after LoadTrack is called.
					if (trackChoice.pair.HasUnlockedSimulationTrack) {
						DestroyGui ();
						
						loading = (LoadingUI)Instantiate(loadingGuiPrefab);
						loading.JustFakeIt(0.25f);
						
						Game.Inst.LoadTrack(trackChoice.pair.simulationTrack.id);
					}
					break;
				case "Btn_Survival":
					if (trackChoice.pair.HasUnlockedSurvivalTrack) {
						DestroyGui ();
						
						loading = (LoadingUI)Instantiate(loadingGuiPrefab);
						loading.JustFakeIt(0.25f);
						
						Game.Inst.LoadTrack(trackChoice.pair.survivalTrack.id);
					}
					break;
				}
				break;
			}
		}
	}
}
