/*
 * Runs a letter-position round: each question shows one child of objectToColorizeSequence, and the
 * player picks the color button that stands for where letterToCheck sits in that child's name. The
 * expected button is derived from the name at click time: index 0 for the start, 2 for the end,
 * and 1 otherwise. DoAsk advances to the next child, randomly or in order, and re-enables clicks.
 * A correct pick locks input and spawns goodFX at the button; once the effect is done,
 * GoodFX_ParticleSystemDone ends the game or asks again. The voice clip that relisten plays is
 * taken from requirementClips at the shown child's index.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;

public class SelectGoodColorGenericGame : StarsMainGameScript<int> {

	public ParticleSystemCleaner goodFX;

	public AudioClip[] requirementClips;
	public AudioClip goodFXClip;
	public AudioClip badFXClip;

	public GameObject relistenButton;

	public ObjectSequence objectToColorizeSequence;
	public GameObject[] colorButtons;

	/// <summary>
	/// Compared against the child's GameObject name with StartsWith and EndsWith, which are
	/// case-sensitive.
	/// </summary>
	public string letterToCheck = "a";

	public bool randomizeItems;

	private int currentObjectIndex;
	private Randomizer rndObjectToColorize;

	private bool canClick;

	private EduUtils.Sound.SoundManager sManager;
	private EduUtils.Sound.SoundClip goodFXSoundClip;
	private EduUtils.Sound.SoundClip badFXSoundClip;
	private List<EduUtils.Sound.SoundClip> requirementClipsList;


	void Start () {

		EduUtils.Sound.SoundManager.reset ();
		sManager = EduUtils.Sound.SoundManager.getInstance ();

		goodFXSoundClip = sManager.addSound (goodFXClip);
		badFXSoundClip = sManager.addSound (badFXClip);

		requirementClipsList = sManager.addSounds (requirementClips, "VOICE");

		rndObjectToColorize = new Randomizer (objectToColorizeSequence.children, false); // randomize later

		relistenButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (DoRelisten);

		foreach (GameObject _colorButton in colorButtons) {
			_colorButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (ColorButtonClicked);
		}

		// Starts at -1 so that the first in-order DoAsk moves to child 0.
		currentObjectIndex = -1;

		DoAsk ();

	} 

	private void ColorButtonClicked (GameObject target, MouseEventType type) {
		
		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// get the color index and compare to the right colorIndex
			int _colorIndex = System.Array.IndexOf (colorButtons, target);

			// The start test runs first, so with letterToCheck "a" a name like "ala" gives 0,
			// "casa" gives 2 and "gato" gives 1; a name without the letter also gives 1.
			int _goodColorIndex = 0;

			// check if the letter is at the begining
			if (objectToColorizeSequence.CurrentChild.name.StartsWith ( letterToCheck )) {
				_goodColorIndex = 0;
			} 
			// check if the letter is at the end
			else if (objectToColorizeSequence.CurrentChild.name.EndsWith ( letterToCheck ))  {
				_goodColorIndex = 2;
			} 
			// letter is in the middle
			else  {
				_goodColorIndex = 1;
			} 

			// the colorIndex is correct
			if (_colorIndex == _goodColorIndex) {

				// stop checking if we get inside this if statement
				canClick = false;

				RegisterAnswer(_colorIndex, true);

				Debug.Log ("Good!");

				goodFXSoundClip.Play ();

				// The effect spawns at the pressed button, and its done event drives the next
				// question.
				ParticleSystemCleaner _goodFXClone = Instantiate (goodFX, target.transform.position, Quaternion.identity);
				_goodFXClone.ParticleSystemDone += new ParticleSystemEvent.ParticlySystemDoneDelegate (GoodFX_ParticleSystemDone);

			} else {

				// A wrong index is registered, and the bad sound played, only when
				// IsUniqueBadAnswer accepts it.
				if (IsUniqueBadAnswer (_colorIndex)) {
					RegisterAnswer(_colorIndex, false);

					Debug.Log ("Bad!");

					badFXSoundClip.Play ();
				}

			}
		}
	}

	private void GoodFX_ParticleSystemDone (ParticleSystemEvent target) {
		
		bool endGame = false;

		if (randomizeItems) {
			if (!rndObjectToColorize.randomRule.hasNumbersLeft ()) {
				endGame = true;
			}
		} else if (currentObjectIndex >= objectToColorizeSequence.children.Length - 1) {
			endGame = true;
		}

		if (endGame) {
			Debug.Log ("END GAME!");

			die ();
		} else {
			DoAsk ();
		}

	}

	private void DoRelisten(GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {
			// Plays only if that clip is not already playing, so repeated presses do not stack the
			// voice.
			if (!sManager.IsPlaying (requirementClipsList [currentObjectIndex])) {
				requirementClipsList [currentObjectIndex].Play ();
			}
		}
			
	}

	private void DoAsk () {
		
		// callback
		RegisterQuestion();

		// get different items
		if (randomizeItems) {
			currentObjectIndex = rndObjectToColorize.getRandom(false);
		} else {
			currentObjectIndex++;
		}


		objectToColorizeSequence.setCurrentChildIndex (currentObjectIndex);
		// Sounds are cleaned up and stopped before clicks are allowed again for the new child.
		sManager.CleanUp ();
		sManager.StopAll ();

		canClick = true;

	}



}
