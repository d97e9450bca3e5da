/*
 * Opens the Leaderboards singleton's leaderboard when the component starts, then two seconds later
 * sends score, achievement and challenge events through the GameEventManager singleton, all inside
 * a MovementEffects coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using MovementEffects;
using Timing = MovementEffects.Timing;

namespace Alrenix.Module.Leaderboard
{
    public class TestLeaderboards : MonoBehaviour
    {
        void Start()
        {
            Timing.RunCoroutine( TestLeaderboard() );
        }

        IEnumerator<float> TestLeaderboard( )
        {
            Singleton<Leaderboards>.Instance.TryOpenLeaderboard(  );

            // Execution resumes here two seconds later, so the three notifications fire only after
            // the open request.
            yield return Timing.WaitForSeconds( 2.0f );

			SingletonClass<GameEventManager>.Instance.Notify( "UpdateScore", new GameEventArgs( 20 ) );
			SingletonClass<GameEventManager>.Instance.Notify( "Achievement", new GameEventArgs( 1, 10 ) );
			SingletonClass<GameEventManager>.Instance.Notify( "Challenge", new GameEventArgs( 10, 50) );
        }


    }
}
