/*
 * A button handler that asks the Leaderboards singleton to try opening its leaderboard.
 */
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.Module.Leaderboard;

public class OpenLeaderboards : MonoBehaviour {
	public void OnButtonPress() {
        Singleton<Leaderboards>.Instance.TryOpenLeaderboard();
    }
}
