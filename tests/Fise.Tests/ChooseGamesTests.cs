/*
 * Plays seven games to their end through the engine stubs and checks their scoring and the scene
 * that follows. Each test builds its objects in the lambda given to Play, which passes it to Open
 * under the scene name "G" and then takes one Host.Step; after that the game is driven only by
 * Host.Click and Host.Run. Round records each shown item in the seen list, Wrong spends the single
 * bad answer, and Ends checks the loaded scene names, the StarsScoreHelper counts and the full set
 * of item indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

// Each game is played to its Outro in order (false) and from its Randomizer (true); the first
// item gets one wrong answer, given twice.
public class ChooseGamesTests : EngineTest
{
    /// <summary>
    /// One clip instance serves as every game's badFXClip, so Wrong can ask the sound manager about
    /// that exact clip.
    /// </summary>
    readonly AudioClip bad = Clip("bad");
    /// <summary>
    /// Indexed by item: Round checks a relisten button against voices[CurrentChildIndex], so a game
    /// with a relisten button can have at most three items here.
    /// </summary>
    readonly AudioClip[] voices = { Clip("v0"), Clip("v1"), Clip("v2") };
    /// <summary>
    /// xUnit makes a new instance for each test case, so every run of a theory starts with this
    /// list empty.
    /// </summary>
    readonly List<uint> seen = new List<uint>();

    /// <summary>
    /// Ends expects "G" as the first loaded scene name, so every game is opened under that name.
    /// </summary>
    static void Play(Action build)
    {
        Open("G", build);
        Host.Step();
    }

    /// <summary>
    /// dynamic lets one helper set goodFX, goodFXClip and badFXClip on any game type; a type
    /// lacking one of them throws RuntimeBinderException at that assignment instead of failing to
    /// compile.
    /// </summary>
    T Game<T>() where T : Component
    {
        dynamic g = Go("game").AddComponent<T>();
        g.goodFX = Effect();
        g.goodFXClip = Clip("good");
        g.badFXClip = bad;
        return (T)g;
    }

    static bool Playing(AudioClip clip) => SoundManager.getInstance().IsPlaying(clip);

    /// <summary>
    /// The numbers after item become the array as given: Order(items, 0, 2, 0, 1) sets wordOrdes on
    /// child 0 to {2, 0, 1}.
    /// </summary>
    static void Order(ObjectSequence items, int item, params int[] order)
        => items.children[item].AddComponent<WordsOrder>().wordOrdes = order;

    static ObjectSequence At(ObjectSequence s, float x, float y)
    {
        s.transform.position = new Vector3(x, y);
        return s;
    }

    /// <summary>A round's start: notes the item shown and, given a relisten button, checks it.</summary>
    uint Round(ObjectSequence items, GameObject relisten = null)
    {
        // The index is read before any click of the round, so it is the item the game put up; Ends
        // later compares all of them.
        seen.Add(items.CurrentChildIndex);
        if (relisten != null) Relisten(relisten, voices[items.CurrentChildIndex]);
        return items.CurrentChildIndex;
    }

    /// <summary>
    /// Ends expects one bad answer per game, so the second click on the same wrong object must not
    /// be counted again.
    /// </summary>
    void Wrong(Component c)
    {
        Host.Click(c.gameObject);
        Host.Click(c.gameObject);
        Assert.True(Playing(bad));
    }

    /// <summary>Right answers, each turning to the given child.</summary>
    static void Right(IEnumerable<ObjectSequence> answers, uint child)
    {
        // No Host.Run comes between the click and the check, so the child has to change within the
        // click itself.
        foreach (ObjectSequence a in answers)
        {
            Host.Click(a.gameObject);
            Assert.Equal(child, a.CurrentChildIndex);
        }
    }

    /// <summary>Plays the voice, and a second press while it plays does not start it again.</summary>
    static void Relisten(GameObject button, AudioClip voice)
    {
        // First click at 0 s, second at 0.3 s, check at 0.6 s: the clip must be over by then,
        // which a restart at 0.3 s could prevent.
        Host.Click(button);
        Assert.True(Playing(voice));
        Host.Run(.3f);
        Host.Click(button);
        Host.Run(.3f);
        Assert.False(Playing(voice));
    }

    /// <summary>
    /// items is the count of indices expected: Ends(random, 2, 2) wants seen equal to {0, 1}, in
    /// that order unless random, since only random runs are sorted first.
    /// </summary>
    void Ends(bool random, int good, int items)
    {
        Assert.Equal(new[] { "G", "Outro" }, loaded);
        Assert.Equal(good, StarsScoreHelper.lastGoodAnswers);
        Assert.Equal(1, StarsScoreHelper.lastBadAnswers);
        if (random) seen.Sort();
        Assert.Equal(Enumerable.Range(0, items).Select(i => (uint)i), seen);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ChooseBetweenThreeWantsTheCorectImage(bool random)
    {
        ObjectSequence items = null;
        ObjectSequence[] images = null;
        Play(() =>
        {
            items = Sequence("items", null, "i0", "i1");
            Order(items, 0, 2, 0, 1);
            Order(items, 1, 1, 2, 0);
            images = Enumerable.Range(0, 3).Select(i => Sequence("image", null, "a", "x", "corect")).ToArray();
            var g = Game<ChooseBetweenThree>();
            g.images = images;
            g.itemSequence = items;
            g.randomizeItems = random;
        });
        for (int r = 0; r < 2; r++)
        {
            Round(items);
            // The good image is found by the name of its shown child, not by index, so the check
            // holds whatever order the game applies.
            ObjectSequence good = images.Single(i => i.CurrentChild.name == "corect");
            if (r == 0) Wrong(images.First(i => i != good));
            Host.Click(good.gameObject);
            Host.Run(.6f);
        }
        Ends(random, 2, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ChooseTwoFromFourMovesBothWordsIntoTheirGaps(bool random)
    {
        ObjectSequence items = null;
        ObjectSequence[] words = null, gaps = null;
        Play(() =>
        {
            items = Sequence("items", null, "s0", "s1");
            Order(items, 0, 2, 3, 0, 1);
            Order(items, 1, 3, 0, 1, 2);
            // Words start in a row at y = -2 with x from 0 to 3, and the two gaps sit at (0, 2)
            // and (3, 2).
            words = Enumerable.Range(0, 4).Select(i => At(Sequence("word", null, "a", "b", "1corect", "2corect"), i, -2)).ToArray();
            gaps = Enumerable.Range(0, 2).Select(i => At(Sequence("gap", null, "s0", "s1"), 3 * i, 2)).ToArray();
            var g = Game<ChooseTwoFromFour>();
            g.words = words;
            g.itemSequence = items;
            // Both items use the same two gaps, so the second round reuses the gap objects of the
            // first.
            g.cadre = new[] { new MultiDimensionalSpriteArray { elements = gaps }, new MultiDimensionalSpriteArray { elements = gaps } };
            g.randomizeItems = random;
        });
        // A placed word is expected 0.1 below its gap: gap 0 at (0, 2) gives (0, 1.9).
        Vector3 below = new Vector3(0, .1f);
        for (int r = 0; r < 2; r++)
        {
            Round(items);
            // Each round starts with every word back on its row, including the two moved in the
            // round before.
            Assert.All(words, w => Assert.Equal(-2f, w.transform.position.y));
            ObjectSequence w1 = words.Single(w => w.CurrentChild.name == "1corect"), w2 = words.Single(w => w.CurrentChild.name == "2corect");
            Assert.False(gaps[1].gameObject.activeSelf);
            if (r == 0) Wrong(w2);
            Host.Click(w1.gameObject);
            Host.Run(.6f);
            Assert.True(w1.transform.position == gaps[0].transform.position - below);
            // gaps[1] is showing 0.6 s after the first word is clicked and hidden again at 1.0 s.
            Assert.True(gaps[1].gameObject.activeSelf);
            Host.Run(.4f);
            Assert.False(gaps[1].gameObject.activeSelf);
            Host.Click(w2.gameObject);
            Host.Run(.6f);
            Assert.True(w2.transform.position == gaps[1].transform.position - below);
            Host.Run(2);
        }
        Ends(random, 4, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ClickSilabesWantsEveryGBox(bool random)
    {
        ObjectSequence pictures = null;
        GameObject relisten = null;
        Play(() =>
        {
            GameObject root = Go("pictures");
            for (int p = 0; p < 2; p++)
            {
                GameObject pic = Go("p", root);
                // Each picture gets boxes x, b, g1 and g2, each with one inactive child; the test
                // clicks b as wrong and g1, g2 as good.
                foreach (string box in new[] { "x", "b", "g1", "g2" }) Go("on", Go(box, pic)).SetActive(false);
            }
            pictures = root.AddComponent<ObjectSequence>();
            var g = Game<ClickSilabesGenericGame>();
            g.silabeObjectSequence = pictures;
            g.randomizeSilabeObject = random;
            g.requirementClips = voices;
            g.relistenButton = relisten = Go("relisten");
        });
        for (int r = 0; r < 2; r++)
        {
            Round(pictures, relisten);
            Transform pic = pictures.CurrentChild.transform;
            if (r == 0) Wrong(pic.GetChild(1));
            foreach (Transform box in pic.Cast<Transform>().Skip(2))
            {
                Host.Click(box.gameObject);
                Assert.True(box.GetChild(0).gameObject.activeSelf);
            }
            Host.Run(.6f);
        }
        Ends(random, 4, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ColorizeLettersColoursTheGoodLetters(bool random)
    {
        ObjectSequence items = null;
        Play(() =>
        {
            GameObject root = Go("items");
            for (int i = 0; i < 2; i++)
            {
                GameObject item = Go("item", root);
                ObjectSequence[] letters = Enumerable.Range(0, 3).Select(l => Sequence("letter", item, "plain", "coloured")).ToArray();
                foreach (ObjectSequence l in letters) l.children[0].AddComponent<PolygonCollider2D>();
                // Letters 0 and 2 are good; letter 1 is the wrong one clicked in the first round.
                item.AddComponent<GoodLetters>().goodLetters = new List<ObjectSequence> { letters[0], letters[2] };
            }
            items = root.AddComponent<ObjectSequence>();
            var g = Game<ColorizeLettersGenericGame>();
            g.itemSequence = items;
            g.randomizeItems = random;
        });
        for (int r = 0; r < 2; r++)
        {
            Round(items);
            ObjectSequence[] letters = items.CurrentChild.GetComponentsInChildren<ObjectSequence>();
            if (r == 0) Wrong(letters[1]);
            // A good letter must switch to child 1, the one named "coloured", on its click.
            Right(new[] { letters[0], letters[2] }, 1);
            Host.Run(.6f);
        }
        Ends(random, 4, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void CountAndColorizeCountsThenColoursTheRedCircles(bool random)
    {
        ObjectSequence pictures = null;
        GameObject letter = null, relisten = null;
        Play(() =>
        {
            GameObject root = Go("pictures");
            for (int p = 0; p < 2; p++)
            {
                GameObject pic = Go("p", root);
                // Every picture has circles g, b, r, r, each a sequence of empty, counted and
                // coloured.
                pic.AddComponent<ColoredCircles>().circles = new[] { "g", "b", "r", "r" }.Select(n => Sequence(n, pic, "empty", "counted", "coloured")).ToArray();
            }
            pictures = root.AddComponent<ObjectSequence>();
            var g = Game<CountAndColorizeGenericGame>();
            g.silabeObjectSequence = pictures;
            g.randomizeSilabeObject = random;
            g.requirementClips = voices;
            g.relistenButton = relisten = Go("relisten");
            g.letter = letter = Go("letter");
        });
        for (int r = 0; r < 2; r++)
        {
            Round(pictures, relisten);
            ObjectSequence[] circles = pictures.CurrentChild.GetComponent<ColoredCircles>().circles;
            Assert.False(letter.activeSelf);
            if (r == 0) Wrong(circles[0]);
            // Counting: circles 1 to 3 each go to child 1; circle 0, named g, is the wrong one.
            Right(circles.Skip(1), 1);
            Host.Run(.6f);
            Assert.True(letter.activeSelf && !circles[0].gameObject.activeSelf);
            Right(circles.Skip(2), 2);
            Host.Run(.6f);
        }
        // Per picture, three counted plus two coloured give 5 good answers, so 10 over two
        // pictures.
        Ends(random, 10, 2);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void SelectGoodColorPicksWhereTheLetterStands(bool random)
    {
        ObjectSequence words = null;
        GameObject[] buttons = null;
        GameObject relisten = null;
        Play(() =>
        {
            // "a" at the start, in the middle, at the end: each word's button is its own index.
            words = Sequence("words", null, "arc", "mac", "cana");
            buttons = new[] { Go("start"), Go("middle"), Go("end") };
            var g = Game<SelectGoodColorGenericGame>();
            g.objectToColorizeSequence = words;
            g.colorButtons = buttons;
            g.randomizeItems = random;
            g.requirementClips = voices;
            g.relistenButton = relisten = Go("relisten");
        });
        for (int r = 0; r < 3; r++)
        {
            uint i = Round(words, relisten);
            // The wrong button is the next one round: for word 0 button 1 is clicked as wrong, for
            // word 2 button 0.
            if (r == 0) Wrong(buttons[(i + 1) % 3].transform);
            Host.Click(buttons[i]);
            Host.Run(.6f);
        }
        Ends(random, 3, 3);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void SelectGoodItemsWantsEveryGoodItem(bool random)
    {
        ObjectSequence[] slots = null;
        GameObject[] relisten = null;
        Play(() =>
        {
            // Slot s shows kind s; kinds 0 and 2 are good.
            slots = Enumerable.Range(0, 3).Select(s =>
            {
                GameObject slot = Go("slot");
                for (int k = 0; k < 3; k++) Sequence("kind", slot, "plain", "selected").children[0].AddComponent<PolygonCollider2D>();
                var seq = slot.AddComponent<ObjectSequence>();
                seq.setCurrentChildIndex(s);
                return seq;
            }).ToArray();
            var g = Game<SelectGoodItemsGenericGame>();
            g.itemSequences = slots;
            g.goodItems = new List<ObjectSequence> { slots[0], slots[2] };
            g.RandomizeItems = random;
            g.requirementClips = voices;
            g.relistenButtons = relisten = new[] { Go("r0"), Go("r1") };
        });
        Relisten(relisten[1], voices[1]);
        Wrong(slots.Single(s => s.CurrentChildIndex == 1));
        // ToArray fixes the two slots before any click, so changes to CurrentChildIndex during the
        // loop cannot change which slots are visited.
        foreach (ObjectSequence s in slots.Where(s => s.CurrentChildIndex != 1).ToArray())
        {
            Host.Click(s.gameObject);
            Assert.Equal(1u, s.CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex);
            Host.Run(.6f);
        }
        // No Round is called here, so items 0 matches the empty seen list; the two good slots give
        // two good answers.
        Ends(random, 2, 0);
    }
}
