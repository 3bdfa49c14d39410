/*
 * Runs a letter-picking round for each child of itemSequence. DoAsk shows the next item, makes
 * every letter under it clickable and loads its list of correct letters from GoodLetters.
 * LetterClicked marks a correct letter, registers answers and, once that list is empty, spawns the
 * success effect. When the effect finishes, GoodFX_ParticleSystemDone either ends the game or
 * calls DoAsk for the next item, in order or through rndItem.
 */
using System;
using System.Collections.Generic;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class ColorizeLettersGenericGame : StarsMainGameScript<ObjectSequence>
{
    public ParticleSystemCleaner goodFX;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public ObjectSequence itemSequence;
    public bool randomizeItems;

    ObjectSequence[] allLetters;
    List<ObjectSequence> goodLetters;
    int currentItemIndex;
    Randomizer rndItem;
    bool canClick;

    SoundManager sManager;
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip);
        badFXSoundClip = sManager.addSound(badFXClip);
        rndItem = new Randomizer(itemSequence.children, true);

        // Starts at -1 so the first increment in a sequential round selects child 0.
        currentItemIndex = -1;
        DoAsk();
    }

    void DoAsk()
    {
        RegisterQuestion();
        if (randomizeItems)
        {
            currentItemIndex = rndItem.getRandom();
        } else
        {
            currentItemIndex++;
        }

        itemSequence.setCurrentChildIndex(currentItemIndex);
        allLetters = itemSequence.CurrentChild.GetComponentsInChildren<ObjectSequence>();

        // This is the component's own list, so each Remove in LetterClicked shrinks it too; the
        // item is done when it is empty.
        goodLetters = itemSequence.CurrentChild.GetComponent<GoodLetters>().goodLetters;

        foreach (ObjectSequence letter in allLetters)
        {
            // The letter's collider is merged into the composite added below; CompositeCollider2D
            // needs a Rigidbody2D, which is made Kinematic so physics does not move the letter.
            letter.CurrentChild.gameObject.GetComponent<PolygonCollider2D>().usedByComposite = true;
            letter.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            letter.gameObject.AddComponent<CompositeCollider2D>().geometryType = CompositeCollider2D.GeometryType.Polygons;
            letter.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += LetterClicked;
        }

        canClick = true;
    }

    void LetterClicked(ObjectSequence target, MouseEventType type)
    {
        if (type != MouseEventType.Down || !canClick) return;

        if (goodLetters.Contains(target))
        {
            Debug.Log("Good!");
            goodFXSoundClip.Play();
            RegisterAnswer(target, true);
            // Switches the letter to child 1; once it is removed from goodLetters, a further click
            // on it takes the miss branch.
            target.setCurrentChildIndex(1);
            goodLetters.Remove(target);
            if (goodLetters.Count == 0)
            {
                // Clicks stay blocked until the effect's ParticleSystemDone handler moves on.
                canClick = false;
                ParticleSystemCleaner cleaner = Instantiate(goodFX, itemSequence.CurrentChild.transform.position, Quaternion.identity);
                cleaner.ParticleSystemDone += GoodFX_ParticleSystemDone;
            } else
            {
                RegisterQuestion();
            }

        }
        else
        {
            if(IsUniqueBadAnswer(target))
            {
                RegisterAnswer(target, false);
                Debug.Log("Bad!");
                badFXSoundClip.Play();
            }

        }
    }
    void GoodFX_ParticleSystemDone(ParticleSystemEvent target)
    {
        bool gameOver = false;
        if (randomizeItems)
        {
            if (!rndItem.randomRule.hasNumbersLeft())
                gameOver = true;
        } else
        {
            // With 3 items, finishing index 2 ends the game.
            if (currentItemIndex >= itemSequence.children.Length - 1)
                gameOver = true;
        }
        if (gameOver)
        {
            Debug.Log("END GAME!");
            die();
        }
        else
            DoAsk();
    }


}

public class GoodLetters : MonoBehaviour
{
    public List<ObjectSequence> goodLetters;
}
