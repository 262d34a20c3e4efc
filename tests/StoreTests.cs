/*
 * Exercises the store opened from GamePlay: buying upgrades with gold, the coin-pack tab, dragging
 * the tile list and the billing setup. Each test calls OpenStore first, which enters GamePlay,
 * taps the store button and waits one frame so the tiles exist.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class StoreTests
{
    static void OpenStore()
    {
        Game.ToGamePlay();
        Host.Tap("StoreButton");
        Host.Frame();
    }

    [Fact]
    public void UpgradeBuysTheNextLevelOrSendsToTheCoinsTab()
    {
        using (var game = new Game())
        {
            OpenStore();
            StoreTile tile = Game.Obj("UpgradeTile0").GetComponent<StoreTile>();
            Assert.Equal("Magnet Power", tile.m_title.text);
            Assert.Equal("250", tile.m_coinsRequired.text);
            // The starting balance of 200 is below the 250 price, so the tap opens the
            // not-enough-coins screen. Closing it with Escape switches to the coins tab, where
            // TabCoinsPurchase shows state 2.
            Host.Tap("UpgradeTile0");
            Host.Frame();
            Assert.NotNull(Game.Obj("NotEnoughCoinsScreen(Clone)"));
            Host.Key(KeyCode.Escape);
            Host.Frame();
            Assert.Null(Game.Obj("NotEnoughCoinsScreen(Clone)"));
            Assert.NotNull(Game.Obj("CoinTile0"));
            Assert.Null(Game.Obj("UpgradeTile0"));
            Assert.Equal(2, Game.Obj("TabCoinsPurchase").GetComponent<ButtonState>().m_state);

            Host.Tap("TabUpgrades");
            // 200 plus 1000 gives 1200, and paying the 250 price leaves 950. The level goes to 1,
            // the next level costs 1000, and only the first pip fills.
            Unibiller.CreditBalance("gold", 1000);
            Host.Tap("UpgradeTile0");
            Assert.Equal(950m, Unibiller.GetCurrencyBalance("gold"));
            Assert.Equal(1, PlayerPrefs.GetInt("MagnetPowerLevel"));
            Assert.Equal("1000", tile.m_coinsRequired.text);
            Assert.Equal("950", Game.Text("CoinsLeft"));
            Assert.Equal("LevelFill", tile.m_level1Image.renderer.material.mainTexture.name);
            Assert.Equal("LevelEmpty", tile.m_level2Image.renderer.material.mainTexture.name);

            // The 1000 price is more than the 950 left, so the screen opens again. Tapping its
            // background also leads to the coins tab.
            Host.Tap("UpgradeTile0");
            Host.Frame();
            Host.Tap("Background");
            Host.Frame();
            Assert.NotNull(Game.Obj("CoinTile0"));
        }
    }

    [Fact]
    public void CoinPackAsksBillingWhichAnswersUnpaid()
    {
        using (var game = new Game())
        {
            OpenStore();
            Host.Tap("TabCoinsPurchase");
            Host.Tap("CoinTile2");
            // Billing answers that the pack was not paid, so the wait dialog closes and no gold is
            // added.
            Assert.Equal(1, Game.Logged("Unibill: purchase of com.example.runner.coins3 not paid"));
            Host.Frame();
            Assert.Null(Game.Obj("WaitDialog(Clone)"));
            Assert.Equal(200m, Unibiller.GetCurrencyBalance("gold"));
            Assert.Equal("200", Game.Text("CoinsLeft"));
        }
    }

    [Fact]
    public void ListScrollsWithADragAndSpringsBackThenBackReturns()
    {
        using (var game = new Game())
        {
            OpenStore();
            Transform first = Game.Obj("UpgradeTile0").transform;
            Assert.Equal(2.5f, first.position.y, 3);
            // Dragging 100 pixels up moves the first tile from y 2.5 to 3.2. After release, it
            // springs back to 2.5 within a second.
            Input.SetMouseButton(true, new Vector3(400, 200, 0));
            Host.Frame();
            Input.SetMouseButton(true, new Vector3(400, 300, 0));
            Host.Frame();
            Assert.Equal(3.2f, first.position.y, 3);
            Input.SetMouseButton(false, new Vector3(400, 300, 0));
            Host.Wait(1);
            Assert.Equal(2.5f, first.position.y, 1);
            Host.Tap("BackButton");
            Assert.Equal("GamePlay", Game.Scene);
        }
    }

    [Fact]
    public void InAppPurchasesStartFromTheInventory()
    {
        using (var game = new Game())
        {
            OpenStore();
            // The billing system must report ready with a single success log line, and five
            // purchasable items must be loaded.
            Assert.True(TGInAppPurchases.Instance.m_systemReady);
            Assert.Equal(1, Game.Logged("onBillerReady:SUCCESS"));
            Assert.Equal(5, Unibiller.AllPurchasableItems.Length);
        }
    }
}
