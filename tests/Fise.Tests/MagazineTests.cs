/*
 * Exercises the magazine flow from the book button through the contents list, page areas and Intro
 * scene to a game scene, with each scene built by Open. The tests check that a second book click
 * while loading loads nothing more, that a game area stores the game and image names before the
 * Intro opens, and that reopening the magazine returns to the saved page.
 */
using System.Linq;
using EduUtils.Interface.Navigation;
using EduUtils.Interface.VirtualRevista;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MagazineTests : EngineTest
{
    VirtualRevista revista;
    Button[] contents;

    /// <summary>The magazine scene as the host builds it: the viewer, the area panel, one contents
    /// list of two buttons from page 0, and the start.</summary>
    void OpenMagazine()
    {
        Open("VirtualRevista", () =>
        {
            revista = Go("revista").AddComponent<VirtualRevista>();
            var panel = Go("panel").AddComponent<AreaTypePanel>();
            panel._removeButton = panel.gameObject.AddComponent<Button>();
            contents = new[] { Go("p0").AddComponent<Button>(), Go("p2").AddComponent<Button>() };
            var start = Go("start").AddComponent<MagazineStart>();
            start._vRevista = revista;
            start._contents = new[] { new ContentDefinition { _expandedListItems = contents } };
        });
        Host.Step();
    }

    /// <summary>
    /// Sorting by x puts the leftmost area at index 0 and the one to its right at index 1.
    /// </summary>
    static AreaHandler[] Areas() => Object.FindObjectsOfType<AreaHandler>().OrderBy(a => a.transform.position.x).ToArray();

    [Fact]
    public void BookLoadsTheMagazineOnce()
    {
        GameObject book = null;
        Open("Interface", () => Go("interface").AddComponent<FiseInterface>()._book = book = Go("book"));
        Host.Step();

        Host.Click(book);
        Assert.True(Navigator.getInstance().isLoading);
        // The first click starts loading, so this second click must not add another scene load.
        Host.Click(book);
        Host.Run(0.2f);
        Assert.Equal(new[] { "Interface", "VirtualRevista" }, loaded);
    }

    [Fact]
    public void ContentsTurnToAPageWhoseGameOpensTheIntroAndTheMagazineReopensThere()
    {
        OpenMagazine();
        contents[1].onClick.Invoke();
        Assert.Equal(2, revista.currentPage);
        Assert.Equal(2, LoadHelper.pageNumber);

        // Clicking the right-hand area of page 2 fills LoadHelper with that area's game name and
        // its left and right image names.
        Host.Click(Areas()[1].gameObject);
        Assert.Equal(("Fisa3Game2", "Fisa3Game2Left", "Fisa3Game2Right"),
            (LoadHelper.selectedGameName, LoadHelper._leftImage, LoadHelper._rightImage));
        Host.Step();
        Navigator.getInstance().LoadLevel("VirtualRevista");
        Host.Run(0.1f);

        Assert.Equal(new[] { "VirtualRevista", "Intro", "VirtualRevista" }, loaded);
        // The page number kept in LoadHelper survives the scene reload, so the magazine reopens on
        // page 2 with its two areas.
        Assert.Equal(2, revista.currentPage);
        Assert.Equal(2, Areas().Length);
    }

    [Fact]
    public void AreasHighlightOnHoverAndIgnoreClicksWhileBlockedOrLoading()
    {
        OpenMagazine();
        revista.GoToPage(2);
        AreaHandler image = Areas()[0];
        (int, int)? imageClick = null;
        image.OnImageClick += (page, index) => imageClick = (page, index);

        image.gameObject.SendMessage("OnMouseEnter");
        Assert.Equal(0.2f, image.areaRenderer.color.a);
        image.gameObject.SendMessage("OnMouseExit");
        Assert.Equal(0f, image.areaRenderer.color.a);

        // While blockMouseEvents is set, a click raises nothing; once it is cleared, the image
        // area reports page 2 and index 1.
        PageController.Instance.blockMouseEvents = true;
        Host.Click(image.gameObject);
        Assert.Null(imageClick);
        PageController.Instance.blockMouseEvents = false;
        Host.Click(image.gameObject);
        Assert.Equal((2, 1), imageClick);

        // Page 4 has no data file: page 2's areas stay.
        revista.GoToPage(4);
        Host.Step();
        Assert.Same(image, Areas()[0]);

        imageClick = null;
        // A level load in progress also blocks clicks, as the null check after it shows.
        Navigator.getInstance().LoadLevel("Intro");
        Host.Click(image.gameObject);
        Assert.Null(imageClick);
    }

    [Fact]
    public void PageDataGivesTheIntroItsImagesAndAClipThatStartsTheGame()
    {
        Intro intro = null;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Intro") return;
            intro = Go("intro").AddComponent<Intro>();
            intro._continueButton = Go("continue");
            intro._leftImageRenderer = Go("left").AddComponent<SpriteRenderer>();
            intro._rightImageRenderer = Go("right").AddComponent<SpriteRenderer>();
        };
        OpenMagazine();
        contents[1].onClick.Invoke();
        AreaHandler game = Areas()[1];
        Assert.True(game.areaRenderer.sprite.texture.width >= game.areaRenderer.sprite.rect.width);
        Assert.True(game.areaRenderer.sprite.texture.height >= game.areaRenderer.sprite.rect.height);

        Host.Click(game.gameObject);
        Host.Run(0.1f);
        Assert.Equal("Fisa3Game2Left", intro._leftImageRenderer.sprite.name);
        Assert.Equal("Fisa3Game2Right", intro._rightImageRenderer.sprite.name);
        // The further second lets the Intro open the selected game, Fisa3Game2, with no more
        // input.
        Host.Run(1f);
        Assert.Equal(new[] { "VirtualRevista", "Intro", "Fisa3Game2" }, loaded);
    }
}
