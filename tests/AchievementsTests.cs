/*
 * Checks the achievements scene after AchievementsCompleted is saved as 1 before launch. It checks
 * fourteen tiles with their titles and thumbnails, a downward swipe that moves the list before it
 * settles back, and Escape returning to GamePlay.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class AchievementsTests
{
    [Fact]
    public void FourteenAchievementsListedScrollAndGoBack()
    {
        using (var game = new Game(beforeStart: g => PlayerPrefs.SetInt("AchievementsCompleted", 1)))
        {
            Game.ToGamePlay();
            Host.Tap("AchievementsButton");
            Host.Frame();
            // The tiles are sorted by m_index so that tiles[0] is the first tile in the list,
            // whatever order the engine keeps objects in.
            var tiles = Engine.All().Select(g => g.GetComponent<AchievementsTile>()).Where(t => t != null).OrderBy(t => t.m_index).ToList();
            Assert.Equal(14, tiles.Count);
            Assert.Equal("Super Marathoner", tiles[13].m_title.text);
            Assert.Equal(new[] { "AchievementComplete", "AchievementComplete", "AchievementIncomplete" },
                tiles.Take(3).Select(t => t.m_thumbnailImage.renderer.material.mainTexture.name));
            Host.Swipe("down");
            Assert.True(tiles[0].transform.position.y < 3);
            Host.Wait(1);
            // One second after the swipe, the first tile is back at y 3, checked to one decimal
            // place.
            Assert.Equal(3f, tiles[0].transform.position.y, 1);
            Host.Key(KeyCode.Escape);
            Host.Frame();
            Assert.Equal("GamePlay", Game.Scene);
        }
    }
}
