/*
 * Runs the in-race HUD. While unpaused, each frame maps cycle speed and eased energy onto bar
 * layer times and writes speed, time or distance, and eased score text. Clicks are read only after
 * the HUD animation ends. Pausing creates a PauseUI, and ModalPauseDialog runs the HUD backwards
 * until the game resumes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AnimationFX))]
public class HudUI : MonoBehaviour {
	public PauseUI pauseGuiPrefab;
	public bool isPaused = false;
	
	public float speedBarMinTime = 2.5f;
	public float speedBarMaxTime = 2.96f;
	public float energyBarMinTime = 0.6f;
	public float energyBarMaxTime = 0.8f;
	public float speedMagnifier = 1.2f;
	public float energyEasing = 0.9f;
	public float scoreEasing = 0.9f;
	public Color normalEnergyColor = Color.green;
	public Color damageEnergyColor = Color.red;
	public float damageColorSlop = 0.015f;
	public float MAXDISTANCE = 999.99f;
	
	private AnimationFX anim;
	private PauseUI pauseGui;
	private CycleActuator cycle;
	
	private AnimationData.Layer energyBar;
	private AnimationData.Layer speedBar;
	
	private AnimationData.Layer txtMph;
	private AnimationData.Layer txtTimeMinute;
	private AnimationData.Layer txtTimeSecond;
	private AnimationData.Layer txtTimeMillis;
	private AnimationData.Layer txtScoreNum;
	
	private AnimationData.Layer btnMute;
	private AnimationData.Layer btnMuteOff;
	
	private float visibleEnergy;
	private float visibleScore;
	
	public void Start () {
		anim = (AnimationFX) GetComponent ( typeof ( AnimationFX ) );
		cycle = (CycleActuator) CycleStatus.Inst.GetComponent ( typeof ( CycleActuator ) );
		energyBar = anim["HUD_EnergyBar"];
		energyBar.tintMod = normalEnergyColor;
		speedBar = anim["HUD_SpeedBarFill"];
		txtMph = anim["Txt_MPH_Num"];
		txtTimeMinute = anim["Txt_TimeMinute"];
		txtTimeSecond = anim["Txt_TimeSecond"];
		txtTimeMillis = anim["Txt_TimeMillisecond"];
		txtScoreNum = anim["Txt_ScoreNum"];
		txtTimeMinute.ShowText( "00" );
		txtTimeSecond.ShowText( "00" );
		txtTimeMillis.ShowText( "00" );
		txtScoreNum.ShowText( "0000000" );
		visibleEnergy = CycleStatus.Inst.energy;
		visibleScore = TrackWorld.Inst.Score;
		
		btnMute = anim["Btn_Mute"];
		btnMuteOff = anim["Btn_MuteOff"];
		btnMute.enabled = !AudioListener.pause;
		btnMuteOff.enabled = AudioListener.pause;
		
		// In survival mode the timer is relabeled as distance, so Update writes kilometers into
		// the seconds field and hundredths into the millisecond field.
		if ( Game.Inst.SurvivalMode ) {
			anim["Txt_TimeLabel"].ShowLocalizedText("Distance");
			anim["Txt_TimeMinute"].ClearText();
			anim["Txt_TimeColon"].ClearText();
		}
	}

	public void Update () {
		if( !isPaused ) {
			float energyLayerTime;
			if ( CycleStatus.Inst ) {
				float speedLayerTime = Mathf.Lerp( speedBarMinTime, speedBarMaxTime, cycle.NormalizedSpeed );
				// The speed bar time runs from 2.5 at rest to 2.96 at full speed (0.5 gives 2.73),
				// but never ahead of the main animation's time.
				speedBar.time = (anim.time >= speedLayerTime) ? speedLayerTime : anim.time;
				txtMph.ShowText ( Mathf.CeilToInt( cycle.output.unclampedSpeed*speedMagnifier ).ToString () );
				
				visibleEnergy = Ease.Towards(visibleEnergy, CycleStatus.Inst.energy, energyEasing);
				// Uses the damage color while the shown energy exceeds the real energy by more
				// than the slop: shown 0.5 and real 0.4 give 0.415 < 0.5.
				energyBar.tintMod = ( CycleStatus.Inst.energy+damageColorSlop >= visibleEnergy) ? normalEnergyColor : damageEnergyColor;
				energyLayerTime = Mathf.Lerp( energyBarMinTime, energyBarMaxTime, visibleEnergy );
				energyBar.time = (anim.time >= energyLayerTime) ? energyLayerTime : anim.time;
			} else {
				visibleEnergy = Ease.Towards(visibleEnergy, 0, energyEasing);
				energyBar.tintMod = damageEnergyColor;
				energyLayerTime = Mathf.Lerp( energyBarMinTime, energyBarMaxTime, visibleEnergy );
				energyBar.time = (anim.time >= energyLayerTime) ? energyLayerTime : anim.time;
			}
			
			if( Game.Inst.SurvivalMode ) {
				// A distance of 12345 becomes 12.345, shown as 12 and 34; anything above 999.99
				// shows 999 and 99.
				float totalDistance = TrackWorld.Inst.playerDistance/1000;
				int kms = Mathf.FloorToInt( totalDistance );
				int hundredths = Mathf.FloorToInt( (totalDistance-kms)*100 );
				if ( totalDistance > MAXDISTANCE ) {
					anim["Txt_TimeSecond"].ShowText ( "999" );
					anim["Txt_TimeMillisecond"].ShowText( "99" );
				} else {
					anim["Txt_TimeSecond"].ShowText ( kms.ToString () );
					anim["Txt_TimeMillisecond"].ShowText ( ( hundredths >= 10 ) ? hundredths.ToString () : "0"+hundredths );
				}
			} else {
				// A playerTime of 75.42 gives 75 seconds, 42 hundredths and 1 minute, then 15
				// seconds, shown as 01, 15 and 42.
				int seconds = (int) TrackWorld.Inst.playerTime;
				int millis = ( int ) ( ( TrackWorld.Inst.playerTime-seconds )*100 );
				int minutes = seconds/60;
				seconds %= 60;
				
				txtTimeMinute.ShowText ( ( minutes >= 10 ) ? minutes.ToString () : "0"+minutes );
				txtTimeSecond.ShowText ( ( seconds >= 10 ) ? seconds.ToString () : "0"+seconds );
				txtTimeMillis.ShowText ( ( millis >= 10 ) ? millis.ToString () : "0"+millis );
			}
			
			visibleScore = Ease.Towards(visibleScore, (float) TrackWorld.Inst.Score, scoreEasing);
			txtScoreNum.ShowText ( MakeIntoScore(Mathf.FloorToInt(visibleScore)));
		}
		
		// Clears a layer's own time once the main animation is at or behind it, for example while
		// the HUD plays backwards during pause.
		if ( speedBar.time != null && anim.time <= speedBar.time )
			speedBar.time = null;
		if ( energyBar.time != null && anim.time <= energyBar.time )
			energyBar.time = null;

		// Mute flips the global audio pause and swaps which of its two buttons is visible.
		if ( anim.AtEnd && anim.HasClick )
			if ( anim.Click.id == "Btn_FullScreenIcon" )
				SwitchScreenSize();
			else if ( anim.Click.id.StartsWith ( "Btn_Mute" ) ) {
				AudioListener.pause = ! AudioListener.pause;
				btnMute.enabled = ! btnMute.enabled;
				btnMuteOff.enabled = ! btnMuteOff.enabled;
			}
		// Pause comes from the button, an external request while unpaused, or the P or Escape key;
		// pressing again while paused tells the pause screen to unpause.
		if ( anim.Clicked ( "Btn_Pause" ) || ( CyteraMgr.Inst.wantsPause && !isPaused ) || Input.GetKeyDown ( KeyCode.P ) || Input.GetKeyDown ( KeyCode.Escape ) )
			if( !isPaused ) {
				isPaused = true;
				pauseGui = (PauseUI) Instantiate( pauseGuiPrefab );
				StartCoroutine ( ModalPauseDialog ( ) );
			} else {
				pauseGui.Unpause();
				StartCoroutine ( ModalPauseDialog( ) );
			}
	}
	
	/// <summary>
	/// Left-pads a score to seven digits. Starting at 1,000,000, one zero is added for each power
	/// of ten above the score, so 345 gets four zeros and becomes 0000345. Zero or negative scores
	/// give all zeros.
	/// </summary>
	public static string MakeIntoScore(int score) {
		string returnVal = string.Empty;
		if ( score <= 0 )
			return "0000000";
		for ( int i = (9999999 + 1) /10; i > score; i /= 10 )
			returnVal += "0";
		return (returnVal+=score.ToString());
	}
	
	/// <summary>
	/// Reverses the HUD while the pause screen is up and plays it forward after resume. It then
	/// destroys the pause screen once that screen finishes its exit transition, and clears
	/// isPaused.
	/// </summary>
	public IEnumerator ModalPauseDialog ( ) {
		anim.speed = -1;
		while ( ! pauseGui.ShouldResume() )
			yield return null;
		anim.speed = 1;
		while ( ! pauseGui.TransitionedOut() )
			yield return null;
		Destroy ( pauseGui.gameObject );
		isPaused = false;
		yield break;
	}
	
	public void SwitchScreenSize () {
		// Leaves fullscreen, or enters fullscreen at 1024x768.
		if ( Screen.fullScreen )
			Screen.fullScreen = false;
		else
			Screen.SetResolution ( 1024, 768, true );
	}
}
