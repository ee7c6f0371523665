using System;
using UnityEngine;

/// <summary>
/// Signs the player in to the platform's social service and sends scores to its leaderboard.
/// </summary>
public class LeaderBoardController {

	/// <summary>
	/// The callback runs once sign-in has answered, whatever the answer was.
	/// </summary>
	public static void Start(Action onSignIn) {
		Social.localUser.Authenticate((bool success) => {
			Debug.Log("Sign-in " + (success ? "succeeded" : "failed"));
			onSignIn();
		});
	}

	public static void SendScore(int score, string leaderboardId) {
		Social.ReportScore(score, leaderboardId, (bool success) => {
			Debug.Log("Score " + score + " sent to " + leaderboardId + ": " + success);
		});
	}

	public static void ShowLeaderBoard() {
		Social.ShowLeaderboardUI();
	}
}
