/*
 * Runs a pick-the-good-items round on a fixed layout: each entry of itemSequences is one clickable
 * slot. A slot counts as good when the child index it shows equals the current child index of one
 * of the goodItems sequences. DoAsk runs once, from Start: it collects those good indexes,
 * optionally randomizes what each slot shows, and gives each slot a composite collider and a click
 * handler. Each correct click removes one index from goodItemIndexes, switches the slot's inner
 * sequence to child 1 and spawns goodFX. When the effect finishes, the game ends if the list is
 * empty; otherwise it reopens clicks for the same layout.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;


public class SelectGoodItemsGenericGame : StarsMainGameScript<uint> {

	public ParticleSystemCleaner goodFX;

	public AudioClip[] requirementClips;
	public AudioClip goodFXClip;
	public AudioClip badFXClip;

	public ObjectSequence[] itemSequences;
	public GameObject[] relistenButtons;
	/// <summary>
	/// Only the current child index of each is read, in DoAsk; these sequences are not given click
	/// handlers here.
	/// </summary>
	public List<ObjectSequence> goodItems;

	public bool RandomizeItems;

	private Randomizer rndItems;

	private bool canClick;
	/// <summary>
	/// Can hold the same value twice when two good sequences show the same index; List.Remove then
	/// takes away one copy per correct click.
	/// </summary>
	private List<uint> goodItemIndexes = new List<uint>();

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

		foreach (GameObject _relistenButton in relistenButtons) {
			_relistenButton.AddComponent <MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (DoRelisten);
		}

		rndItems = new Randomizer (itemSequences, true);

		DoAsk ();

	} 

	private void DoRelisten(GameObject target, MouseEventType type) {

		if (type == MouseEventType.MOUSE_DOWN && canClick) {
			// Relisten buttons and requirementClips are paired by position, so button i plays clip
			// i.
			int _index = System.Array.IndexOf (relistenButtons, target);
			if (!sManager.IsPlaying (requirementClipsList [_index])) {
				requirementClipsList [_index].Play ();
			}
		}

	}
		
	private void DoAsk () {

		RegisterQuestion();

		// get good items indexes
		foreach (ObjectSequence _goodItem in goodItems) {
			// Example: goodItems showing children 2 and 5 give {2, 5}, and a slot showing child 2
			// is then good.
			goodItemIndexes.Add (_goodItem.CurrentChildIndex);
		}

		// randomize items
		foreach (ObjectSequence _selectItemSequence in itemSequences) {
			if (RandomizeItems) {
				// Each slot draws its own index from the randomizer, after the good indexes were
				// read above.
				_selectItemSequence.setCurrentChildIndex (rndItems.getRandom (false));
			}

			// make the fruits colliders a composite collider so only 1 "OnMouseDown" is triggered (instead of 3)
			// (see https://unity3d.com/learn/tutorials/topics/2d-game-creation/2d-colliders-advanced )
			PolygonCollider2D _polygonCollider = _selectItemSequence.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.GetComponent<PolygonCollider2D>();
			_polygonCollider.usedByComposite = true;

			// The Rigidbody2D is made Static so the slot has a body for the composite collider
			// without being moved by physics.
			Rigidbody2D _rb2d = _selectItemSequence.gameObject.AddComponent<Rigidbody2D>();
			_rb2d.bodyType = RigidbodyType2D.Static;

			CompositeCollider2D _ccollider2d = _selectItemSequence.gameObject.AddComponent<CompositeCollider2D>();
			_ccollider2d.geometryType = CompositeCollider2D.GeometryType.Polygons;

			// add mouse event to check
			_selectItemSequence.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += new GenericMouseEvent<ObjectSequence>.MouseDelegate(ItemClicked);
		}

		sManager.CleanUp ();
		sManager.StopAll ();

		canClick = true;
	}

	private void ItemClicked (ObjectSequence target, MouseEventType type) {
		
		if (type == MouseEventType.MOUSE_DOWN && canClick) {

			// check right or bad answer
			if (goodItemIndexes.Contains (target.CurrentChildIndex)) {

				// to the check
				canClick = false;

				// remove mouse event from item (prevent from clicking twice in the same item)
				target.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= new GenericMouseEvent<ObjectSequence>.MouseDelegate(ItemClicked);

				// good anwser effects
				Debug.Log ("Good!");
				goodFXSoundClip.Play ();
				// This changes the slot's inner sequence, not the slot itself, so
				// target.CurrentChildIndex below still holds the matched value.
				target.CurrentChild.GetComponent<ObjectSequence> ().setCurrentChildIndex (1);
				// Removing the item's index shrinks goodItemIndexes, also when random slots moved the
				// good items to other slots; the game ends once it is empty.
				goodItemIndexes.Remove(target.CurrentChildIndex);

				RegisterAnswer(target.CurrentChildIndex, true);

				ParticleSystemCleaner _goodFXClone = Instantiate (goodFX, target.transform.position, Quaternion.identity);
				_goodFXClone.ParticleSystemDone += new ParticleSystemEvent.ParticlySystemDoneDelegate (GoodFX_ParticleSystemDone);

			} else {
				
				// A wrong slot is registered, and the bad sound played, only when
				// IsUniqueBadAnswer accepts its index.
				if (IsUniqueBadAnswer (target.CurrentChildIndex)) {
					RegisterAnswer(target.CurrentChildIndex, false);

					Debug.Log ("Bad!");
					badFXSoundClip.Play ();

				}

			}

		}

	}


	private void GoodFX_ParticleSystemDone (ParticleSystemEvent target) {

		if (goodItemIndexes.Count == 0) {
			Debug.Log ("END GAME!");

			die();
		} else {
			
			// The layout stays as it is: DoAsk is not called again, so only a new question is
			// registered and input is reopened.
			RegisterQuestion();

			canClick = true;
		}
	
	}



}
