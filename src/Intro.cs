/*
 * Shows the two intro images named in LoadHelper and plays the spoken instruction for the selected
 * game. It loads that game's level when the clip ends or when the continue button is clicked.
 */
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using EduUtils.Sound;
using UnityEngine;

public class Intro : MonoBehaviour
{
	public GameObject _continueButton;

	public SpriteRenderer _leftImageRenderer;
	public SpriteRenderer _rightImageRenderer;
	
	public void Start()
	{
		Sprite leftImage = Resources.Load<Sprite>("Intro_images/" + LoadHelper._leftImage);
		Sprite rightImage = Resources.Load<Sprite>("Intro_images/" + LoadHelper._rightImage);
		
		_leftImageRenderer.sprite = leftImage;
		_rightImageRenderer.sprite = rightImage;
		
		SoundManager.reset();
		
		AudioClip cerinteClip = Resources.Load<AudioClip>("Cerinte_sounds/" + LoadHelper.selectedGameName);
		SoundClip clip = SoundManager.getInstance().addSound(cerinteClip, "VOICE");
		SoundManager.getInstance().Play(clip).SoundComplete += OnSoundComplete;
		
		_continueButton.AddComponent<MouseEventSystem>().MouseEvent += DoContinue;
	}

	private void OnSoundComplete(AudibleSound sound)
	{
		// Reuses the click path so the end of the clip and a click lead to the same load.
		DoContinue(null,MouseEventType.CLICK);
	}

	private void DoContinue(GameObject target, MouseEventType type)
	{
		if (type == MouseEventType.CLICK)
		{
			// Both the clip ending and a click can arrive, and this check keeps the second from
			// starting another load.
			if (Navigator.getInstance().isLoading)
				return;

			Navigator.getInstance().LoadLevel(LoadHelper.selectedGameName);
		}
	}
}
