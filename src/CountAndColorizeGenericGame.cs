/*
 * Runs a two-phase circle game over the children of silabeObjectSequence, where each child carries
 * a ColoredCircles component listing its circle sequences. In the first phase the player must
 * click every circle named "b" or "r", and in the second only the "r" circles. Between the phases
 * the circles named "g" are hidden and the letter object is shown. CircleClicked counts good
 * clicks against the current phase's counter, and the end of each phase spawns a particle effect
 * whose completion calls EndFirstPhase or EndSecondPhase. EndSecondPhase either ends the game with
 * die() or starts the next round through DoAsk.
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
using EduUtils.Utils.Tweens;
using EduUtils.UI;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Visual.Animation;
using EduUtils.Visual.Transition;
using EduUtils.Utils;
using UnityEngine;
using EduUtils.Sound;

/// <summary>
/// Holds the circles of one child of silabeObjectSequence. DoAsk reads this component from the
/// shown child, so every child needs it.
/// </summary>
public class ColoredCircles : MonoBehaviour {
    public ObjectSequence[] circles;
}

public class CountAndColorizeGenericGame : StarsMainGameScript<ObjectSequence> {
    public ParticleSystemCleaner goodFX;
    public AudioClip[] requirementClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public GameObject relistenButton;
    public ObjectSequence silabeObjectSequence;
    public GameObject letter;

    public bool randomizeSilabeObject;

    private int currentObjectIndex;
    private Randomizer rndSilabeObject;
    private bool canClick;

    private ObjectSequence[] circles;
    private int numberOfGoodCircles;
    private int numberOfRedCircles;
    private List<ObjectSequence> greyCircles;
    private List<ObjectSequence> alreadyGoodClicked;

    /// <summary>
    /// True while the round is in its first phase. It selects which names count as good, which
    /// counter drops and which frame a good circle shows.
    /// </summary>
    private bool firstPhase;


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

        currentObjectIndex = -1;
        DoAsk();
    }

    void DoRelisten(GameObject target, MouseEventType type) {
        if ((type == MouseEventType.MouseDown) && canClick) {
            if (!sManager.IsPlaying(requirementClipsList[currentObjectIndex])) {
                requirementClipsList[currentObjectIndex].Play();
            }
        }
    }

    void DoAsk() {

        RegisterQuestion();

        // Circles are not unhooked after a good click, so this list is what keeps a circle from
        // scoring twice within a phase.
        alreadyGoodClicked = new List<ObjectSequence>();
        firstPhase = true;
        // The letter stays hidden until EndFirstPhase shows it for the second phase.
        letter.SetActive(false);

        if (randomizeSilabeObject) {
            currentObjectIndex = rndSilabeObject.getRandom(false);
        } else {
            currentObjectIndex++;
        }
        silabeObjectSequence.setCurrentChildIndex(currentObjectIndex);

        circles = silabeObjectSequence.CurrentChild.GetComponent<ColoredCircles>().circles;
        greyCircles = new List<ObjectSequence>();
        // Counting compares whole lowered names, while CircleClicked tests with Contains. Example:
        // circles named "b", "R", "r" and "g" give three good circles, two red circles and one
        // grey circle.
        numberOfGoodCircles = System.Array.FindAll(circles, delegate(ObjectSequence circle) {
            return circle.name.ToLower() == "b" || circle.name.ToLower() == "r";
        }).Length;
        numberOfRedCircles = System.Array.FindAll(circles, delegate(ObjectSequence circle) { return circle.name.ToLower() == "r"; })
            .Length;
        foreach (ObjectSequence circle in circles) {
            // Grey circles are hooked too, so clicking one goes to the wrong-answer branch.
            circle.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += CircleClicked;
            if (circle.name.ToLower() == "g") {
                greyCircles.Add(circle);
            }
        }

        sManager.CleanUp();
        sManager.StopAll();
        canClick = true;
    }

    void CircleClicked(ObjectSequence target, MouseEventType type) {
        if ((type == MouseEventType.MouseDown) && canClick == true && alreadyGoodClicked.Contains(target) == false) {
            // Red circles qualify in both phases, so each one is clicked once per phase.
            if ((firstPhase == true
                ? target.name.ToLower().Contains("b") || target.name.ToLower().Contains("r")
                : target.name.ToLower().Contains("r"))) {
                Debug.Log("Good!");
                goodFXSoundClip.Play();
                RegisterAnswer(target, true);
                // Frame 1 marks a circle found in the first phase, and frame 2 marks one found in
                // the second.
                target.setCurrentChildIndex((firstPhase == true ? 1 : 2));
                alreadyGoodClicked.Add(target);
                if (firstPhase == true) {
                    numberOfGoodCircles--;
                } else {
                    numberOfRedCircles--;
                }
                // Example: with two red circles, the second phase ends on the second red click,
                // when numberOfRedCircles reaches 0.
                if ((firstPhase == true ? numberOfGoodCircles : numberOfRedCircles) <= 0) {
                    canClick = false;
                    ParticleSystemCleaner cleaner = Instantiate(goodFX, silabeObjectSequence.CurrentChild.transform.position, Quaternion.identity);
                    cleaner.ParticleSystemDone += EndPhase_ParticleSystemDone;
                    return;
                }
                // Each good click that does not close the phase opens another question, adding to
                // the one opened in DoAsk or EndFirstPhase.
                RegisterQuestion();
            } else {
                CheckUniqueBadAnswer(target);
            }
        }
    }

    void CheckUniqueBadAnswer(ObjectSequence target) {
        if (IsUniqueBadAnswer(target)) {
            RegisterAnswer(target, false);
            Debug.Log("Bad!");
            badFXSoundClip.Play();
        }
    }

    /// <summary>
    /// Here firstPhase still names the phase that just ended, because it is only switched inside
    /// EndFirstPhase.
    /// </summary>
    void EndPhase_ParticleSystemDone(ParticleSystemEvent target) {
        if (firstPhase == true) {
            EndFirstPhase();
        } else {
            EndSecondPhase();
        }
    }

    void EndFirstPhase() {
        RegisterQuestion();
        foreach (ObjectSequence o in greyCircles) {
            o.gameObject.SetActive(false);
        }
        letter.SetActive(true);
        // Clearing the list lets the red circles marked in the first phase be clicked again in the
        // second.
        alreadyGoodClicked = new List<ObjectSequence>();
        firstPhase = false;
        canClick = true;
    }

    /// <summary>
    /// Uses the same end test as a whole round: randomized play stops when the randomizer's rule
    /// has no numbers left, and linear play stops after the last child.
    /// </summary>
    void EndSecondPhase() {
        bool endGame = false;
        if (randomizeSilabeObject) {
            if (!rndSilabeObject.randomRule.hasNumbersLeft()) {
                endGame = true;
            }
        } else {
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
