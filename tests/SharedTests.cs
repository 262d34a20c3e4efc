/*
 * Checks how atlas frames map onto sprite materials on the menu. It also checks that saved
 * settings and the gold balance outlast a relaunch of the game.
 */
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class SharedTests
{
    [Fact]
    public void AtlasFramesSetTextureOffsetScaleAndSize()
    {
        using (var game = new Game())
        {
            // The title frame is half the atlas wide and a quarter of it high, starting three
            // quarters up. Its object is scaled to 5.12 wide.
            Material title = Game.Obj("Title").renderer.sharedMaterial;
            Assert.Equal(0.5f, title.GetTextureScale("_MainTex").x, 4);
            Assert.Equal(0.25f, title.GetTextureScale("_MainTex").y, 4);
            Assert.Equal(0.75f, title.GetTextureOffset("_MainTex").y, 4);
            Assert.Equal(5.12f, Game.Obj("Title").transform.localScale.x, 4);
            // A second sprite on the same atlas material shows its own frame and leaves the title's alone.
            GameObject other = new GameObject("Other");
            other.AddComponent<Renderer>().sharedMaterial = Game.Obj("Title").GetComponent<SpriteSheet>().material;
            SpriteSheet sheet = other.AddComponent<SpriteSheet>();
            sheet.atlasFilePath = "MenuAtlas";
            sheet.imageFileName = "run2.png";
            Host.Frame();
            // The frame for run2.png starts one eighth of the way across the atlas.
            Assert.Equal(0.125f, other.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 4);
            Assert.Equal(0.75f, Game.Obj("Title").renderer.sharedMaterial.GetTextureOffset("_MainTex").y, 4);
            GameObject runner = Game.Obj("RunnerIcon");
            Host.Wait(1.0f);
            // The runner icon steps one frame every tenth of a second over four frames, each 0.125
            // wide. For example, at Time.time 1.23, (int)12.3 % 4 gives 0, so the x offset is 0.
            Assert.Equal((int)(Time.time * 10) % 4 * 0.125f, runner.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 4);
            runner.GetComponent<SpriteSheetAnimation>().enableAnimation = false;
            // With animation off, asking for frame 2 sets the offset to 0.25 across and 0.5 up.
            runner.GetComponent<SpriteSheetAnimation>().ChangeToImageIndex(2);
            Assert.Equal(0.25f, runner.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 4);
            Assert.Equal(0.5f, runner.renderer.sharedMaterial.GetTextureOffset("_MainTex").y, 4);
        }
    }

    [Fact]
    public void SavedSettingsAndWalletSurviveARestart()
    {
        using (var game = new Game())
        {
            Host.Tap("SoundButton");
            Game.ToGamePlay();
            // Launch starts the game again on the same saved prefs. Sound stays off and the button
            // keeps state 1, gold stays at 200, and ShowHelp, set when GamePlay was entered, is
            // still 1.
            game.Launch();
            Assert.False(SoundManager.IsSoundEnabled());
            Assert.False(Game.Obj("MenuController").audio.isPlaying);
            Assert.Equal(1, Game.Obj("SoundButton").GetComponent<ButtonState>().m_state);
            Assert.Equal(200m, Unibiller.GetCurrencyBalance("gold"));
            Assert.Equal(1, PlayerPrefs.GetInt("ShowHelp"));
        }
    }
}
