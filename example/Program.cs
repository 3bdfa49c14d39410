// The host's part, as Unity's player and the scene files do it: builds each scene as it loads,
// then clicks through the magazine as a child would, printing each scene and the Outro's result.
using System;
using System.IO;
using System.Linq;
using EduUtils.Interface;
using EduUtils.Interface.VirtualRevista;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Locals captured by the sceneLoaded handler, which fills them as each scene is built; the clicks
// below read them, so each stays null until its scene has loaded.
GameObject book = null, continueButton = null, nextButton = null;
Button[] contents = null;
GameObject[] numbers = null;
ObjectSequence[] stars = null;
VirtualRevista revista = null;

GameObject Go(string name, GameObject parent = null)
{
    var go = new GameObject(name);
    go.transform.parent = parent?.transform;
    return go;
}

// Children are made before the component is added, in the order given, so index 0 is the first
// name.
ObjectSequence Sequence(string name, params string[] children)
{
    GameObject go = Go(name);
    foreach (string child in children) Go(child, go);
    return go.AddComponent<ObjectSequence>();
}

// A prefab outside the scene; every copy the game makes reports done and removes itself 0.5 s
// after its Start.
ParticleSystemCleaner Effect()
{
    var fx = Host.Prefab("fx").AddComponent<ParticleSystemCleaner>();
    fx.duration = 0.5f;
    return fx;
}

// Registered before the first LoadScene, so it also builds that scene; a scene name not listed
// gets no objects.
SceneManager.sceneLoaded += (scene, mode) =>
{
    Console.WriteLine("Scene loaded: " + scene.name);
    switch (scene.name)
    {
        case "Interface":
            book = Go("book");
            Go("interface").AddComponent<FiseInterface>()._book = book;
            break;
        case "VirtualRevista":
            revista = Go("revista").AddComponent<VirtualRevista>();
            var panel = Go("areaTypePanel").AddComponent<AreaTypePanel>();
            panel._removeButton = panel.gameObject.AddComponent<Button>();
            contents = new[] { Go("page2").AddComponent<Button>(), Go("page4").AddComponent<Button>() };
            var start = Go("start").AddComponent<MagazineStart>();
            start._vRevista = revista;
            // MagazineStart.Start wires this content's OnItemClickDelegate to _vRevista.GoToPage,
            // so its list buttons turn the magazine.
            start._contents = new[] { new ContentDefinition { name = "Fise", _pageStartFrom = 2, _expandedListItems = contents } };
            break;
        case "Intro":
            var intro = Go("intro").AddComponent<Intro>();
            intro._continueButton = continueButton = Go("continue");
            intro._leftImageRenderer = Go("left").AddComponent<SpriteRenderer>();
            intro._rightImageRenderer = Go("right").AddComponent<SpriteRenderer>();
            break;
        case "Fisa3Game2":
            var overlay = Go("instructions").AddComponent<IntroForTesting>();
            overlay.spriteRenderer = overlay.gameObject.AddComponent<SpriteRenderer>();
            overlay.skipButton = Go("skip");
            overlay.skipButtonSpriteRenderer = overlay.skipButton.AddComponent<SpriteRenderer>();
            ObjectSequence words = Sequence("words", "mama", "pisica");
            words.children[0].AddComponent<NumberOfSilabes>().numberOfSilabes = 2;
            words.children[1].AddComponent<NumberOfSilabes>().numberOfSilabes = 3;
            // Buttons for the answers 1, 2 and 3: numbers[i] stands for i + 1 syllables.
            numbers = new[] { "1", "2", "3" }.Select(n => Sequence(n, "label", "marker").gameObject).ToArray();
            var game = Go("game").AddComponent<CountSilabesGenericGame>();
            game.goodFX = Effect();
            // Lengths are game seconds: SoundClip ends a sound once that much game time has
            // passed, so the waits below are measured against them.
            game.requirementClips = new[] { new AudioClip("mama", 0.5f), new AudioClip("pisica", 0.5f) };
            game.goodFXClip = new AudioClip("good", 0.3f);
            game.badFXClip = new AudioClip("bad", 0.3f);
            game.relistenButton = Go("relisten");
            game.silabeObjectSequence = words;
            game.numberButtons = numbers;
            break;
        case "Outro":
            var outro = Go("outro").AddComponent<Outro>();
            outro.starsFX = Effect();
            outro.starFXClip = new AudioClip("star", 0.3f);
            outro.reloadButton = Go("reload");
            outro.nextButton = nextButton = Go("next");
            outro.starSequence = stars = new[] { Sequence("star1", "off", "on"), Sequence("star2", "off", "on"), Sequence("star3", "off", "on") };
            break;
    }
};

// Resources.Load looks under the working directory; the build copies src/Resources beside the program.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
SceneManager.LoadScene("Interface");
// One frame, so the new interface script's Start runs before the book is clicked.
Host.Step();
Host.Click(book);
// 0.1 s at 1/30 s a frame is three frames, since Run stops once time reaches 0.1 − 1/60; this
// leaves Navigator the later frame it loads on.
Host.Run(0.1f);

// The contents list's first button turns to page 2; its right-hand area is a game.
contents[0].onClick.Invoke();
Console.WriteLine("Magazine at page " + revista.currentPage);
Host.Click(UnityEngine.Object.FindObjectsOfType<AreaHandler>().First(area => area.transform.position.x > 0).gameObject);
Host.Run(0.1f);

// Continue, then the game's instructions (1 s) play before the game shows.
Host.Click(continueButton);
// By the same rule 1.2 s runs 36 frames, just past the instructions' second.
Host.Run(1.2f);

// "mama": 1 (wrong), then 2; "pisica": 3.
Host.Click(numbers[0]);
Host.Click(numbers[1]);
Host.Run(0.6f);
Host.Click(numbers[2]);
// Four seconds (120 frames) for the game to finish and the Outro to load.
Host.Run(4f);

// If the game counts one bad and two good answers, FiseScoreGetter gives 50 (8 < 9 fails the 75
// test, 4 ≥ 3 passes), while DefaultStarsScoreGeter gives 100·2/3 = 66.
Console.WriteLine($"Outro: score {StarsScoreHelper.GetScore()}, stars {stars.Count(star => star.CurrentChildIndex == 1)}");
Host.Click(nextButton);
Host.Run(0.1f);
// If the next button leads back to the magazine, MagazineStart.Start turns to the page its
// OnPageChanged last stored.
Console.WriteLine("Magazine at page " + revista.currentPage);
