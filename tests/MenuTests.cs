using System.Linq;
using UnityEngine;
using Xunit;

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
            Application.LoadLevel("Menu");
            Host.Wait(0.2f);
            Assert.Single(Engine.All().Where(g => g.GetComponent<TGCustomAds>() != null));
            Assert.Equal(1, Game.Logged("Session started"));
        }
    }
}
