/*
 * Platform helpers: store pages and links, the games-services scores, and the session log.
 */
using UnityEngine;

public static class Utilities
{
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void GotoRating()
	{
		OpenURL("market://details?id=" + GetPackageName());
	}

	// The publisher is the second part of the package name, so com.example.runner lists "example".
	public static void ShowMoreApps()
	{
		OpenURL("market://search?q=pub:" + GetPackageName().Split('.')[1]);
	}

	public static void PostScore(int score, int leaderboard)
	{
		MPServices.Instance.PostScore(score, leaderboard);
	}

	public static void ShowLeaderBoard(int leaderboard)
	{
		MPServices.Instance.ShowLeaderBoard(leaderboard);
	}

	public static void StartSessionLog()
	{
		Debug.Log("Session started");
	}

	public static void EndSessionLog()
	{
		Debug.Log("Session ended");
	}

	public static string GetPackageName()
	{
		return Application.bundleIdentifier;
	}

	// Only an Android player can ask the system which packages are installed.
	public static bool IsAppInstalled(string packageName)
	{
		return false;
	}
}
