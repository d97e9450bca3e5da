/*
 * Singleton that signs the user in to the native game services and sets up every configured
 * ChimpLeaderBoard. Start authenticates only on the very first launch or once a sign-in has
 * succeeded before, then creates each leaderboard and subscribes it to its stat or progress event.
 * TryOpenLeaderboard repeats that setup, asks for sign-in on the first press when needed, and
 * opens the leaderboard UI.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

namespace Alrenix.Module.Leaderboard
{
    public class Leaderboards : Singleton<Leaderboards>
    {
        public ChimpLeaderBoard[] leaderboards;
        public StatsData stats;

        public Score[] scores;

        public bool pressedLeaderboard;

        [HideInInspector]
        private readonly string FirstStartup = "MGTFirstStartup";
        private readonly string HasSignedIn = "MGTDidSignIn";

        public void Start()
        {
            // The stored flag defaults to 1 and is cleared at once, but the local copy stays 1 for
            // the rest of this call, so the first launch still triggers authentication.
            int firstStartUp = PlayerPrefs.GetInt(FirstStartup, 1);
            if (firstStartUp == 1)
            {
                PlayerPrefs.SetInt(FirstStartup, 0);
            }
            // When the services are unavailable, the leaderboards are neither created nor
            // subscribed here.
            if (!NPBinding.GameServices.IsAvailable())
            {
                Debug.LogWarning("NativePlugin game services are not available!");
                return;
            }
            int hasSignedIn = PlayerPrefs.GetInt(HasSignedIn, 0);

            if (firstStartUp == 1 || hasSignedIn > 0)
            {
                //Authenticate user.
                NPBinding.GameServices.LocalUser.Authenticate(OnAuthenticationCompletion);
            }


            // Entries that are already created are skipped, so this loop never creates or
            // subscribes an entry twice.
            for (int i = 0; i < leaderboards.Length; i++)
            {
                if (!leaderboards[i].IsCreated)
                {
                    leaderboards[i].CreateLeaderBoard();
                    leaderboards[i].SubscribeToEvent(stats);
                }
            }
        }

        public void TryOpenLeaderboard()
        {
            // Sign-in is requested at most on the first press. pressedLeaderboard then stays true,
            // so later presses go straight to showing the UI.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated && !pressedLeaderboard)
            {
                NPBinding.GameServices.LocalUser.Authenticate(OnAuthenticationCompletion);
            }
            pressedLeaderboard = true;


            for (int i = 0; i < leaderboards.Length; i++)
            {
                if (!leaderboards[i].IsCreated)
                {
                    leaderboards[i].CreateLeaderBoard();
                    leaderboards[i].SubscribeToEvent(stats);
                }
            }


            ShowLeaderboard();
        }


        /// <summary>
        /// Remembers the sign-in so later launches authenticate automatically, and creates any
        /// leaderboard not yet created, without subscribing it.
        /// </summary>
        private void OnAuthenticationCompletion(bool _success, string _error)
        {
            if (_success)
            {
                PlayerPrefs.SetInt(HasSignedIn, 1);

                
                for (int i = 0; i < leaderboards.Length; i++)
                {
                    if (!leaderboards[i].IsCreated)
                    {
                        leaderboards[i].CreateLeaderBoard();
                    }
                }
            }
            else
            {
                Debug.LogWarning(_error);
            }
        }


        public void ShowLeaderboard()
        {
            
            // Always opens the leaderboard with global ID "Highscore", whatever the leaderboards
            // array holds.
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID("Highscore", eLeaderboardTimeScope.ALL_TIME, OnShowLeaderboardCompletion);
        }

        /// <summary>
        /// Ignores _error: ResumeUnity is called whatever the result.
        /// </summary>
        private void OnShowLeaderboardCompletion(string _error)
        {
            this.ResumeUnity();
        }


        public void LoadScore()
        {

            // Each leaderboard loads its top scores into its own scores array.
            for (int i = 0; i < leaderboards.Length; i++)
            {
                leaderboards[i].LoadScores();
            }
        }
    }
}
