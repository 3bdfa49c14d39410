/*
 * Runs a picture choice: each round shows one child of itemSequence, arranges every image in
 * images by that child's WordsOrder, and waits for a click on the image whose shown child name
 * contains "corect". Start registers the sounds, attaches a click handler to each image and asks
 * the first round. DoAsk prepares a round and opens clicks, and ImageClicked scores them. A
 * correct click closes clicks and spawns goodFX, whose finish event either ends the game through
 * die() or calls DoAsk again. The canClick flag is the gate shared by these steps.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class ChooseBetweenThree : StarsMainGameScript<ObjectSequence>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip, badFXClip;

    public ObjectSequence[] images;
    public ObjectSequence itemSequence;
    public bool randomizeItems = false;

    int currentSentenceIndex = 0;
    Randomizer rndSentence;


    bool canClick = false;
    int goodImageIndex = 0;

    WordsOrder wordsOrder;

    // Sound effects
    SoundManager sManager;
    SoundClip goodFXSoundClip, badFXSoundClip;


    void Start()
    {
        // pentru audio
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);



        // The Randomizer draws from itemSequence.children; its randomRule later tells
        // GoodFX_ParticleSystemDone whether items are left when randomizeItems is set.
        rndSentence = new Randomizer(itemSequence.children, true);
        // Starting at -1 makes the first sequential DoAsk step to index 0.
        currentSentenceIndex = -1;


        foreach (ObjectSequence currentImage in images)
        {
            currentImage.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ImageClicked;
        }
        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        if (randomizeItems == true)
        {
            // In random mode the end check relies on randomRule.hasNumbersLeft, not on this index.
            currentSentenceIndex = rndSentence.getRandom(false);
        }
        else
        {
            currentSentenceIndex++;
        }

        itemSequence.setCurrentChildIndex(currentSentenceIndex);
        wordsOrder = itemSequence.CurrentChild.GetComponent<WordsOrder>();
        // Reset to -1 so the loop keeps only the first image whose shown child name contains
        // "corect", ignoring case; if none does, it stays -1 and no click counts as correct.
        goodImageIndex = -1;

        for (int i = 0; i < images.Length; i++)
        {
            // wordOrdes must hold at least images.Length entries, because entry i picks which
            // child image i shows this round.
            images[i].setCurrentChildIndex(wordsOrder.wordOrdes[i]);
            if(goodImageIndex == -1 && images[i].CurrentChild.name.ToLower().Contains("corect"))
            {
                goodImageIndex = i;
            }
        }

        sManager.CleanUp();
        sManager.StopAll();

        canClick = true;
    }


    void ImageClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick == true)
        {
            // The handler is attached only to members of images, so IndexOf gives the clicked
            // image's slot, which is compared with the slot found in DoAsk.
            if (System.Array.IndexOf(images, target) == goodImageIndex)
            {
                // Clicks stay closed until the next DoAsk, so clicks during the effect are
                // ignored.
                canClick = false;

                Debug.Log("Good!");
                goodFXSoundClip.Play();

                RegisterAnswer(target, true);

                ParticleSystemCleaner currentGoodFx = Instantiate(goodFX, target.transform.position, Quaternion.identity);
                currentGoodFx.ParticleSystemDone += GoodFX_ParticleSystemDone;
            }
            else
            {
                // A wrong image is recorded and sounded only when IsUniqueBadAnswer returns true.
                if (IsUniqueBadAnswer(target) == true)
                {
                    RegisterAnswer(target, false);
                    Debug.Log("Bad!");
                    badFXSoundClip.Play();
                }
            }
        }
    }

    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        // In sequential mode the game ends after the last child: with 5 children, index 4
        // satisfies 4 >= 4.
        bool endGame = false;

        if (randomizeItems == true)
        {
            if (rndSentence.randomRule.hasNumbersLeft() == false)
            {
                endGame = true;
            }
        }
        else if (currentSentenceIndex >= itemSequence.children.Length - 1)
        {
            endGame = true;
        }

        if (endGame == true)
        {
            Debug.Log("END GAME!");
            die();
        }
        else DoAsk();
    }
}
