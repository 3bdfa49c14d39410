/*
 * Runs a click game over the children of silabeObjectSequence. Each round shows one child, and the
 * player must click its boxes whose names contain "g"; boxes whose names contain "b" count as
 * wrong answers. Start loads the sounds, hooks the relisten button and calls DoAsk, which picks
 * the child and hooks its boxes to BoxClicked. After the last good box is clicked, input is locked
 * and a particle effect is spawned. Its completion handler either ends the game with die() or
 * calls DoAsk again, and canClick blocks input between rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils;
using EduUtils.Data.CloudContent;
using EduUtils.Data.Constants;
using EduUtils.Data.Swagger.Model;
using EduUtils.Data.Swagger.Model.Content;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Threads;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Sound;
using UnityEngine;

public class ClickSilabesGenericGame : StarsMainGameScript<GameObject> {
    public ParticleSystemCleaner goodFX;
    /// <summary>
    /// Indexed with currentObjectIndex, so the clip at position i is the one replayed for child i
    /// of silabeObjectSequence.
    /// </summary>
    public AudioClip[] requirementClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public GameObject relistenButton;

    public ObjectSequence silabeObjectSequence;

    public bool randomizeSilabeObject;

    private int currentObjectIndex;
    private Randomizer rndSilabeObject;
    private bool canClick;

    private List<GameObject> boxes;
    private int numberOfGoodBoxes;

    private SoundManager sManager;
    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    private List<SoundClip> requirementClipsList;

    void Start() {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);
        requirementClipsList = sManager.addSounds(requirementClips, "VOICE");

        rndSilabeObject = new Randomizer(silabeObjectSequence.children, true);

        relistenButton.AddComponent<MouseEventSystem>().MouseEvent += DoRelisten;

        // Starting at -1 makes the first linear step in DoAsk land on child 0.
        currentObjectIndex = -1;
        DoAsk();
    }

    /// <summary>
    /// Replays the current child's request clip on mouse down. It does so only while the round
    /// accepts clicks and that clip is not already playing, so repeated presses do not stack the
    /// voice.
    /// </summary>
    void DoRelisten(GameObject target, MouseEventType type) {
        if ((type == MouseEventType.MouseDown) && canClick) {
            if (!sManager.IsPlaying(requirementClipsList[currentObjectIndex])) {
                requirementClipsList[currentObjectIndex].Play();
            }
        }
    }

    void DoAsk() {
        // Each round opens one question here, and BoxClicked opens another after every good box
        // except the last.
        RegisterQuestion();
        if (randomizeSilabeObject) {
            currentObjectIndex = rndSilabeObject.getRandom(false);
        } else {
            currentObjectIndex++;
        }
        silabeObjectSequence.setCurrentChildIndex(currentObjectIndex);

        boxes = new List<GameObject>();
        numberOfGoodBoxes = 0;
        // Only direct children of the shown child are scanned, and only those whose names contain
        // "g" or "b" become clickable. A name containing both letters counts as good, because the
        // good test looks for "g" alone.
        foreach (Transform box in silabeObjectSequence.CurrentChild.transform) {
            if (box.name.Contains("g") || box.name.Contains("b")) {
                boxes.Add(box.gameObject);
                numberOfGoodBoxes = (box.name.Contains("g") ? numberOfGoodBoxes + 1 : numberOfGoodBoxes);
                box.gameObject.AddComponent<MouseEventSystem>().MouseEvent += BoxClicked;
            }
        }

        sManager.CleanUp();
        sManager.StopAll();
        canClick = true;
    }

    void BoxClicked(GameObject target, MouseEventType type) {
        if ((type == MouseEventType.MouseDown) && canClick == true) {
            // The handler is removed from the clicked box on its first press, good or bad, so a
            // box never answers twice.
            target.GetComponent<MouseEventSystem>().MouseEvent -= BoxClicked;
            if (target.name.Contains("g")) {
                Debug.Log("Good!");
                goodFXSoundClip.Play();
                RegisterAnswer(target, true);
                target.transform.GetChild(0).gameObject.SetActive(true);
                numberOfGoodBoxes--;
                // Example: with three good boxes the counter goes from 3 to 2 to 1 to 0, and only
                // the third good click starts the effect. The return then skips the
                // RegisterQuestion below.
                if (numberOfGoodBoxes <= 0) {
                    canClick = false;
                    ParticleSystemCleaner cleaner = Instantiate(goodFX, silabeObjectSequence.CurrentChild.transform.position, Quaternion.identity);
                    cleaner.ParticleSystemDone += GoodFX_ParticleSystemDone;
                    return;
                }
                RegisterQuestion();
            } else {
                if (IsUniqueBadAnswer(target)) {
                    RegisterAnswer(target, false);
                    Debug.Log("Bad!");
                    badFXSoundClip.Play();
                }
            }
        }
    }

    /// <summary>
    /// Decides the next step once the round's particle effect finishes. Randomized play ends when
    /// the randomizer's rule has no numbers left, linear play ends after the last child, and
    /// otherwise the next round starts.
    /// </summary>
    void GoodFX_ParticleSystemDone(ParticleSystemEvent target) {
        bool endGame = false;
        if (randomizeSilabeObject) {
            if (!rndSilabeObject.randomRule.hasNumbersLeft()) {
                endGame = true;
            }
        } else {
            // Example: with five children, the game ends after the round at index 4.
            if (currentObjectIndex >= (silabeObjectSequence.children.Length - 1)) {
                endGame = true;
            }
        }

        if (endGame) {
            Debug.Log("END GAME!");
            die();
            return;
        }
        DoAsk();
    }
}
