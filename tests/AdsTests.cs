/*
 * Drives the custom ads layer, either against the local AdsServer from Game.cs or, when no server
 * is made, against an unreachable address. The tests cover loading and filtering the app list,
 * turning ads off on failure, and showing and closing the full-screen ad for each ad type. They
 * also cover a full-screen image held back by the server until GamePlay is up, and the rating
 * dialog that Escape opens from the leaderboard. Each test builds a fresh Game, whose Dispose
 * stops the server and deletes that launch's settings folder.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class AdsTests
{
    [Fact]
    public void AdListIsSortedFilteredCappedAndCachesTheFullScreenAd()
    {
        using (var game = new Game(ads: true))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            // Frames are run until both the tiny ads and the full-screen ad have downloaded; Until
            // fails the test after ten simulated seconds and prints the last log lines.
            Game.Until(() => ads.m_tinyAdsReady && ads.m_fullScreenAdsReady);
            // The pid numbers are expected in ascending order, built from the list the server
            // reads from its ads folder with the base address rewritten to this server.
            Assert.Equal(new[] { 3, 7, 12, 18, 25, 29, 33, 40, 51 }, ads.m_allApps.Select(a => a.m_pidNumber));
            // Only seven of those nine apps end up with an icon, and the first icon is 64 pixels
            // wide.
            Assert.Equal(7, ads.m_appsWithIcon.Count);
            Assert.Equal(64, ads.m_appsWithIcon[0].m_imageTexture2D.width);
            Assert.Equal(FullScreenAdsType.kFullScreenAdsCustom, ads.m_fullScreenAdsType);
            Assert.Equal(BannerAdsType.kBannerAdsCustom, ads.m_bannerAdsType);
            Assert.Equal("com.example.app7", ads.m_appForFullScreenAd.m_packagename);
            Assert.Equal(0, PlayerPrefs.GetInt("FullScreenAdIndex"));
        }
    }

    [Fact]
    public void UnreachableAdServerTurnsAdsOff()
    {
        // Without ads: true, Launch points the game at port 9 on the loopback address, so the list
        // request fails.
        using (var game = new Game())
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            // The failed request is logged exactly once, and both ad kinds fall back to None with
            // the ticker hidden.
            Assert.Equal(1, Game.Logged("Fail Whale!"));
            Assert.Equal(FullScreenAdsType.kFullScreenAdsNone, ads.m_fullScreenAdsType);
            Assert.Equal(BannerAdsType.kBannerAdsNone, ads.m_bannerAdsType);
            Assert.Empty(ads.m_appsWithIcon);
            Assert.False(Game.Obj("AdTicker").renderer.enabled);
        }
    }

    [Fact]
    public void FullScreenAdShowsByTypeAndClosesBackToTheGame()
    {
        using (var game = new Game(ads: true))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Game.Until(() => ads.m_fullScreenAdsReady);
            Game.ToGamePlay();
            FullScreenAdController screen = Game.Find<FullScreenAdController>();

            // This counts the log lines for the close notice, so each step compares against a
            // running count instead of a fixed number.
            System.Func<int> closed = () => Game.Logged("Debug: OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
            int count = closed();
            ads.ShowInterstitial();
            Assert.True(screen.m_bAdsDisplaying);
            // Tapping the image opens the advertised app's market page, closes the ad and reports
            // the close.
            Host.Tap("FullScreenAdImageButton");
            Assert.False(screen.m_bAdsDisplaying);
            Assert.Equal("market://details?id=com.example.app7", Application.openedURLs.Last());
            Assert.True(closed() > count);

            // After a close, the next ad must be cached again before ShowInterstitial shows the
            // screen.
            Game.Until(() => ads.m_fullScreenAdsReady);
            ads.ShowInterstitial();
            Assert.True(screen.m_bAdsDisplaying);
            count = closed();
            Host.Key(KeyCode.Escape);
            Assert.False(screen.m_bAdsDisplaying);
            Assert.Equal(count + 1, closed());

            // For None and Admob no screen appears, but a close is still reported at once. Since
            // count is bumped each pass, count + 2 holds both times: for example, with count = 5
            // after Escape the log holds 6, then 7 on the first pass (count becomes 6), then 8 on
            // the second (count becomes 7).
            foreach (FullScreenAdsType type in new[] { FullScreenAdsType.kFullScreenAdsNone, FullScreenAdsType.kFullScreenAdsAdmob })
            {
                ads.m_fullScreenAdsType = type;
                ads.ShowInterstitial();
                Assert.Equal(count + 2, closed());
                count++;
            }

            // Vungle uses the same full-screen screen, which is closed here by its CloseButton.
            ads.m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsVungle;
            Game.Until(() => ads.m_fullScreenAdsReady);
            ads.ShowInterstitial();
            Assert.True(screen.m_bAdsDisplaying);
            Host.Tap("CloseButton");
            Assert.Equal(count + 2, closed());

            ads.m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsChartboost;
            // Chartboost is initialized by hand before it is shown; it logs the interstitial,
            // reports one more close, and is ready again afterwards.
            ads.GetComponent<TGChartboost>().Initialize();
            ads.ShowInterstitial();
            Assert.Equal(1, Game.Logged("Chartboost: interstitial shown"));
            Assert.Equal(count + 3, closed());
            Assert.True(ads.GetComponent<TGChartboost>().IsAdsReady());
        }
    }

    [Fact]
    public void CachedFullScreenAdShowsOnceBeforeTheFirstRunAndTakesEveryTap()
    {
        // beforeStart resets FullScreenImage before the game starts, so the server holds back
        // fullscreen.png and only the tiny ads become ready.
        using (var game = new Game(ads: true, beforeStart: g => g.Ads.FullScreenImage.Reset()))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Game.Until(() => ads.m_tinyAdsReady);
            Assert.False(ads.m_fullScreenAdsReady);
            Game.ToGamePlay();
            // The image is released while GamePlay's in-game menu is up; the cached ad then shows
            // before any run starts, and the player stays not ready.
            game.Ads.ReleaseFullScreenImage();
            FullScreenAdController screen = Game.Find<FullScreenAdController>();
            Game.Until(() => screen.m_bAdsDisplaying);
            Assert.False(Game.Find<PlayerControl>().m_bReady);
            // This taps at the screen point of the StatsButton, which lies under the ad. The ad
            // takes the tap, opening the market link, and the scene stays GamePlay instead of
            // moving to the leaderboard.
            Host.TapAt(Camera.main.WorldToScreenPoint(Game.Obj("StatsButton").GetComponent<Collider>().bounds.center));
            Assert.False(screen.m_bAdsDisplaying);
            Assert.Equal("market://details?id=com.example.app7", Application.openedURLs.Last());
            Assert.Equal("GamePlay", Game.Scene);
            Game.Until(() => ads.m_fullScreenAdsReady);
            // Half a second after the ad is cached again, it has not come back on its own.
            Host.Wait(0.5f);
            Assert.False(screen.m_bAdsDisplaying);
            Host.Tap("PlayButton");
            Game.Until(() => Game.Find<PlayerControl>().m_bReady);

            // One that finishes caching while GamePlay still loads and is closed at once leaves the loading to finish.
            game.Ads.FullScreenImage.Reset();
            // Launch resets the statics but keeps the saved settings folder and the same server.
            game.Launch();
            Game.Until(() => Game.Find<TGCustomAds>().m_tinyAdsReady);
            Host.Tap("PlayButton");
            Game.Until(() => Game.Scene == "GamePlay");
            game.Ads.ReleaseFullScreenImage();
            screen = Game.Find<FullScreenAdController>();
            Game.Until(() => screen.m_bAdsDisplaying);
            // The loading text is still showing when the ad appears.
            Assert.True(Game.Find<GameController>().m_loadingTM.gameObject.activeSelf);
            Host.Key(KeyCode.Escape);
            Game.UntilGamePlayLoaded();
            // Closing the ad with Escape in the middle of loading must let the load finish without
            // engine errors.
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void RatingDialogListsAppsAndOpensTheirLinksOrTheRatingPage()
    {
        using (var game = new Game(ads: true))
        {
            TGCustomAds ads = Game.Find<TGCustomAds>();
            Game.Until(() => ads.m_tinyAdsReady);
            // Opening the leaderboard and pressing Escape there brings up the rating dialog.
            Host.Tap("LeaderboardButton");
            Host.Frame();
            Host.Key(KeyCode.Escape);
            Host.Frame();
            RatingScreenController rating = Game.Find<RatingScreenController>();
            string title = rating.m_AppGOs[0].m_appTitle.text;
            // The dialog may shorten a title and end it with dots, so the app is matched on the
            // start of its title with those dots trimmed. Titles stay within 22 characters and
            // descriptions within 33.
            TGApp app = ads.m_appsWithIcon.Single(a => a.m_title.StartsWith(title.TrimEnd('.')));
            Assert.True(title.Length <= 22 && rating.m_AppGOs.All(a => a.m_appDescription.text.Length <= 33));
            Host.Tap("FeaturedApp1");
            Assert.Equal(app.m_applink, Application.openedURLs.Last());
            // The review button opens this game's own market page, and the dialog is gone 0.2 s
            // later.
            Host.Tap("ReviewButton");
            Assert.Equal("market://details?id=com.example.runner", Application.openedURLs.Last());
            Host.Wait(0.2f);
            Assert.Null(Game.Find<RatingScreenController>());
            // The Menu key brings the dialog back, and Cancel also closes it.
            Host.Key(KeyCode.Menu);
            Host.Frame();
            Host.Tap("CancelButton");
            Host.Wait(0.2f);
            Assert.Null(Game.Find<RatingScreenController>());
            // GlobalScoreButton asks the services layer to show leaderboard 0.
            Host.Tap("GlobalScoreButton");
            Assert.Equal(1, Game.Logged("MPServices: show leaderboard 0"));
        }
    }

    [Fact]
    public void RatingDialogWithoutAppsHidesTheAppAreaAndQuits()
    {
        using (var game = new Game())
        {
            Host.Tap("LeaderboardButton");
            Host.Frame();
            Host.Key(KeyCode.Escape);
            Host.Frame();
            // With no ads, the dialog has no AppUX area, and QuitButton sets Engine.quit.
            Assert.Null(Game.Obj("AppUX"));
            Host.Tap("QuitButton");
            Assert.True(Engine.quit);
        }
    }
}
