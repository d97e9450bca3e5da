/*
 * Describes one native leaderboard and reports scores to it when a game event fires. A leaderboard
 * is either a Statistic, fed by a named stat's event, or a Progress, fed by a custom event that
 * carries a value and a total. SubscribeToEvent hooks UpdateLeaderBoard to the right event, and
 * LoadScores creates the native leaderboard on demand if CreateLeaderBoard hasn't run yet.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.Leaderboard
{
    [Serializable]
    public class ChimpLeaderBoard
    {
        [Header("Global ID")]
        public string global_ID;

        [Header("Type")]
        public LeaderboardType type;

        [Header("Statistic")]
        public string stat;

        [Header("Value")]
        public LeaderboardValue value;

        [Header("Progress")]
        public string progress;

        /// <summary>
        /// Set only by CreateLeaderBoard. Leaderboards checks it so that each entry is set up once
        /// by its loops.
        /// </summary>
        private bool isCreated;

        /// <summary>
        /// Number of decimal places kept when the float score is turned into the integer the
        /// service accepts.
        /// </summary>
        [Header("Decimals")]
        public int decimals;

        public VoxelBusters.NativePlugins.Leaderboard leaderBoard;

        public Score[] scores;

        


        public ChimpLeaderBoard(string global_ID)
        {
            this.global_ID = global_ID;
        }

        public ChimpLeaderBoard(string global_ID, string stat)
        {
            this.global_ID = global_ID;
            type = LeaderboardType.Statistic;
            this.stat = stat;
        }

        /// <summary>
        /// A Progress leaderboard. value chooses whether the reported score is the raw count or the
        /// count divided by the total.
        /// </summary>
        public ChimpLeaderBoard(string global_ID, LeaderboardValue value, string progress)
        {
            this.global_ID = global_ID;
            type = LeaderboardType.Progress;
            this.value = value;
            this.progress = progress;
        }

        public bool IsCreated
        {
            get
            {
                return isCreated;
            }
        }


        /// <summary>
        /// For Statistic the event name comes from the stat found in data. For Progress the
        /// progress string is itself the event name.
        /// </summary>
        public void SubscribeToEvent(StatsData data)
        {
            if (type.Equals(LeaderboardType.Statistic))
            {
                Stat stat = data.GetStat(this.stat);
                GameEventManager.Instance.Subscribe(stat.GetStatEvent(), UpdateLeaderBoard);
            }
            else
            {
                GameEventManager.Instance.Subscribe(progress, UpdateLeaderBoard);
            }
        }

        //Create a leaderboard.
        public void CreateLeaderBoard()
        {
            leaderBoard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(global_ID);
            isCreated = true;
        }


        /// <summary>
        /// Argument 0, and for Progress argument 1, must be boxed ints or the casts throw
        /// InvalidCastException. Example: Progress with Percentage, arguments 3 and 4, decimals 2
        /// gives 3/4 = 0.75, times 100 = 75, reported as 75. A Statistic value of 12 with decimals
        /// 1 is reported as 120.
        /// </summary>
        public void UpdateLeaderBoard(object sender, GameEventArgs args)
        {
            float value = (int) args.GetArg(0);
            float value2 = 0;

            if (type.Equals(LeaderboardType.Progress))
            {
                value2 = (int) args.GetArg(1);

                if (this.value.Equals(LeaderboardValue.Percentage))
                {
                    value /= value2;
                }
            }


            for(int i = 0; i < decimals; i++)
            {
                value *= 10;
            }
            

            // Math.Round rounds halves to the nearest even number, so 2.5 becomes 2 and 3.5
            // becomes 4.
            NPBinding.GameServices.ReportScoreWithGlobalID(global_ID, (long) Math.Round(value), OnReportScoreCompletion);
        }



        /// <summary>
        /// A failed report is only logged with the leaderboard's ID and is not retried.
        /// </summary>
        private void OnReportScoreCompletion(bool _success, string _error)
        {
            if (_success)
            {
            }
            else
            {
                Debug.LogWarning("ReportScorecompletion: Things went wrong : " + _error + " for " + global_ID);
            }
        }


        //load scores
        #region LoadScores
        public void LoadScores()
        {
            // Creates the leaderboard on first use, so top scores can be loaded before Start or
            // TryOpenLeaderboard has created it.
            if (leaderBoard != null)
            {
                leaderBoard.LoadTopScores(OnLoadScoreCompletion);
            }
            else
            {
                CreateLeaderBoard();
                leaderBoard.LoadTopScores(OnLoadScoreCompletion);
            }
        }


        //called when score are loaded.
        private void OnLoadScoreCompletion(Score[] _scores, Score _localUserScore, string _error)
        {
            // Replaces the previous scores and logs the rank, user and value of each.
            scores = _scores;

            

            foreach (Score item in scores)
            {
                Debug.Log(item.Rank + " - " + item.User + " - " + item.Value);
            }
        }
        #endregion
    }
}
