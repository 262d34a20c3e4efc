/*
 * Stand-in for MPServices (the games-services sign-in and leaderboards): no service is reached;
 * each call is logged.
 */
using UnityEngine;

public class MPServices
{
    public static readonly MPServices Instance = new MPServices();
    public void SignIn() { Debug.Log("MPServices: sign in"); }
    public void PostScore(int score, int board) { Debug.Log("MPServices: post score " + score + " to board " + board); }
    public void ShowLeaderBoard(int board) { Debug.Log("MPServices: show leaderboard " + board); }
}
