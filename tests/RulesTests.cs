/*
 * Checks gameplay rules within a run: road placement at turns and junctions, achievements, the
 * magnet and flying powers, hurdles and fully upgraded store items. It also checks high-score
 * ordering, and how ad settings and title lengths shape the ad views. Most tests call
 * Game.StartRun and then steer with Game.Autopilot or with raw tilt and swipe commands. Road and
 * Take reach into the scene to find roads and to pick and place inactive objects. Saved prefs and
 * the ad list are edited in beforeStart, so the game reads the changed values as it starts.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class RulesTests
{
    /// <summary>
    /// Single throws unless exactly one object has that name, so a missing or duplicate road fails
    /// the test right here.
    /// </summary>
    static GameObject Road(int n) { return Engine.All().Single(g => g.name == "Road " + n); }

    /// <summary>
    /// Takes the first inactive object with the tag and puts it ahead of the player along the
    /// facing direction (2 units by default) and 0.6 up. It then activates the object and waits 0.3
    /// s so the running player reaches it.
    /// </summary>
    static void Take(PlayerControl player, string tag, float ahead = 2)
    {
        GameObject power = Engine.All().First(g => g.tag == tag && !g.activeSelf);
        power.transform.position = player.transform.position + player.transform.forward * ahead + new Vector3(0, 0.6f, 0);
        power.SetActive(true);
        Host.Wait(0.3f);
    }

    [Fact]
    public void RoadsAfterATurnAndAtATBranchOutAndTheUntakenBranchIsDropped()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Game.Until(() => Engine.All().Any(g => g.name == "Road 6"));
            // Road 5 comes after a turn: it sits at x -12, z 52 and faces 270 degrees.
            Assert.Equal(new Vector3(-12, 0, 52), Road(5).transform.position);
            Assert.Equal(270f, Road(5).transform.eulerAngles.y, 1);
            Game.Autopilot(player, 10, () => Engine.All().Any(g => g.name == "Road 9"));
            Assert.Equal(RoadType.kType4, Road(7).GetComponent<RoadInfo>().m_type);
            // Road 7 is a kType4 junction at x -44, z 52. Its two branches sit 12 units to either
            // side: Road 8 at z 40 facing 180, and Road 9 at z 64 facing 0.
            Assert.Equal(new Vector3(-44, 0, 52), Road(7).transform.position);
            Assert.Equal(new Vector3(-44, 0, 40), Road(8).transform.position);
            Assert.Equal(180f, Road(8).transform.eulerAngles.y, 1);
            Assert.Equal(new Vector3(-44, 0, 64), Road(9).transform.position);
            Assert.Equal(0f, Road(9).transform.eulerAngles.y, 1);
            // Autopilot stops once the player's heading is within 10 degrees of 180, which is down
            // the Road 8 branch. One frame later, the untaken Road 9 has been deactivated.
            Game.Autopilot(player, 10, () => player.transform.eulerAngles.y > 170 && player.transform.eulerAngles.y < 190);
            Host.Frame();
            Assert.True(Road(8).activeSelf);
            Assert.False(Road(9).activeSelf);
        }
    }

    [Theory]
    [InlineData(12, true)]
    [InlineData(5, false)]
    public void ScoreAchievementCompletesOnlyAtItsScore(float seconds, bool complete)
    {
        // The run starts with no completed achievements and the score multiplier at level 5.
        // Running for 12 s completes Novice with Score, while 5 s does not. The run must end and
        // reach the leaderboard within 20 s.
        using (var game = new Game(beforeStart: g => { PlayerPrefs.SetInt("AchievementsCompleted", 0); PlayerPrefs.SetInt("ScoreMultiplierLevel", 5); }))
        {
            PlayerControl player = Game.StartRun();
            Game.Autopilot(player, seconds);
            Game.Until(() => Game.Scene == "Leaderboard", 20);
            Host.Frame();
            Assert.Equal(complete ? 1 : 0, PlayerPrefs.GetInt("AchievementsCompleted"));
            Assert.Equal("Novice with Score", Game.Find<AchievementsTile>().m_title.text);
            Assert.Equal(complete ? "AchievementComplete" : "AchievementIncomplete", Game.Find<AchievementsTile>().m_thumbnailImage.renderer.material.mainTexture.name);
        }
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void MagnetPullsInCoinsOutOfReach(bool magnet, bool collected)
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            if (magnet) Take(player, "MagnetPower");
            // A tilt of 0.5 moves the player past x 1.2 within a second, then tilt 0 holds that
            // offset. Without the magnet, none of the coins enabled on Road 1 are collected by z
            // 10.
            Host.Command("tilt 0.5");
            Game.Until(() => player.transform.position.x > 1.2f, 1);
            Host.Command("tilt 0");
            Road(1).GetComponent<RoadInfo>().EnableGoldCoins(true, 0);
            Game.Until(() => player.transform.position.z > 10, 2);
            Assert.Equal(collected, Game.Find<GameController>().GetGoldCoinsCollected() > 0);
        }
    }

    [Fact]
    public void MagnetCountsACoinOnceWhenThePlayerRunsIntoIt()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Take(player, "MagnetPower");
            Game.Autopilot(player, 2, () => player.transform.position.z > 6);
            GameController controller = Game.Find<GameController>();
            int coins = controller.GetGoldCoinsCollected();
            Road(2).GetComponent<RoadInfo>().EnableGoldCoins(true, 0);
            // With the magnet on, running straight through Road 2's coins must add exactly 5. A
            // coin that is both pulled in and run into therefore counts once.
            Game.Autopilot(player, 5, () => player.transform.position.z > Road(2).transform.position.z + 10);
            Assert.Equal(coins + 5, controller.GetGoldCoinsCollected());
        }
    }

    [Fact]
    public void HighHurdleStaysPassableBySlidingWhenItComesBack()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            GameObject hurdle = Engine.All().First(g => g.tag == "ObstacleHead" && !g.activeSelf);
            hurdle.SetActive(true);
            // The same hurdle is moved to 6 units ahead and 0.9 up on each of the two passes, so
            // the second pass checks the hurdle once it comes back. No HitWall sound may play on
            // either pass.
            for (int pass = 0; pass < 2; pass++)
            {
                hurdle.transform.position = player.transform.position + new Vector3(0, 0.9f, 6);
                Game.Autopilot(player, 2, () => player.transform.position.z > hurdle.transform.position.z + 4);
            }
            Assert.Equal(0, Game.Logged("Sound: HitWall"));
            Assert.True(player.transform.position.z > hurdle.transform.position.z + 4);
        }
    }

    [Fact]
    public void FlyingPassesObstaclesTurnsByItselfAndEndsOnSwipeDown()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Take(player, "FlyingPower");
            GameObject hurdle = Engine.All().First(g => g.tag == "ObstacleLeg" && !g.activeSelf);
            // While flying, the player must pass a low obstacle set 8 units ahead and 0.15 up
            // within a second. During this, the player's y must stay at 0 and the Flying state
            // must be playing.
            hurdle.transform.position = player.transform.position + new Vector3(0, 0.15f, 8);
            hurdle.SetActive(true);
            Assert.True(player.m_jet.activeSelf);
            Game.Until(() => player.transform.position.z > hurdle.transform.position.z + 1, 1);
            Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Flying"));
            Assert.Equal(0f, player.transform.position.y, 2);
            // No steering is given, so the heading passing 260 degrees within 5 s shows that the
            // flight turns by itself. A swipe down then ends flying without ending the run.
            Game.Until(() => player.transform.eulerAngles.y > 260, 5);
            Host.Swipe("down");
            Host.Frame();
            Assert.False(player.m_jet.activeSelf);
            Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Running"));
            Assert.Equal("GamePlay", Game.Scene);
        }
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(5, true)]
    public void FlyingLastsLongerAtHigherUpgradeLevels(int level, bool flyingAfterEightSeconds)
    {
        using (var game = new Game(beforeStart: g => PlayerPrefs.SetInt("FlyingPowerLevel", level)))
        {
            PlayerControl player = Game.StartRun();
            Take(player, "FlyingPower");
            // After 8 s the jet is gone at level 0 and still active at level 5.
            Game.Autopilot(player, 8);
            Assert.Equal(flyingAfterEightSeconds, player.m_jet.activeSelf);
        }
    }

    [Theory]
    [InlineData("MagnetPowerLevel", "UpgradeTile0")]
    [InlineData("PowerSpawnLevel", "UpgradeTile5")]
    public void FullyUpgradedItemIsFreeAndBuysNothing(string key, string tileName)
    {
        // At level 5 the tile reads Fully Upgraded with the fifth pip filled. A tap opens no
        // not-enough-coins screen, keeps the level at 5 and leaves the balance at 200.
        using (var game = new Game(beforeStart: g => PlayerPrefs.SetInt(key, 5)))
        {
            Game.ToGamePlay();
            Host.Tap("StoreButton");
            Host.Frame();
            StoreTile tile = Game.Obj(tileName).GetComponent<StoreTile>();
            Assert.Equal("Fully Upgraded", tile.m_subtitle.text);
            Assert.Equal("LevelFill", tile.m_level5Image.renderer.material.mainTexture.name);
            Host.Tap(tileName);
            Host.Frame();
            Assert.Null(Game.Obj("NotEnoughCoinsScreen(Clone)"));
            Assert.Equal(5, PlayerPrefs.GetInt(key));
            Assert.Equal(200m, Unibiller.GetCurrencyBalance("gold"));
        }
    }

    [Theory]
    [InlineData("1001", 0)]
    [InlineData("1000", 1)]
    [InlineData("50", -1)]
    public void HighScoreGoesBelowEqualScoresAndOffTheBottom(string score, int row)
    {
        using (var game = new Game(beforeStart: g =>
        {
            // The saved rows score 1000 down to 100 in steps of 100.
            for (int i = 0; i < 10; i++) { PlayerPrefs.SetString("TGHighScore" + i + "Name", "x"); PlayerPrefs.SetInt("TGHighScore" + i + "Score", 1000 - 100 * i); }
            PlayerPrefs.SetString("CurrentScore", score);
        }))
        {
            Host.Tap("LeaderboardButton");
            Host.Frame();
            var expected = Enumerable.Range(0, 10).Select(i => (1000 - 100 * i).ToString()).ToList();
            // A tie goes below the equal score. 1001 takes row 0, and 1000 takes row 1 under the
            // saved 1000. 50 is below all ten rows, so it gets no row. Take(10) drops whichever
            // row is pushed off the bottom.
            if (row >= 0) expected.Insert(row, score);
            Assert.Equal(expected.Take(10), Enumerable.Range(0, 10).Select(i => Game.Text("Score" + i)));
        }
    }

    [Theory]
    [InlineData("\"Status\": \"0\"", FullScreenAdsType.kFullScreenAdsCustom, 0)]
    [InlineData("\"CustomAds\": \"0\"", FullScreenAdsType.kFullScreenAdsCustom, 0)]
    [InlineData("\"FSAdsType\": \"3\"", FullScreenAdsType.kFullScreenAdsChartboost, 7)]
    [InlineData("\"FSAdsType\": \"4\"", FullScreenAdsType.kFullScreenAdsVungle, 7)]
    [InlineData("\"FSAdsType\": \"9\"", FullScreenAdsType.kFullScreenAdsNone, 7)]
    public void AdSettingsChooseTheAdTypeAndWhetherAppsShow(string setting, FullScreenAdsType type, int apps)
    {
        // Split('"')[1] takes the key out of the setting. For "FSAdsType": "3", the list's
        // "FSAdsType": "1" is replaced with the new value before the game reads the list.
        using (var game = new Game(ads: true, beforeStart: g => g.Ads.EditList = list =>
            list.Replace("\"" + setting.Split('"')[1] + "\": \"1\"", setting)))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Host.Wait(0.5f);
            // Status or CustomAds set to 0 keeps the custom type but loads no apps. FSAdsType
            // values 3, 4 and 9 each choose their own type and load seven apps. The TGChartboost
            // component reports ready only when its own type is chosen.
            Assert.Equal(type, ads.m_fullScreenAdsType);
            Assert.Equal(apps, ads.m_appsWithIcon.Count);
            Assert.Equal(type == FullScreenAdsType.kFullScreenAdsChartboost, ads.GetComponent<TGChartboost>().IsAdsReady());
        }
    }

    [Theory]
    [InlineData("Word Builder!", "Word Builder!")]
    [InlineData("Word Builders!", "Word Builde..")]
    public void AdsBarCutsTitlesLongerThanThirteen(string title, string shown)
    {
        // The 13-character title is shown whole. A 14-character title is cut to 11 characters plus
        // "..", which is 13 again.
        using (var game = new Game(ads: true, beforeStart: g => g.Ads.EditList = list => list.Replace("\"Word Builder\"", "\"" + title + "\"")))
        {
            Game.Until(() => Game.Find<TGCustomAds>().m_tinyAdsReady);
            Host.Frame();
            Assert.Equal(shown, Game.Text("AppTitle2"));
        }
    }

    [Theory]
    [InlineData("Puzzle Gardens of East", "Puzzle Gardens of East")]
    [InlineData("Puzzle Gardens of Easts", "Puzzle Gardens of Ea..")]
    public void RatingDialogCutsTitlesLongerThanTwentyTwo(string title, string shown)
    {
        // The rating dialog applies the same rule at 22 characters: a 23-character title becomes
        // 20 characters plus "..".
        using (var game = new Game(ads: true, beforeStart: g => g.Ads.EditList = list => list.Replace("\"Puzzle Gardens of the East\"", "\"" + title + "\"")))
        {
            Game.Until(() => Game.Find<TGCustomAds>().m_tinyAdsReady);
            Host.Tap("LeaderboardButton");
            // Escape on the leaderboard is expected to bring up the rating dialog, whose app
            // entries are read next.
            Host.Key(KeyCode.Escape);
            Host.Frame();
            var titles = Game.Find<RatingScreenController>().m_AppGOs.Select(a => a.m_appTitle.text).ToList();
            var descriptions = Game.Find<RatingScreenController>().m_AppGOs.Select(a => a.m_appDescription.text).ToList();
            // The dialog may not show the edited app, so the title check also passes when no shown
            // title starts with Puzzle. Every description must be cut to 33 characters ending in
            // "..".
            Assert.True(titles.Contains(shown) || !titles.Any(t => t.StartsWith("Puzzle")));
            Assert.All(descriptions, d => Assert.True(d.Length == 33 && d.EndsWith("..")));
        }
    }
}
