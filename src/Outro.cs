/*
 * End screen that reveals a row of stars for the score, then slides in reload and next buttons.
 * Start registers the star sound and the button handlers, hides both buttons and runs
 * DisplayStars. That coroutine reads the score unless testing is set, waits a second and scales
 * every star in with a staggered delay. For stars before the score's position in the table, it
 * also switches the displayed child, plays the sound and spawns particles after the same delay.
 * After two more seconds the buttons animate in.
 */
using System.Collections;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Interface.Navigation;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class Outro : MonoBehaviour
{
    private const int STAR_INDEX = 1;
    private const float SCALE_DELAY_FACTOR = 0.5f;

    private const int MIDDLE_INDEX = 1;
    private const float MIDDLE_SCALE_END_VALUE = 1.1f;

    [Header("References")]
    public ParticleSystemCleaner starsFX;
    public AudioClip starFXClip;
    public GameObject reloadButton;
    public GameObject nextButton;
    public ObjectSequence[] starSequence;

    [Header("Settings")]
    public bool testing;
    /// <summary>
    /// Used only when testing is on; otherwise DisplayStars overwrites it.
    /// </summary>
    [Range(0, 100)][SerializeField] private int SCORE;

    public Ease EASY_TYPE = Ease.Linear;
    public float SCALE_DURATION = 0.5f;
    public float SCALE_END_VALUE = 1f;
    private SoundClip starFXSoundClip;

    /// <summary>
    /// The score's position in this table is the number of stars lit: 75 is at index 2, so the
    /// first two stars light. A score not in the table gives -1, and no star lights.
    /// </summary>
    private readonly int[] scores = new int[]
    {
        0, 50, 75, 100
    };
    
    public void Start()
    {
        starFXSoundClip = SoundManager.getInstance().addSound(starFXClip, "SFX");
        
        nextButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoNext;
        nextButton.SetActive(false);
        reloadButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoReload;
        reloadButton.SetActive(false);

        StartCoroutine(DisplayStars());
    }

    public IEnumerator DisplayStars()
    {
        if (!testing)
        {
            SCORE = EduUtils.Interface.StarsScoreHelper.GetScore();
        }

        yield return new WaitForSeconds(1f);
        int activeIndex = System.Array.IndexOf(scores, SCORE);

        //For visual sequence ani play stars from left to right
        for (int i = 0; i < starSequence.Length; i++)
        {
            // Delays of 0, 0.5 and 1 seconds for three stars give a left-to-right reveal.
            float delay = SCALE_DELAY_FACTOR * i;
            // Each star grows from zero; the middle one ends slightly larger, at 1.1.
            starSequence[i].transform
                .DOScale( i == MIDDLE_INDEX ? MIDDLE_SCALE_END_VALUE : SCALE_END_VALUE, SCALE_DURATION)
                .From(0)
                .SetEase(EASY_TYPE)
                .SetDelay(delay);

            if (i < activeIndex)
            {
                starSequence[i].setCurrentChildIndex(STAR_INDEX);
                // Sound and particles use the star's own delay so they line up with its scale-in.
                StartCoroutine(SoundManager.getInstance().PlayWithDelay(starFXSoundClip, delay));
                StartCoroutine(DoSpawnStars(starSequence[i].transform, delay));
            }
        }

        //Play buttons animation
        yield return new WaitForSeconds(2f);

        nextButton.SetActive(true);
        // Next slides from x 12 to 7.4, and reload from -10.72 to -8.56.
        nextButton.transform.DOMoveX(7.4f, 0.5f).From(12).SetEase(Ease.OutExpo);
        reloadButton.SetActive(true);
        reloadButton.transform.DOMoveX(-8.56f, 0.5f).From(-10.72f).SetEase(Ease.OutExpo);
    }
    
    private IEnumerator DoSpawnStars(Transform target, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Particles take this object's rotation, not the star's.
        Instantiate(starsFX, target.position, transform.rotation);
    }

    private void DoReload(GameObject target, MouseEventType type)
    {
        switch (type)
        {
            case MouseEventType.MOUSE_CLICK:
                // Clicks during a scene load are ignored, so a second load never starts.
                if (Navigator.getInstance().isLoading) return;
                // Returns to the scene Navigator recorded as the previous one.
                Navigator.getInstance().LoadLevel(Navigator.getInstance().previouseScene);
                break;
            default:
                break;
        }
    }

    private void DoNext(GameObject target, MouseEventType type)
    {
        switch (type)
        {
            case MouseEventType.MOUSE_CLICK:
                if (Navigator.getInstance().isLoading) return;
                Navigator.getInstance().LoadLevel("VirtualRevista");
                break;
            default:
                break;
        }
    }
}
