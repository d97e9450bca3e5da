/*
 * Singleton that decides and drives the second-chance offer. A revive is ready when the current
 * score reaches minimumPercentageOfHightscore percent of the TopScore stat and a rewarded ad is
 * ready. OpenReviveMenu shows the ReviveUI panel 0.1 s later and starts its countdown. The revive
 * button plays the ad: a reward calls PlayerController.DoRevive, and no reward ends the run.
 * Active tells ReviveUI when to count down.
 */
using UnityEngine;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;

public class Revive : MonoBehaviour
{
    public static Revive _;
    public float ReviveTimer = 5.0f;

    [HideInInspector]
    public bool Active;

    [Tooltip("Percentage Of Hightscore needed to show a revive.")]
    public float minimumPercentageOfHightscore = 50;

    void Awake()
    {
        if (_ == null)
        {
            _ = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    bool ReviveRequirementsMet()
    {
        var highScore = Singleton<StatManager>.Instance.GetStatFromName("TopScore").value.GetValue<int>();
        var currentScore = ScoreController._.score;

        // For example, with a top score of 40 and the default 50, a score of 20 gives 0.5 and
        // passes, while 19 fails.
        float percentOfHighscore = currentScore * 1.0f / (highScore * 1.0f);

        return percentOfHighscore >= minimumPercentageOfHightscore * 0.01;
    }

    public bool IsReviveReady()
    {
        if (ReviveRequirementsMet() && Ads._.RewardAdReady())
            return true;

        return false;
    }

    public void OpenReviveMenu()
    {
        Invoke("DelayOpenReviveMenu", 0.1f);
    }

    public void DelayOpenReviveMenu()
    {
        AudioController._.Revive();

        var revivePanel = ReviveUI._.transform.GetChild(0).gameObject;
        Active = true;
        ReviveUI._.timer = ReviveTimer;
        revivePanel.SetActive(true);

        LavaFloorController._.DeletePoppup();
    }

    public void OnReviveButton()
    {
        AudioController._.StopRevive();
        // Both callbacks are assigned before the ad plays, so either outcome is handled.
        Ads._.OnRewardAction = DoRevive;
        Ads._.OnNoRewardAction = DoNotRevive;
        Ads._.PlayRewardedAd();
        // Clearing Active stops the ReviveUI countdown while the ad runs.
        Active = false;
    }

    public void DoRevive()
    {
        PlayerController._.DoRevive();
        var revivePanel = ReviveUI._.transform.GetChild(0).gameObject;        
        revivePanel.SetActive(false);
        Active = false;
    }

    public void DoNotRevive()
    {
        PlayerController._.EndRun();
        ReviveUI._.Close();

        Active = false;
    }
}
