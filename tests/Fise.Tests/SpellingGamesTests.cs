/*
 * Plays three spelling games by tapping letter or syllable buttons and clicking the bifa button,
 * which checks the answer: filling slots letter by letter with a delete key, ordering syllables in
 * slots that shift around an i, and typing letters that then move to the item. Each game has two
 * items, and each test answers the first wrongly and then rightly and the second rightly. Every
 * test expects the Outro to open with two good answers and one bad. Buttons, slots and items are
 * all ObjectSequence objects whose shown child is the letter or word they stand for.
 */
using System.Linq;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

public class SpellingGamesTests : EngineTest
{
    /// <summary>
    /// Kept as a field so WrongTwice can check that this exact clip is the one playing.
    /// </summary>
    readonly AudioClip bad = Clip("bad");
    GameObject bifa;

    /// <summary>A sequence showing child number shown; buttons and slots list letters alike.</summary>
    static ObjectSequence Seq(string name, int shown, params string[] kids)
    {
        ObjectSequence s = Sequence(name, null, kids);
        s.setCurrentChildIndex(shown);
        return s;
    }

    /// <summary>Letter buttons a and b, and the delete button.</summary>
    static ObjectSequence[] Keys() => new[] { Seq("A", 0, "a", "b"), Seq("B", 1, "a", "b"), Seq("X", 0, "x") };

    static void Tap(params ObjectSequence[] buttons) { foreach (var b in buttons) Host.Click(b.gameObject); }

    /// <summary>
    /// Checking the same wrong answer twice adds only a single bad answer, as the one bad that Ends
    /// expects shows.
    /// </summary>
    void WrongTwice()
    {
        Host.Click(bifa);
        Host.Click(bifa);
        Assert.True(SoundManager.getInstance().IsPlaying(bad));
    }

    /// <summary>
    /// After a right check, 0.6 s passes so the game can move on to the next item or to the Outro.
    /// </summary>
    void Right() { Host.Click(bifa); Host.Run(0.6f); }

    void Ends()
    {
        Assert.Equal("Outro", loaded.Last());
        // Every test calls WrongTwice once and Right twice, which gives two good answers and one
        // bad.
        Assert.Equal((2, 1), (StarsScoreHelper.lastGoodAnswers, StarsScoreHelper.lastBadAnswers));
    }

    [Fact]
    public void CompleteSilabesBlinksDeletesAndChecksIgnoringCase()
    {
        ObjectSequence[] k = null;
        ObjectSequence items = null;
        var squares = new GameObject[3];
        Open("CompleteSilabes", () =>
        {
            ObjectSequence Slot(int i)
            {
                ObjectSequence s = Seq("s", 0, "a", "b");
                s.gameObject.AddComponent<BlinkingSquareController>().blinkingSquare = squares[i] = Go("sq");
                return s;
            }
            k = Keys();
            var game = Go("game").AddComponent<CompleteSilabesGenericGame>();
            game.goodFX = Effect();
            game.requirementClips = new AudioClip[0];
            game.goodFXClip = Clip("good");
            game.badFXClip = bad;
            game.bifaButton = bifa = Go("bifa");
            game.itemSequence = items = Seq("items", 0, "Ab", "b");
            // Item Ab uses slots 0 and 1, and item b uses slot 2. Each slot shows a or b, just
            // like the keys.
            game.letters = new[] { new MultiDimensionalSpriteArray { elements = new[] { Slot(0), Slot(1) } }, new MultiDimensionalSpriteArray { elements = new[] { Slot(2) } } };
            game.buttonSequences = k;
        });
        Host.Step();
        // No square is on before any tap. The first tap turns slot 0's square on at once, and slot
        // 1's square comes on within half a second.
        Assert.False(squares[0].activeSelf);
        Tap(k[0]);
        Assert.True(squares[0].activeSelf);
        Assert.False(squares[1].activeSelf);
        Host.Run(0.5f);
        Assert.True(squares[1].activeSelf);

        // Delete clears the a, then b and a fill the two slots as ba, which is wrong for Ab.
        Tap(k[2], k[1], k[0]);
        WrongTwice();
        // Two deletes empty both slots, then a and b spell ab, which passes for Ab because case is
        // ignored. The last b comes when both slots are already full and does not spoil the
        // answer.
        Tap(k[2], k[2], k[0], k[1], k[1]);
        Right();
        Assert.Equal(1u, items.CurrentChildIndex);
        Tap(k[1]);
        Right();
        Ends();
    }

    [Fact]
    public void RearangeSilabesPullsSlotsAfterAnIAndReloads()
    {
        ObjectSequence ma = null, mi = null, ma2 = null;
        ObjectSequence[] slots = null;
        GameObject reload = null;
        Open("RearangeSilabes", () =>
        {
            ObjectSequence items = Seq("items", 0, "Mami", "ma");
            // Each item holds its syllable buttons; their count is the item's number of syllables.
            ma = Sequence("b", items.children[0], "ma");
            mi = Sequence("b", items.children[0], "mi");
            ma2 = Sequence("b", items.children[1], "ma");
            // Four slots, each able to show m, a or i, stand at x 0, 1, 2 and 3.
            slots = Enumerable.Range(0, 4).Select(i => Seq("s", 0, "m", "a", "i")).ToArray();
            for (int i = 0; i < 4; i++) slots[i].transform.position = new Vector3(i, 0);
            var game = Go("game").AddComponent<RearangeSilabesGenericGame>();
            game.moveWhenLetterIAmount = 0.25f;
            game.goodFX = Effect();
            game.goodFXClip = Clip("good");
            game.badFXClip = bad;
            game.reloadButton = reload = Go("reload");
            game.bifaButton = bifa = Go("bifa");
            game.itemSequence = items;
            game.letterSequences = slots;
            game.silabeButtonsSequences = new[] { new MultiDimensionalSpriteArray { elements = new[] { ma, mi } }, new MultiDimensionalSpriteArray { elements = new[] { ma2 } } };
        });
        Host.Step();
        // Tapping mi then ma hides the mi button and spells m, i, m, a. With moveWhenLetterIAmount
        // at 0.25, the i slot moves from 1 to 0.75 and the two slots after it move 0.5 each, to
        // 1.5 and 2.5.
        Tap(mi, ma);
        Assert.False(mi.gameObject.activeSelf);
        Assert.Equal(new[] { 0, 0.75f, 1.5f, 2.5f }, slots.Select(s => s.transform.position.x));
        WrongTwice();

        // Reload shows mi again, hides slot 0 and puts slot 3 back at x 3.
        Host.Click(reload);
        Assert.True(mi.gameObject.activeSelf);
        Assert.False(slots[0].gameObject.activeSelf);
        Assert.Equal(3, slots[3].transform.position.x);
        // ma then mi spell m, a, m, i, which counts as right for Mami.
        Tap(ma, mi);
        Right();
        Tap(ma2);
        Right();
        Ends();
    }

    [Fact]
    public void TypeWordsTypesDeletesAndMovesLettersToTheItem()
    {
        ObjectSequence[] k = null, letters = null;
        Transform parent = null;
        Open("TypeWords", () =>
        {
            k = Keys();
            parent = Go("letters").transform;
            // Both letters are children of parent, so moving parent carries them along.
            letters = new[] { Sequence("l", parent.gameObject, "a", "b"), Sequence("l", parent.gameObject, "a", "b") };
            var game = Go("game").AddComponent<TypeWordsGenericGame>();
            game.goodFX = Effect();
            game.requirementClips = new AudioClip[0];
            game.goodFXClip = Clip("good");
            game.badFXClip = bad;
            game.bifaButton = bifa = Go("bifa");
            game.itemSequence = Seq("items", 0, "Ab", "b");
            game.letters = letters;
            game.buttonSequences = k;
            game.letterParent = parent;
            game.letterPositions = new[] { Go("p", null, 5).transform, Go("p", null, -5).transform };
        });
        Host.Step();
        // After the first step the second letter stands at x 5, the value the first position is
        // built with.
        Assert.Equal(5, letters[1].transform.position.x);
        // Typing a, a is wrong for Ab. Delete then removes only the last a, and b makes ab, which
        // passes.
        Tap(k[0], k[0]);
        WrongTwice();
        Tap(k[2], k[1]);
        Right();
        // After the right answer the parent sits at -5, the second position, and the first letter
        // is hidden.
        Assert.Equal(-5, parent.position.x);
        Assert.False(letters[0].gameObject.activeSelf);
        Tap(k[1]);
        Right();
        Ends();
    }
}
