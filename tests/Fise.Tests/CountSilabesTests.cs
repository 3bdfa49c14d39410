/*
 * Plays the syllable-counting game on two words needing 2 and 3 syllables, with one button for
 * each number from 1 to 3. It checks that a wrong choice plays the bad clip, that a right one
 * shows the button's marker until the word advances, and that the last right answer loads the
 * Outro scene.
 */
using System.Linq;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

public class CountSilabesTests : EngineTest
{
    [Fact]
    public void WrongTwiceIsOneBadAnswerAndRightAnswersPlayToTheOutro()
    {
        GameObject[] buttons = null;
        ObjectSequence words = null;
        AudioClip bad = Clip("bad");
        Open("CountSilabes", () =>
        {
            words = Sequence("words", null, "mama", "pisica");
            words.children[0].AddComponent<NumberOfSilabes>().numberOfSilabes = 2;
            words.children[1].AddComponent<NumberOfSilabes>().numberOfSilabes = 3;
            // Button n stands for the number n, so buttons[1] is the right answer for "mama" and
            // buttons[2] for "pisica"; child 1 of each button is the marker checked below.
            buttons = Enumerable.Range(1, 3).Select(n => Sequence("button" + n, null, "label", "marker").gameObject).ToArray();
            var game = Go("game").AddComponent<CountSilabesGenericGame>();
            game.goodFX = Effect();
            game.requirementClips = new[] { Clip("mama"), Clip("pisica") };
            game.goodFXClip = Clip("good");
            game.badFXClip = bad;
            game.relistenButton = Go("relisten");
            game.silabeObjectSequence = words;
            game.numberButtons = buttons;
        });
        Host.Step();

        Host.Click(buttons[0]);
        Host.Click(buttons[0]);
        Assert.True(SoundManager.getInstance().IsPlaying(bad));
        Host.Click(buttons[1]);
        Assert.True(buttons[1].transform.GetChild(1).gameObject.activeSelf);
        // 0.6 s outlasts the 0.5 s good-answer effect from Effect, after which the next word is
        // shown.
        Host.Run(0.6f);
        Assert.Equal(1u, words.CurrentChildIndex);
        Assert.False(buttons[1].transform.GetChild(1).gameObject.activeSelf);

        Host.Click(buttons[2]);
        Host.Run(0.7f);
        Assert.Equal(new[] { "CountSilabes", "Outro" }, loaded);
        Assert.Equal(66, StarsScoreHelper.GetScore());
    }
}
