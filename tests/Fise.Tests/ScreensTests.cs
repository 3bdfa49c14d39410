/*
 * Drives the games' shared screens through the engine host: the intro that shows two images and
 * plays the game's voice, the overlay that covers a game while that voice plays, the score getter,
 * the outro with its stars, and the close, menu and hover buttons. Each test builds a scene's
 * objects in the callback it passes to Open, advances time with Host.Step and Host.Run, and checks
 * the scene names collected in loaded. Voice and image files are written into a Resources folder
 * inside a temporary working directory, which each test instance makes for itself and removes on
 * Dispose.
 */
using System;
using System.IO;
using System.Linq;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScreensTests : EngineTest, IDisposable
{
    /// <summary>
    /// Both paths are read once per test instance, since xUnit makes a new instance for each test:
    /// cwd is the directory to return to, and dir is a new, empty temporary folder.
    /// </summary>
    readonly string cwd = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory().FullName;

    public ScreensTests() => Directory.SetCurrentDirectory(dir);

    /// <summary>
    /// Puts back the old working directory before deleting the temporary folder and everything in
    /// it, so the process is not left inside a directory that no longer exists.
    /// </summary>
    public void Dispose()
    {
        Directory.SetCurrentDirectory(cwd);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// An empty subclass closes the generic star game over int, giving the outro test a concrete
    /// type to add as a component.
    /// </summary>
    class Quiz : StarsMainGameScript<int> { }

    static SoundManager Sounds => SoundManager.getInstance();

    /// <summary>
    /// The path is relative to dir/Resources. Missing folders are created first, and an existing
    /// file is overwritten.
    /// </summary>
    void Asset(string path, byte[] data)
    {
        path = Path.Combine(dir, "Resources", path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    /// <summary>A silent 8-bit mono RIFF/WAVE voice of half a second: 50 data bytes at 100 bytes/s.</summary>
    void Voice(string name)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        // The RIFF size of 86 counts everything after that field: 4 bytes for WAVE, 8 + 16 for the
        // fmt chunk and 8 + 50 for the data chunk.
        w.Write("RIFF"u8); w.Write(86); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(100); w.Write(100); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(50); w.Write(new byte[50]);
        // The file is named after the game, and Sounds.IsPlaying later looks the voice up by that
        // same name.
        Asset("Cerinte_sounds/" + name + ".wav", m.ToArray());
    }

    [Fact]
    public void IntroShowsItsImagesPlaysTheVoiceAndLoadsTheGameOnce()
    {
        Voice("Game");
        foreach (string side in new[] { "left", "right" })
            Asset("Intro_images/" + side + ".png", Convert.FromHexString("89504E470D0A1A0A0000000D4948445200000140000000F0"));
        LoadHelper._leftImage = "left";
        LoadHelper._rightImage = "right";
        LoadHelper.selectedGameName = "Game";
        Intro intro = null;
        Open("Intro", () =>
        {
            intro = Go("intro").AddComponent<Intro>();
            intro._continueButton = Go("continue");
            intro._leftImageRenderer = Go("l").AddComponent<SpriteRenderer>();
            intro._rightImageRenderer = Go("r").AddComponent<SpriteRenderer>();
        });
        Host.Step();
        Assert.Equal(("left", "right", 320), (intro._leftImageRenderer.sprite.name, intro._rightImageRenderer.sprite.name, intro._leftImageRenderer.sprite.texture.width));
        Assert.True(Sounds.IsPlaying("Game"));
        // The voice lasts 0.5 s. At 0.4 s only the Intro has loaded, and by 0.7 s the game named
        // in selectedGameName has followed it.
        Host.Run(0.4f);
        Assert.Single(loaded);
        Host.Run(0.3f);
        Assert.Equal(new[] { "Intro", "Game" }, loaded);

        // The Intro is reopened and continue is clicked twice, with the game name changed in
        // between, yet Game loads only once: the first click decides the scene and the second
        // click is ignored.
        SceneManager.LoadScene("Intro");
        Host.Step();
        Host.Click(intro._continueButton);
        LoadHelper.selectedGameName = "Other";
        Host.Click(intro._continueButton);
        Host.Step();
        Assert.Equal(new[] { "Intro", "Game", "Intro", "Game" }, loaded);
    }

    [Fact]
    public void IntroForTestingCoversTheGameForItsVoiceOrUntilSkipped()
    {
        Voice("Game");
        IntroForTesting overlay = null;
        Action build = () =>
        {
            overlay = Go("overlay").AddComponent<IntroForTesting>();
            overlay.spriteRenderer = overlay.gameObject.AddComponent<SpriteRenderer>();
            overlay.skipButton = Go("skip", overlay.gameObject);
            overlay.skipButtonSpriteRenderer = overlay.skipButton.AddComponent<SpriteRenderer>();
            overlay.spriteRenderer.enabled = overlay.skipButtonSpriteRenderer.enabled = false;
        };
        Open("Game", build);
        IStarsScoreGeter fise = StarsScoreHelper.iGeter;
        // Opening the game scene installs a FiseScoreGetter as StarsScoreHelper.iGeter.
        Assert.IsType<FiseScoreGetter>(fise);
        Host.Run(2 / 30f);
        Assert.True(overlay.spriteRenderer.enabled && overlay.skipButtonSpriteRenderer.enabled && Sounds.IsPlaying("Game"));
        // The overlay is still alive at 2/30 + 0.45 ≈ 0.52 s and destroyed by about 0.62 s. A
        // destroyed Unity object converts to false, which is what Assert.True and Assert.False
        // check here.
        Host.Run(0.45f);
        Assert.True(overlay);
        Host.Run(0.1f);
        Assert.False(overlay);

        SceneManager.LoadScene("Game");
        // Reloading the game keeps the same score getter instance instead of making a new one.
        Assert.Same(fise, StarsScoreHelper.iGeter);
        Host.Run(2 / 30f);
        // Skip stops the voice at once, but the overlay is only gone after the next step, because
        // Unity destroys objects at the end of the frame.
        Host.Click(overlay.skipButton);
        Assert.False(Sounds.IsPlaying("Game"));
        Host.Step();
        Assert.False(overlay);

        // No voice was written for the scene named Silent, and there the overlay is gone within
        // 2/30 s.
        Open("Silent", build);
        Host.Run(2 / 30f);
        Assert.False(overlay);
    }

    [Fact]
    public void FiseScoreGetterStepsDownAtThreeQuartersAndHalf()
    {
        var fise = new FiseScoreGetter();
        // Worked cases for GetScore(good, bad): 3 of 4 is exactly 0.75 and gives 75, 5 of 7 ≈ 0.71
        // drops to 50, 1 of 2 still gives 50, and 1 of 3 gives 0.
        Assert.Equal(new[] { 100, 75, 50, 50, 0 },
            new[] { (9, 0), (3, 1), (5, 2), (1, 1), (1, 2) }.Select(a => fise.GetScore(a.Item1, a.Item2)));
    }

    [Fact]
    public void OutroLightsTheScoresStarsThenReplaysOrGoesOnIgnoringClicksWhileLoading()
    {
        Quiz quiz = null;
        Outro outro = null;
        AudioClip ding = Clip("ding", 0.3f);
        // Open loads each scene once; the Outro's build stays for die() to show it again.
        Open("Outro", () =>
        {
            outro = Go("outro").AddComponent<Outro>();
            outro.starSequence = new[] { "a", "b", "c" }.Select(n => Sequence(n, null, "off", "on")).ToArray();
            outro.reloadButton = Go("reload");
            outro.nextButton = Go("next");
            outro.starsFX = Effect();
            outro.starFXClip = ding;
        });
        Open("Game", () => quiz = Go("quiz").AddComponent<Quiz>());
        // Ends the quiz, then watches 3.1 s of steps. Both buttons must stay hidden until the last
        // 0.2 s and be shown at the end. Returns how many times the ding started.
        int ShowOutro()
        {
            quiz.die();
            Host.Run(2 / 30f);
            int plays = 0;
            float end = Time.time + 3.1f;
            for (bool was = false, now; Time.time < end; was = now)
            {
                Assert.False(Time.time < end - .2f && (outro.nextButton.activeSelf || outro.reloadButton.activeSelf));
                Host.Step();
                // A play counts only where IsPlaying turns from false to true, so two stars count
                // as two only if the 0.3 s ding has stopped between them.
                now = Sounds.IsPlaying(ding);
                if (now && !was) plays++;
            }
            Assert.True(outro.nextButton.activeSelf && outro.reloadButton.activeSelf);
            return plays;
        }

        // Three good answers and one bad give a share of 0.75, which lights the first two of the
        // three stars, with a ding for each.
        foreach (bool good in new[] { true, true, true, false }) quiz.RegisterAnswer(0, good);
        Assert.Equal(2, ShowOutro());
        Assert.Equal(new uint[] { 1, 1, 0 }, outro.starSequence.Select(s => s.CurrentChildIndex));
        // Reload is clicked before next, and only the reload's Game load happens, because clicks
        // are ignored once a load has started.
        Host.Click(outro.reloadButton);
        Host.Click(outro.nextButton);
        Host.Step();
        Assert.Equal(new[] { "Outro", "Game", "Outro", "Game" }, loaded);

        // The reloaded game has no answers registered and no ding plays. This time next is clicked
        // first, so VirtualRevista loads and reload is ignored.
        Assert.Equal(0, ShowOutro());
        Host.Click(outro.nextButton);
        Host.Click(outro.reloadButton);
        Host.Step();
        Assert.Equal(new[] { "Game", "Outro", "VirtualRevista" }, loaded.Skip(3));
    }

    [Fact]
    public void CloseButtonTakesAGameBackToTheMagazine()
    {
        GameObject close = null;
        Open("Game", () => close = Go("close").AddComponent<VRevistaGameCloseButton>().gameObject);
        Host.Step();
        Host.Click(close);
        Host.Step();
        Assert.Equal(new[] { "Game", "VirtualRevista" }, loaded);
    }

    [Fact]
    public void TestMenuOpensTheClickedSceneAndMarksItRedOnReturn()
    {
        SpriteRenderer[] squares = null;
        // Each label carries its own name as TextMesh text and a black square as a child.
        // LoadTestingScene sits on the label itself.
        Open("Menu", () => squares = new[] { "Game1", "Game2" }.Select(n =>
        {
            GameObject label = Go(n);
            label.AddComponent<TextMesh>().text = n;
            var square = Go("square", label).AddComponent<SpriteRenderer>();
            square.color = Color.black;
            label.AddComponent<LoadTestingScene>();
            return square;
        }).ToArray());
        Host.Step();
        // Clicking the second label stores its text as selectedGameName and loads the scene of
        // that name.
        Host.Click(squares[1].transform.parent.gameObject);
        Assert.Equal(("Game2", "Game2"), (LoadHelper.selectedGameName, loaded.Last()));
        // Reopening the menu runs the build again, so the squares are new and start black. The red
        // on Game2 therefore comes from the clicked label being remembered across loads, while
        // Game1 stays black.
        SceneManager.LoadScene("Menu");
        Host.Step();
        Assert.Equal(new[] { Color.black, Color.red }, squares.Select(s => s.color));
    }

    [Fact]
    public void PointerOverMakesTheButtonTranslucentUntilItLeaves()
    {
        VerifyButtonMouseOverEffect button = null;
        Open("Game", () =>
        {
            button = Go("verify").AddComponent<VerifyButtonMouseOverEffect>();
            button.gameObject.AddComponent<SpriteRenderer>().color = new Color(.2f, .4f, .6f);
            button.alphaLevel = .5f;
        });
        Host.Step();
        var renderer = button.GetComponent<SpriteRenderer>();
        // SendMessage calls the pointer handlers directly. Enter changes only alpha, setting it to
        // alphaLevel and keeping red, green and blue; exit brings alpha back to 1.
        button.gameObject.SendMessage("OnMouseEnter");
        Assert.Equal(new Color(.2f, .4f, .6f, .5f), renderer.color);
        button.gameObject.SendMessage("OnMouseExit");
        Assert.Equal(new Color(.2f, .4f, .6f), renderer.color);
    }
}
