/*
 * Drives the main menu panel. On each enable after the first start, it restarts the character
 * button's tween when a random character can be unlocked and TotalCurrency covers
 * CharacterBuyCost, and rewinds it otherwise. Closing plays the panel tweens backwards, then
 * rewinds them and hides the panel 0.3 s later. The tween with id "buttonPress" belongs to
 * MenuButton and is left alone throughout. Start also decides from the run counter whether to
 * fetch or show the promotional square while ads are enabled.
 */
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using UnityEngine;
using DG.Tweening;
using VoxelBusters.NativePlugins;
using Alrenix.Module.IAP;
using Alrenix.Module.Leaderboard;

public class MainMenu : MonoBehaviour {
    public Texture2D[] ShareImages;
    public Vector2 ketchappSquarePosition;
    public DOTweenAnimation CharacterButtonAnimation;

    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so this flag keeps OnEnable and
    /// OnDisable idle until Start has run once.
    /// </summary>
    private bool hasStarted = false;

    void OnEnable()
    {
        if (hasStarted) {
            Stat totalCurrency = StatManager.Instance.GetStatFromName ("TotalCurrency");

            bool canUnlockRandom = CharacterManager.Instance.CanUnlockRandomCharacter();
            bool ableToBuy = totalCurrency.HasCurrency(CharacterManager.Instance.CharacterBuyCost);

            if (canUnlockRandom && ableToBuy) {
                CharacterButtonAnimation.DORestart ();
            } else {
                CharacterButtonAnimation.DORewind ();
            }
        }
    }

    void OnDisable()
    {
        if (hasStarted) {
            // Each tween except "buttonPress" is restarted, so the panel plays its entrance again
            // on the next enable.
            foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>()) {
                if (anim.id != "buttonPress") {
                    anim.DORestart (false);
                }
            }
        }
    }

    public void OnClose() {
        // The 0.3 s delay lets the reversed tweens play before Close rewinds them and deactivates
        // the panel.
        Invoke ("Close", 0.3f);
        KetchappPromo.RemoveKetchappSquare ();
        foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>()) {
            if (anim.id != "buttonPress") {
                // Completing first makes the backward playback start from the tween's end state.
                anim.DOComplete ();
                anim.DOPlayBackwards ();
            }
        }
    }

    public void Close() {
        foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>()) {
            if (anim.id != "buttonPress") {
                anim.DORewind ();
            }
        }
        gameObject.SetActive (false);
    }

    public void DoBuyIAP() {
        IAPManager.Instance.BuyProduct (0);
    }

    public void DoOpenLeaderboard() {
        Leaderboards.Instance.TryOpenLeaderboard ();
    }

    public void DoShare() {
        ShareManager._.SaveScreenshot ();
    }

	// Use this for initialization
	void Start () {
        if(!hasStarted)
        {
            hasStarted = true;
            // The first unlock-and-afford check runs here, because the guard made the earlier
            // OnEnable call skip it.
            OnEnable();
        }
        
        if(Ads._.adsEnabled)
        {
            // runCounter values 1, 4 and 7 fetch the square, and 3, 6 and 9 show it. At 0, 0 % 3
            // is 0, but the second test needs a count above zero.
            if (ScoreController._.runCounter % 3 == 1)
            {
                KetchappPromo.FetchKetchappSquare();
            }
            if (ScoreController._.runCounter % 3 == 0 && ScoreController._.runCounter > 0)
            {
                // The stored position is a fraction of the screen. For example, (0.5, 0.2) on a
                // 1080×1920 screen gives (540, 384).
                KetchappPromo.ShowKetchappSquare(ketchappSquarePosition.x * Screen.width, ketchappSquarePosition.y * Screen.height);
            }
        }
    }
	
	void OnFinishedSharing (eShareResult result)
	{
	}
}
