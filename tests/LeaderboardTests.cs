/*
 * Drives the leaderboard scene as a player would reach it. Each test builds a Game, seeds saved
 * prefs in beforeStart when it needs them, and reaches the board by a menu tap or a direct level
 * load. It then checks the shown text, saved prefs, log counts and renderer state. Most checks
 * come after Host.Frame or Host.Wait, because rows, tiles and timed effects appear over later
 * frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class LeaderboardTests
{
    /// <summary>
    /// Seeds ten saved rows scored 900, 800 and on down to 0, plus a pending current score given as
    /// a string. It runs in beforeStart so the leaderboard finds these values when it opens.
    /// </summary>
    static void Scores(string current)
    {
        for (int i = 0; i < 10; i++)
        {
            PlayerPrefs.SetString("TGHighScore" + i + "Name", "x");
            PlayerPrefs.SetInt("TGHighScore" + i + "Score", 900 - 100 * i);
        }
        PlayerPrefs.SetString("CurrentScore", current);
    }

    [Fact]
    public void NewScoreTakesItsPlaceRowsAppearAndTheNewRowBlinks()
    {
        using (var game = new Game(beforeStart: g => Scores("450")))
        {
            Host.Tap("LeaderboardButton");
            Host.Frame();
            // The score 450 lands at row 5, below 500. The old last row, 0, falls off, so the list
            // now ends at 100.
            Assert.Equal(new[] { "900", "800", "700", "600", "500", "450", "400", "300", "200", "100" }, Enumerable.Range(0, 10).Select(i => Game.Text("Score" + i)));
            Assert.Equal(450, PlayerPrefs.GetInt("TGHighScore5Score"));
            // Taking in the score resets CurrentScore to "0". The score is posted once and the
            // game-over sound is played once.
            Assert.Equal("0", PlayerPrefs.GetString("CurrentScore"));
            Assert.Equal(1, Game.Logged("MPServices: post score 450 to board 0"));
            Assert.Equal(1, Game.Logged("Sound: GameOver"));
            LeaderboardController board = Game.Find<LeaderboardController>();
            // Rows appear one at a time. One frame in, only row 0 is drawn; after 1.1 s every row
            // is drawn. Row 5's alpha changes over that time, which is the new row's blink.
            Assert.True(board.m_scores[0].renderer.enabled && !board.m_scores[1].renderer.enabled);
            float alpha = board.m_scores[5].renderer.material.color.a;
            Host.Wait(1.1f);
            Assert.True(board.m_scores.All(s => s.renderer.enabled));
            Assert.NotEqual(alpha, board.m_scores[5].renderer.material.color.a);
        }
    }

    [Fact]
    public void AchievementTileShowsTheOneJustDoneThenTheNext()
    {
        // The save holds a just-finished achievement and a count of 2. The tile first shows the
        // completed one with its animation running. After a round trip to the achievements scene,
        // it shows the next one, still incomplete.
        using (var game = new Game(beforeStart: g => { PlayerPrefs.SetBool("NewAchievementDone", true); PlayerPrefs.SetInt("AchievementsCompleted", 2); }))
        {
            Host.Tap("LeaderboardButton");
            Host.Frame();
            AchievementsTile tile = Game.Find<AchievementsTile>();
            Assert.Equal("Baby Runner", tile.m_title.text);
            Assert.Equal("AchievementComplete", tile.m_thumbnailImage.renderer.material.mainTexture.name);
            Assert.True(tile.animation.isPlaying);
            Host.Tap("AchievementsButton");
            Host.Tap("BackButton");
            Host.Frame();
            tile = Game.Find<AchievementsTile>();
            Assert.Equal("Adult Runner", tile.m_title.text);
            Assert.Equal("AchievementIncomplete", tile.m_thumbnailImage.renderer.material.mainTexture.name);
        }
    }

    [Fact]
    public void ButtonsReplayOrOpenTheOtherScenesAndComeBack()
    {
        using (var game = new Game(beforeStart: g => PlayerPrefs.SetInt("ShowReplay", 1)))
        {
            Application.LoadLevel("Leaderboard");
            Host.Frame();
            Host.Tap("StoreButton");
            Assert.Equal("Store", Game.Scene);
            Host.Key(KeyCode.Escape);
            Host.Frame();
            Assert.Equal("Leaderboard", Game.Scene);
            Host.Tap("GlobalScoreButton");
            Assert.Equal(1, Game.Logged("MPServices: show leaderboard 0"));
            Host.Tap("MenuButton");
            Game.UntilGamePlayLoaded();
            Assert.NotNull(Game.Obj("PlayButton"));
            Host.Tap("StatsButton");
            Host.Frame();
            Assert.False(Host.Tap("ReplayButton"));
            // Arriving by the Stats button left the replay tap failing, so the flag is set again
            // before the leaderboard is loaded directly.
            PlayerPrefs.SetInt("ShowReplay", 1);
            Application.LoadLevel("Leaderboard");
            Host.Frame();
            Host.Tap("ReplayButton");
            Game.UntilGamePlayLoaded();
            Assert.Null(Game.Obj("PlayButton"));
            // A replay starts GamePlay with no PlayButton, and the player must become ready within
            // 1.1 s.
            Game.Until(() => Game.Find<PlayerControl>().m_bReady, 1.1f);
        }
    }

    [Fact]
    public void InterstitialShowsOneSecondAfterOpeningEveryInterval()
    {
        using (var game = new Game(ads: true))
        {
            Game.Until(() => Game.Find<TGCustomAds>().m_tinyAdsReady);
            Host.Tap("LeaderboardButton");
            // The interstitial is due one second after the leaderboard opens. None is shown at 0.9
            // s and one is shown by 1.1 s. A direct reload of the scene adds a second one.
            Host.Wait(0.9f);
            Assert.Equal(0, Game.Logged("Heyzap: show default"));
            Host.Wait(0.2f);
            Assert.Equal(1, Game.Logged("Heyzap: show default"));
            Application.LoadLevel("Leaderboard");
            Host.Wait(1.1f);
            Assert.Equal(2, Game.Logged("Heyzap: show default"));
        }
    }
}
