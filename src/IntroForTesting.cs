/*
 * Plays the instruction clip named after the active scene, then destroys this object, which starts
 * the game; a skip button cuts the clip short. Awake first swaps in FiseScoreGetter when the
 * default score getter is set.
 */
using System.Collections;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroForTesting : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public GameObject skipButton;
    public SpriteRenderer skipButtonSpriteRenderer;
    
    private SoundManager sManager;
    private SoundClip thisSound;
    
    private System.Collections.Generic.List<SoundClip> cerinteClipsList;
    
    void Awake()
    {
        if (StarsScoreHelper.iGeter is DefaultStarsScoreGeter)
        {
            StarsScoreHelper.iGeter = new FiseScoreGetter();
        }
    }

    IEnumerator Start()
    {
        // Waits one frame before showing the sprites and playing sound.
        yield return null;

        spriteRenderer.enabled = true;
        skipButtonSpriteRenderer.enabled = true;
        sManager = SoundManager.getInstance();

        skipButton.AddComponent<MouseEventSystem>().MouseEvent += SkipButtonClick;

        sManager.CleanUp();
        sManager.StopAll();
        string sceneName = SceneManager.GetActiveScene().name;
        thisSound = GetSound(sceneName);

        // With no clip the game starts at once.
        if (thisSound == null)
        {
            StartGame();
            yield break;
        }

        // StartGame is scheduled for the clip's length, so it runs as the clip ends.
        Invoke("StartGame", thisSound.Length);

        thisSound.Play();
    }

    private SoundClip GetSound(string sceneName)
    {
        AudioClip clip = Resources.Load<AudioClip>("Cerinte_sounds/" + sceneName);
        return sManager.addSound(clip, "VOICE");
    }

    private void StartGame()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private void SkipButtonClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            // Cancelling the scheduled call leaves this click as the only one that runs StartGame.
            CancelInvoke("StartGame");            
            sManager.StopAll();
            StartGame();
        }
    }
}
