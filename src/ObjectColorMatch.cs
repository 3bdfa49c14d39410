/*
 * Runs a matching game between an array of top boxes and an array of bottom boxes. The player
 * selects one of each in either order, and once both are selected CheckMatch compares them. With
 * checkMatchingByName set, it compares the lowered names of their current children; otherwise it
 * compares their current child indices. A matching pair is unhooked and rewarded, and input stays
 * locked until the top box's effect finishes; a wrong pair is recorded and both selections are
 * cleared. The game ends once the match count reaches the length of the array chosen by
 * checkByTopBoxes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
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
using EduUtils.UI;
using EduUtils.Visual;
using EduUtils.Visual.Animation;
using EduUtils.Visual.Transition;
using UnityEngine;
using UnityEngine.Assertions;
using EduUtils.GameUtil;
using EduUtils.Sound;


public class ObjectColorMatch : StarsMainGameScript<string> {
    public ParticleSystemCleaner starsFX;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public ObjectSequence[] topBoxes;
    public ObjectSequence[] bottomBoxes;
    /// <summary>
    /// Chooses which array's length ends the game in ObjectColorMatch_ParticleSystemDone.
    /// </summary>
    public bool checkByTopBoxes = true;
    private ObjectSequence _selectedTopBox;
    private ObjectSequence _selectedBottomBox;
    /// <summary>
    /// The overlay shown inside the selected bottom box; at most one is active at a time.
    /// </summary>
    private GameObject _overlay;
    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    private int goodMatches = 0;
    public bool checkMatchingByName;

    private bool canClick = true;
    
    /// <summary>
    /// Lets CheckMatch skip recording a wrong answer when the same wrong pair is chosen again right
    /// away.
    /// </summary>
    private List<object> _selectedMatches = new List<object>();
    
    public void Start() {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);

        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);

        for (int i = 0; i < topBoxes.Length; i++) {
            // Top boxes are hooked on the box itself, while bottom boxes are hooked on their
            // current child. OnBottomBoxClick relies on this and climbs to the parent.
            topBoxes[i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += OnTopBoxClick;
        }

        for (int i = 0; i < bottomBoxes.Length; i++) {
            bottomBoxes[i].CurrentChild.AddComponent<SequenceMouseEvent>().MouseEvent += OnBottomBoxClick;
        }

        RegisterQuestion();
    }

    void OnBottomBoxClick(ObjectSequence target, MouseEventType type) {
        if (type != MouseEventType.MouseDown || !canClick) return;

        // Frame 1 of the inner sequence highlights a selection and frame 0 clears it. The previous
        // bottom selection is cleared first, so only one stays highlighted.
        if (_selectedBottomBox != null)
            _selectedBottomBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);

        // The target is the bottom box's current child, so its parent is the bottom box
        // ObjectSequence kept as the selection.
        _selectedBottomBox = target.transform.parent.GetComponent<ObjectSequence>();
        _selectedBottomBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(1);

        if (_overlay != null) {
            _overlay.SetActive(false);
        }

        // Child 2 of the clicked child serves as its overlay; the former overlay was hidden just
        // above.
        _overlay = target.transform.GetChild(2).gameObject;
        _overlay.SetActive(true);

        CheckMatch();
    }

    void OnTopBoxClick(ObjectSequence target, MouseEventType type) {
        if (type != MouseEventType.MouseDown || !canClick) return;


        if (_selectedTopBox != null)
            _selectedTopBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);

        _selectedTopBox = target;
        _selectedTopBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(1);

        CheckMatch();
    }

    void CheckMatch() {
        {
            if (_selectedBottomBox != null && _selectedTopBox != null)
            {
                // Order matters for the SequenceEqual test below: bottom box first, then top box.
                object[] currentMatch = { _selectedBottomBox, _selectedTopBox };
                
                if (BoxesMatch())
                {
                    // Unhooking both boxes keeps a matched pair from being selected again.
                    _selectedTopBox.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= OnTopBoxClick;
                    _selectedBottomBox.CurrentChild.GetComponent<SequenceMouseEvent>().MouseEvent -= OnBottomBoxClick;

                    if (_overlay != null)
                    {
                        _overlay.SetActive(false);
                        _overlay = null;
                    }
                    else
                    {
                        _selectedBottomBox.transform.GetChild(2).gameObject.SetActive(false);
                    }

                    // Only the top effect is subscribed, so each match triggers a single
                    // completion callback; the bottom effect is visual only.
                    ParticleSystemCleaner topStarsFX = Instantiate(starsFX, _selectedTopBox.transform.position, Quaternion.identity);
                    topStarsFX.ParticleSystemDone += ObjectColorMatch_ParticleSystemDone;

                    Instantiate(starsFX, _selectedBottomBox.transform.position, Quaternion.identity);

                    // Answers are keyed by the name of the top box's current child.
                    RegisterAnswer(_selectedTopBox.CurrentChild.name, true);
                    // Each match opens the next question, after the first one opened in Start.
                    RegisterQuestion();


                    _selectedBottomBox = null;
                    _selectedTopBox = null;

                    goodFXSoundClip.Play();
                    
                    // Input stays locked until ObjectColorMatch_ParticleSystemDone sets canClick
                    // again or ends the game.
                    canClick = false;

                    goodMatches++;

                    // A good match clears the remembered wrong pair.
                    _selectedMatches = new List<object>();
                    
                    Debug.Log("Good!");
                }
                else
                {
                    
                    // Example: choosing the same bottom box and top box wrongly twice in a row
                    // records one wrong answer and plays the bad sound once. The second try only
                    // clears the selection.
                    if (_selectedMatches.Count == 2 && _selectedMatches.SequenceEqual(currentMatch))
                    {
                        ResetTargets();
                        return;
                    }
                    
                    // The list holds only the latest wrong pair, so that pair is what is compared.
                    _selectedMatches = new List<object>(currentMatch);

                    Debug.Log("Bad!");
                    RegisterAnswer(_selectedTopBox.CurrentChild.name, false);
                    badFXSoundClip.Play();
                    ResetTargets();
                }
            }
        }
    }

    /// <summary>
    /// Example: by name, current children named "Red" and "red" match. By index, a top box showing
    /// child 2 matches a bottom box showing child 2, whatever their names.
    /// </summary>
    private bool BoxesMatch()
    {
        bool match = false;
        if (checkMatchingByName)
        {
            if (_selectedTopBox.CurrentChild.name.ToLower() == _selectedBottomBox.CurrentChild.name.ToLower())
            {
                match = true;
            }
        }
        else
        {
            if (_selectedTopBox.CurrentChildIndex == _selectedBottomBox.CurrentChildIndex)
                match = true;
        }

        return match;
    }

    void ObjectColorMatch_ParticleSystemDone(ParticleSystemEvent target) {
        // Keeps an effect that completes after die() from reopening input.
        if (gameIsDead) return;

        bool endGame;
        // Example: with four top boxes and five bottom boxes, checking by top boxes ends the game
        // on the fourth match, and checking by bottom boxes on the fifth.
        if (checkByTopBoxes)
            endGame = (goodMatches >= topBoxes.Length);
        else
            endGame = (goodMatches >= bottomBoxes.Length);

        if (endGame) {
            die();

            Debug.Log("Game done!");
            return;
        }
        canClick = true;
    }

    /// <summary>
    /// Clears both selections and their highlights and hides the overlay, leaving the game ready
    /// for a fresh pair after a wrong one.
    /// </summary>
    void ResetTargets() {
        if (_overlay != null) {
            _overlay.SetActive(false);
        }

        if (_selectedTopBox != null)
        {
            _selectedTopBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);
            _selectedTopBox = null;
        }

        if (_selectedBottomBox != null)
        {
            _selectedBottomBox.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);
            _selectedBottomBox = null;
        }
    }
}
