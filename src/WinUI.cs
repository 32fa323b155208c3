/*
 * Fills an end-of-track results screen from TrackWorld's stats, counts the score up by the win
 * bonus, then waits for the play-again or main-menu button. Start runs as a coroutine. It caches
 * the AnimationFX component and writes the distance or time, derezzes, collectibles and rank text.
 * It then raises the shown score over secondsToCountUpBonus of real time, pops up the bonus and
 * checks achievements. Update reads clicks through the anim reference cached in Start.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class WinUI : MonoBehaviour
{
    //inspector fields
    private AnimationFX anim;	//this component is required, because it's how we animate the ui and check what button is clicked

    public PointsFX pointsFX;
    public int maxEnergyBonus;
    public int maxTimeBonus;
    public int pointsPerDerez;
    public int pointsPerStyleMove;
    public float MAXDISTANCE = 999.99f;
    public float secondsToCountUpBonus;

    //member fields
    private int score;

    //methods
    public IEnumerator Start()
    {
        //load our component
        anim = GetComponent(typeof(AnimationFX)) as AnimationFX;

        // Captured once here and passed on by the play-again button, while the main-menu button
        // reads TrackWorld.Inst.Score afresh.
        score = TrackWorld.Inst.Score;

        //fill in the end stats
        if(Game.Inst.SurvivalMode)
        {
            // Distance becomes kilometres with two decimals cut off, not rounded: 12345 gives dist
            // 12.345, kms 12, mtr 34, shown as "12.34 km", and 5 hundredths is padded to "05".
            float dist = (TrackWorld.Inst.playerDistance / 1000);
            int kms = Mathf.FloorToInt(dist);
            int mtr = Mathf.FloorToInt((dist - kms) * 100);

            // Past the cap only the cap number is shown, without the " km" suffix.
            if (dist > MAXDISTANCE)
                anim["Txt_TimeNum"].ShowText(MAXDISTANCE.ToString());
            else
                anim["Txt_TimeNum"].ShowText(kms + "." + (mtr >= 10 ? mtr.ToString() : "0" + mtr) + " km");

            anim["Txt_TrackComplete"].ShowLocalizedText("SurvivalTrackComplete");
        }
        else
        {
            // playerTime is in seconds and ms holds hundredths: 125.5 gives minSec 125, ms 50,
            // then 2 minutes and 5 seconds, shown as "02:05.50".
            int minSec = (int)TrackWorld.Inst.playerTime;
            int ms = (int)((TrackWorld.Inst.playerTime - minSec) * 100);

            int totalMins = minSec / 60;
            minSec %= 60;

            string mins = (totalMins >= 10 ? totalMins.ToString() : "0" + totalMins);
            string secs = (minSec >= 10 ? minSec.ToString() : "0" + minSec);
            string mss = (ms >= 10 ? ms.ToString() : "0" + ms);

            anim["Txt_TimeNum"].ShowText(mins + ':' + secs + '.' + mss);
        }

        AnimationData.Layer dataBG = anim.data.FindLayer("Txt_BGNum");
        dataBG.ShowText(TrackWorld.Inst.blackGuardsDerezzed + "");

        AnimationData.Layer dataCollectible = anim.data.FindLayer("Txt_CollectibleNum");
        dataCollectible.ShowText(TrackWorld.Inst.collectiblesCollected + "/" + TrackWorld.Inst.collectiblesSpawned);

        //show the rank
        int scoreMillions = TrackWorld.Inst.Score / 1000000;
        // Rank comes from whole millions of Score: below 2 million is Rank1, each further pair of
        // millions steps up one rank, and 8 million or more is Rank5.
        if (scoreMillions == 2 || scoreMillions == 3)
        {
            anim["Txt_GradeLetter"].ShowLocalizedText("Rank2");
        }
        else if (scoreMillions == 4 || scoreMillions == 5)
        {
            anim["Txt_GradeLetter"].ShowLocalizedText("Rank3");
        }
        else if (scoreMillions == 6 || scoreMillions == 7)
        {
            anim["Txt_GradeLetter"].ShowLocalizedText("Rank4");
        }
        else if (scoreMillions >= 8)
        {
            anim["Txt_GradeLetter"].ShowLocalizedText("Rank5");
        }
        else
        {
            anim["Txt_GradeLetter"].ShowLocalizedText("Rank1");
        }

        AnimationData.Layer dataScore = anim.data.FindLayer("Txt_ScoreNum");
        // The score starts without winBonus so the loop below can add it back gradually.
        dataScore.ShowText(HudUI.MakeIntoScore(Mathf.FloorToInt(TrackWorld.Inst.playerScore - TrackWorld.Inst.winBonus)));

        //wait for a frame...
        float realStart = Time.realtimeSinceStartup;
        yield return null;
        //count up the bonus
        float amt = 0;
        // Real time keeps the count-up going regardless of Time.timeScale. amt runs from 0 toward
        // 1, so halfway through, half of winBonus has been added. If secondsToCountUpBonus is zero
        // or less, the loop is skipped.
        while(Time.realtimeSinceStartup - realStart < secondsToCountUpBonus)
        {
            //update the score
            amt = (Time.realtimeSinceStartup - realStart) / secondsToCountUpBonus;
            dataScore.ShowText(HudUI.MakeIntoScore(Mathf.FloorToInt(TrackWorld.Inst.playerScore - (1 - amt) * TrackWorld.Inst.winBonus)));
            yield return null;
        }

        //Popup the bonuses
        Vector3 pos = anim["Txt_TimeNum"].ImageCenter;
        pointsFX.ShowPopup(pos, TrackWorld.Inst.winBonus, false);

        //set the count up bonus to the proper ammount
        dataScore.ShowText(HudUI.MakeIntoScore(TrackWorld.Inst.Score));

        AchievementMgr.Inst.CheckAchievements();

        yield break;
    }
    
    public void Update()
    {
        // Only the two known button ids act, and any other click is ignored.
        if(anim.HasClick)
        {
            switch (anim.Click.id)
            {
                case "Btn_PlayAgain":
                    Game.Inst.RestartTrack(true, score);
                    break;

                case "Btn_MainMenu":
                    Game.Inst.ReturnToTrackMenu(true, TrackWorld.Inst.Score);
                    break;
            }
        }
    }
}
