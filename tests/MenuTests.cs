/*
 * Covers the main menu scene: startup, the sound toggle, the help overlay, the play and
 * leaderboard buttons, the ads bar and the ad ticker. Each test starts from a fresh Game that
 * opens on the Menu scene. Results are checked through scene names, named objects, log counts and
 * opened URLs. The ads tests build the Game with ads: true and wait for m_tinyAdsReady before
 * reading any ads view.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MenuTests
{
    [Fact]
    public void StartOpensMenuWithMusicAndOneAdsObjectForTheRun()
    {
        using (var game = new Game(ads: true))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Game.Until(() => ads.m_tinyAdsReady);
            Assert.Equal("Menu", Game.Scene);
            Assert.True(Game.Obj("MenuController").audio.isPlaying);
            // Reloading the menu must not add a second ads object, and the session start is logged
            // only once for the whole run.
            Application.LoadLevel("Menu");
            Host.Wait(0.2f);
            Assert.Single(Engine.All(), g => g.GetComponent<TGCustomAds>() != null);
            Assert.Equal(1, Game.Logged("Session started"));
        }
    }

    [Fact]
    public void SoundButtonSavesTheSettingAndStopsMusicAndButtonSounds()
    {
        using (var game = new Game())
        {
            Host.Tap("SoundButton");
            Assert.True(PlayerPrefs.GetBool("SoundDisabled"));
            // The button's m_state goes to 1 when sound is off and to 2 when sound is back on.
            Assert.Equal(1, Game.Obj("SoundButton").GetComponent<ButtonState>().m_state);
            Assert.False(Game.Obj("MenuController").audio.isPlaying);
            int clicks = Game.Logged("Sound: ButtonClick");
            // The click count taken while muted must not grow on the tap that turns sound back on.
            Host.Tap("SoundButton");
            Assert.Equal(clicks, Game.Logged("Sound: ButtonClick"));
            Assert.False(PlayerPrefs.GetBool("SoundDisabled"));
            Assert.Equal(2, Game.Obj("SoundButton").GetComponent<ButtonState>().m_state);
            Assert.True(Game.Obj("MenuController").audio.isPlaying);
        }
    }

    [Fact]
    public void HelpOverlayPausesTheMenuUntilClosed()
    {
        using (var game = new Game())
        {
            Host.Tap("HelpButton");
            Host.Frame();
            Assert.NotNull(Game.Obj("HelpScreen(Clone)"));
            // While the help overlay is up, taps on the menu behind it fail. The close button
            // (given 0.2 s) and Escape (given one frame) both remove the overlay.
            Assert.False(Host.Tap("LeaderboardButton"));
            Host.Tap("CloseButton");
            Host.Wait(0.2f);
            Assert.Null(Game.Obj("HelpScreen(Clone)"));
            Host.Tap("HelpButton");
            Host.Key(KeyCode.Escape);
            Host.Frame();
            Assert.Null(Game.Obj("HelpScreen(Clone)"));
            Host.Tap("LeaderboardButton");
            Assert.Equal("Leaderboard", Game.Scene);
        }
    }

    [Fact]
    public void PlayShowsLoadingThenGamePlay()
    {
        using (var game = new Game())
        {
            Host.Tap("PlayButton");
            // The loading screen appears in the same frame as the tap, while the scene is still
            // Menu. GamePlay follows within 0.2 s, and ShowHelp is saved as 1.
            Assert.NotNull(Game.Obj("LoadingScreen(Clone)"));
            Assert.Equal("Menu", Game.Scene);
            Host.Wait(0.2f);
            Assert.Equal("GamePlay", Game.Scene);
            Assert.Equal(1, PlayerPrefs.GetInt("ShowHelp"));
        }
    }

    [Fact]
    public void LeaderboardButtonOpensLeaderboardWithoutReplay()
    {
        using (var game = new Game())
        {
            Host.Tap("LeaderboardButton");
            Host.Frame();
            Assert.Equal("Leaderboard", Game.Scene);
            // The default of 1 makes this check fail if the key was never written. Opening the
            // board from the menu must therefore store 0, and the Replay button must not respond.
            Assert.Equal(0, PlayerPrefs.GetInt("ShowReplay", 1));
            Assert.False(Host.Tap("ReplayButton"));
        }
    }

    [Fact]
    public void MoreFreeAppsOpensThePublishersPage()
    {
        using (var game = new Game())
        {
            Host.Tap("MoreFreeAppsButton");
            Assert.Equal("market://search?q=pub:example", Application.openedURLs.Last());
        }
    }

    [Fact]
    public void AdsBarShowsTheDownloadedAppsAndOpensTheTappedOne()
    {
        using (var game = new Game(ads: true))
        {
            Game.Until(() => Game.Find<TGCustomAds>().m_tinyAdsReady);
            Host.Frame();
            // Titles too long for the bar are cut and end in "..", and seven app images are shown.
            // Tapping the second image opens that app's store link.
            Assert.Equal("Ocean Fishi..", Game.Text("AppTitle1"));
            Assert.Equal("Word Builder", Game.Text("AppTitle2"));
            Assert.Equal(7, Enumerable.Range(1, 7).Count(i => Game.Obj("AppImage" + i) != null));
            Host.Tap("AppImage2");
            Assert.Equal("market://details?id=com.example.app4", Application.openedURLs.Last());
        }
    }

    [Fact]
    public void AdTickerCyclesTheIconsAndOpensTheShownApp()
    {
        using (var game = new Game(ads: true))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Game.Until(() => ads.m_tinyAdsReady);
            Renderer ticker = Game.Obj("AdTicker").renderer;
            // After 2.1 s the ticker shows an icon, and a tap opens its link. After another 2.1 s,
            // the next tap must open a different link. The first link must be one of the loaded
            // apps.
            Host.Wait(2.1f);
            Assert.True(ticker.enabled);
            Host.Tap("AdTicker");
            string first = Application.openedURLs.Last();
            Host.Wait(2.1f);
            Host.Tap("AdTicker");
            Assert.Contains(first, ads.m_appsWithIcon.Select(a => a.m_applink));
            Assert.NotEqual(first, Application.openedURLs.Last());
        }
    }
}
