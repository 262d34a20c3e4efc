/*
 * Plays the GamePlay scene through the Game helpers. The tests cover loading and the road sequence
 * it lays, the in-game menu, the endless road under the autopilot, swipes and tilt, score and
 * speed, and coins at a multiplier. They also cover the crash that leads to the leaderboard,
 * pausing, and the bar each power shows. Upgrade levels are saved through beforeStart before
 * launch, and every test starts from a fresh launch with its own settings folder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GamePlayTests
{
    /// <summary>
    /// Finds the road named "Road n" among all objects, active or not; Single fails the test when
    /// none, or more than one, has that name.
    /// </summary>
    static RoadInfo Road(int n) { return Engine.All().Single(g => g.name == "Road " + n).GetComponent<RoadInfo>(); }

    [Fact]
    public void LoadingLaysTheSequenceGivesFreeCoinsAndSignsInOnce()
    {
        // PowerSpawnLevel is saved as 3 before launch, and the controller then holds 12 as the
        // delay before random powers are enabled.
        using (var game = new Game(beforeStart: g => { PlayerPrefs.SetInt("PowerSpawnLevel", 3); }))
        {
            Game.ToGamePlay();
            GameController controller = Game.Find<GameController>();
            Assert.Equal("Loading.. 100 %", controller.m_loadingTM.text);
            Host.Wait(0.2f);
            // Roads 1 to 6 are laid in a fixed order, with a single kType2 in fourth place.
            Assert.Equal(new[] { RoadType.kType1, RoadType.kType1, RoadType.kType1, RoadType.kType2, RoadType.kType1, RoadType.kType1 },
                Enumerable.Range(1, 6).Select(i => Road(i).m_type));
            Assert.Equal(12f, Game.Field(controller, "m_durationToEnableRandomPower"));
            // The first load credits 200 gold. Reloading GamePlay leaves the balance at 200, and
            // the sign-in is logged only once.
            Assert.Equal(200m, Unibiller.GetCurrencyBalance("gold"));
            Application.LoadLevel("GamePlay");
            Game.UntilGamePlayLoaded();
            Assert.Equal(200m, Unibiller.GetCurrencyBalance("gold"));
            Assert.Equal(1, Game.Logged("MPServices: sign in"));
        }
    }

    [Fact]
    public void InGameMenuStartsTheRunOrOpensTheOtherScenes()
    {
        using (var game = new Game())
        {
            Game.ToGamePlay();
            Host.Tap("StoreButton");
            Assert.Equal("Store", Game.Scene);
            Host.Tap("BackButton");
            Game.UntilGamePlayLoaded();
            Host.Tap("AchievementsButton");
            Assert.Equal("Achievements", Game.Scene);
            Host.Key(KeyCode.Escape);
            Game.UntilGamePlayLoaded();
            Host.Tap("PlayButton");
            PlayerControl player = Game.Find<PlayerControl>();
            // The run needs about a second after Play: the player is not ready at 0.9 s but is
            // ready by 1.1 s.
            Host.Wait(0.9f);
            Assert.False(player.m_bReady);
            Host.Wait(0.2f);
            Assert.True(player.m_bReady);
            // Once the run starts, the camera follows at a distance of 1.5, the scoreboard is
            // shown and the stats button is gone.
            Assert.Equal(1.5f, Camera.main.GetComponent<SmoothFollow>().distance);
            Assert.NotNull(Game.Obj("ScoreBoard"));
            Assert.Null(Game.Obj("StatsButton"));
        }
        // A second launch checks StatsButton. It opens Leaderboard and saves ShowReplay as 0,
        // which is read with 1 as the default so that an unset key would fail.
        using (var game = new Game())
        {
            Game.ToGamePlay();
            Host.Tap("StatsButton");
            Assert.Equal("Leaderboard", Game.Scene);
            Assert.Equal(0, PlayerPrefs.GetInt("ShowReplay", 1));
        }
    }

    [Fact]
    public void EndlessRoadRecyclesChangesEnvironmentAndCapsBends()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            var seen = new HashSet<string>();
            bool separatorBeforeBarricade = true, lampAfterBend = false;
            // The stop callback runs on each autopilot step and always returns false, so it only
            // records what is live over the full 45 s.
            Game.Autopilot(player, 45, () =>
            {
                var live = Engine.All().Where(g => g.activeInHierarchy).ToList();
                var roads = live.Select(g => g.GetComponent<RoadInfo>()).Where(r => r != null).ToList();
                // At most two bends of each kind may be live at once.
                foreach (RoadType bend in new[] { RoadType.kType2, RoadType.kType3, RoadType.kType4 })
                    Assert.True(roads.Count(r => r.m_type == bend) <= 2);
                if (roads.Any(r => r.m_type == RoadType.kType5)) seen.Add("separator");
                // A barricade or bicycle that appears before any kType5 road has been seen clears
                // the flag.
                if (live.Any(g => g.tag == "Barricade1" || g.tag == "Bicycle") && !seen.Contains("separator")) separatorBeforeBarricade = false;
                if (live.Any(g => g.GetComponent<HurdleInfo>() != null && g.GetComponent<HurdleInfo>().m_type == HurdleType.kType6)) lampAfterBend = true;
                // Road names are recorded as well, so seeing Road 40 shows that roads kept being
                // laid during the run.
                foreach (RoadInfo r in roads) { seen.Add(r.m_type.ToString()); seen.Add(r.name); }
                if (live.Any(g => g.tag == "GoldCoin")) seen.Add("coins");
                return false;
            });
            Assert.Equal("GamePlay", Game.Scene);
            Assert.Contains("separator", seen);
            Assert.Contains("coins", seen);
            Assert.Contains("kType3", seen);
            Assert.True(separatorBeforeBarricade);
            Assert.True(lampAfterBend);
            Assert.Contains("Road 40", seen);
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void SwipesJumpSlideAndTurnAndTiltSteers()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Host.Swipe("up");
            Assert.Equal(PlayerSwipeAction.kSwipeUp, player.m_action);
            Host.Wait(0.2f);
            // 0.2 s into the jump, the player is higher than 0.2.
            Assert.True(player.transform.position.y > 0.2f);
            Host.Wait(0.8f);
            Host.Swipe("down");
            Assert.Equal(PlayerSwipeAction.kSwipeDown, player.m_action);
            Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Sliding"));
            // A tilt of 0.3 held for 0.1 s moves the player past x 0.3.
            Host.Command("tilt 0.3");
            Host.Wait(0.1f);
            Host.Command("tilt 0");
            Assert.True(player.transform.position.x > 0.3f);
            GameObject turn = Engine.All().First(g => g.tag == "TurnArea" && g.activeInHierarchy);
            // The autopilot runs until the first active turn area is less than 1.3 ahead, and then
            // the swipe is made by hand; a left swipe turns the player to 270 degrees.
            Game.Autopilot(player, 10, () => Vector3.Dot(turn.transform.position - player.transform.position, player.transform.forward) < 1.3f);
            Host.Swipe("left");
            Assert.Equal(270f, player.transform.eulerAngles.y, 1);
            Assert.Equal(PlayerSwipeAction.kSwipeLeft, player.m_action);
        }
    }

    [Fact]
    public void ScoreGrowsAndIsShownEveryHalfSecondAndSpeedRises()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Host.Wait(0.1f);
            // The score reads 0 at 0.1 s and is above 0 by 0.55 s, in line with the text
            // refreshing every half second.
            Assert.Equal("0", Game.Text("ScoreText"));
            Host.Wait(0.45f);
            int first = int.Parse(Game.Text("ScoreText"));
            Assert.True(first > 0);
            Game.Autopilot(player, 20);
            Assert.True(int.Parse(Game.Text("ScoreText")) > first);
            // After 20 s of autopilot, the speed has reached 18.
            Assert.Equal(18f, player.m_speed);
        }
    }

    [Fact]
    public void CoinsArePickedUpAtTheirMultiplierAndFlyToTheCounter()
    {
        // With CoinsMultiplierLevel saved as 2, the first coin picked up counts as 3 and plays one
        // pickup sound.
        using (var game = new Game(beforeStart: g => PlayerPrefs.SetInt("CoinsMultiplierLevel", 2)))
        {
            PlayerControl player = Game.StartRun();
            GameController controller = Game.Find<GameController>();
            Game.Autopilot(player, 30, () => controller.GetGoldCoinsCollected() > 0);
            Assert.Equal(3, controller.GetGoldCoinsCollected());
            Assert.Equal("3", Game.Text("CoinsText"));
            Assert.Equal(1, Game.Logged("Sound: GoldCoin"));
            // Coins flying to the counter sit in two private lists of the player, read here by
            // reflection; exactly one is in flight, and it is switched off within 3 s.
            var flying = ((System.Collections.ArrayList)Game.Field(player, "m_goldCoinsToAttract")).Cast<GameObject>()
                .Concat(((System.Collections.ArrayList)Game.Field(player, "m_goldCoinsMoveAway")).Cast<GameObject>()).ToList();
            Assert.Single(flying);
            Game.Until(() => !flying[0].activeSelf, 3);
        }
    }

    [Fact]
    public void CrashEndsTheRunSavesScoreAndCoinsAndOpensLeaderboard()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            GameController controller = Game.Find<GameController>();
            Game.Autopilot(player, 30, () => controller.GetGoldCoinsCollected() > 0);
            // The autopilot stops at the first coin, and the run is then left alone until the
            // animator's RunningState reaches 5 or more.
            Game.Until(() => player.GetComponent<Animator>().GetInteger("RunningState") >= 5, 10);
            int coins = controller.GetGoldCoinsCollected();
            // The scene stays GamePlay for 1.9 s and then changes to Leaderboard within the next
            // 0.5 s.
            Host.Wait(1.9f);
            Assert.Equal("GamePlay", Game.Scene);
            Game.Until(() => Game.Scene == "Leaderboard", 0.5f);
            Host.Frame();
            Assert.True(PlayerPrefs.GetInt("TGHighScore0Score") > 0);
            Assert.Equal(1, PlayerPrefs.GetInt("ShowReplay"));
            // The coins collected are added to the 200 gold the first load gives.
            Assert.Equal(200m + coins, Unibiller.GetCurrencyBalance("gold"));
            Assert.True(coins > 0);
        }
    }

    [Fact]
    public void PauseStopsTheRunUntilContinued()
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            Host.Tap("PauseButton");
            Host.Frame();
            float z = player.transform.position.z;
            Host.Wait(1);
            // While paused, the player does not move over a full second.
            Assert.Equal(z, player.transform.position.z);
            Host.Tap("SoundButton");
            // Sound toggled from the pause screen is saved at once.
            Assert.True(PlayerPrefs.GetBool("SoundDisabled"));
            Host.Tap("ContinueButton");
            Host.Wait(0.2f);
            Assert.True(player.transform.position.z > z);
            Assert.Null(Game.Obj("PauseScreen(Clone)"));
            Host.Tap("PauseButton");
            Host.Frame();
            z = player.transform.position.z;
            // Escape resumes the run just as Continue does.
            Host.Key(KeyCode.Escape);
            Host.Wait(0.1f);
            Assert.True(player.transform.position.z > z);
            Host.Tap("PauseButton");
            Host.Frame();
            // The Menu button on the pause screen leaves the run for the Menu scene.
            Host.Tap("MenuButton");
            Assert.Equal("Menu", Game.Scene);
        }
    }

    [Theory]
    [InlineData("MagnetPower", "MagnetPowerThumbnail")]
    [InlineData("FlyingPower", "FlyingPowerThumbnail")]
    [InlineData("FastInvisiblePower", "FastRunPowerThumbnail")]
    [InlineData("ScoreMultiplierPower", "2XScoringPowerThumbnail")]
    public void PowerTakenShowsItsDrainingBar(string tag, string thumbnail)
    {
        using (var game = new Game())
        {
            PlayerControl player = Game.StartRun();
            GameObject power = Engine.All().First(g => g.tag == tag && !g.activeSelf);
            // A hidden power with this tag is placed 2 ahead of and 0.6 above the player and
            // switched on, so the run picks it up within 0.3 s.
            power.transform.position = player.transform.position + new Vector3(0, 0.6f, 2);
            power.SetActive(true);
            Host.Wait(0.3f);
            Assert.False(power.activeSelf);
            Assert.Equal(1, Game.Logged("Sound: PowerPickup"));
            PowerBar bar = Engine.All().Select(g => g.GetComponent<PowerBar>()).Single(b => b != null && b.gameObject.activeInHierarchy);
            // The active bar shows this power's thumbnail, and its fill shrinks over the next half
            // second.
            Assert.Equal(thumbnail, bar.m_thumnail.renderer.material.mainTexture.name);
            float fill = bar.m_fill.transform.localScale.x;
            Host.Wait(0.5f);
            Assert.True(bar.m_fill.transform.localScale.x < fill);
        }
    }
}
