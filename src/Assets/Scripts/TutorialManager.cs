/*
 * Runs a one-time scripted tutorial as numbered steps, each scheduled by a coroutine that
 * increments the shared `currStep` counter. `StartTutorial` waits until the game state is Tutorial
 * and then advances. Steps spawn fireworks, dim the screen with a mask, tween time scale toward
 * zero and show labels; alternate steps set `waitForTap`, so `Update` advances only after
 * `InputGiven` is called. Step 8 returns the game to Playing, saves the "tutorial_done" flag and
 * destroys the manager and its labels. `Awake` destroys them at once when that flag is already
 * set.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
	public static TutorialManager Instance;

	public SpriteRenderer[] renderers;
	public Transform roundMask, squareMask;

	public Text[] actionTextLabel;
	internal bool waitForTap;
	bool inputGiven;

	/// <summary>
	/// Starts at -1 so the first increment in `NextStepAfter` yields step 0.
	/// </summary>
	int currStep = -1;

	GameObject fireworkToTrack;

	void Awake()
	{
		if (Instance == null)
			Instance = this;
		else
			Destroy (this.gameObject);

		// A finished tutorial removes the labels too, since they are separate objects.
		if (PlayerPrefs.GetInt ("tutorial_done", 0) == 1) {
			for (int i = 0; i<actionTextLabel.Length; i++) {
				Destroy (actionTextLabel [i].gameObject);
			}
			Destroy (this.gameObject);
		}
	}

	internal void StartTutorial()
	{
		currStep = -1;
		StartCoroutine (StartTutorialWhenReady ());
	}

	System.Collections.IEnumerator StartTutorialWhenReady()
	{
		// Polls once per frame until the game manager enters the tutorial state.
		while (GameManager.Instance.currentState != GameState.Tutorial) {
			yield return null;
		}

		yield return new WaitForSeconds (1f);

		NextStep ();
	}

	// Update is called once per frame
	void Update()
	{
		// `inputGiven` stays latched until a waiting step consumes it, so an earlier tap advances
		// as soon as `waitForTap` is set.
		if (waitForTap && inputGiven) {
			waitForTap = false;
			inputGiven = false;
			NextStep ();
		}
	}

	internal void NextStep(float delay = 0f)
	{
		StartCoroutine (NextStepAfter (delay));
	}

	System.Collections.IEnumerator NextStepAfter(float delay)
	{
		// `WaitForSeconds` counts scaled time, so a pending delay stops elapsing while
		// `Time.timeScale` is zero.
		yield return new WaitForSeconds (delay);
		currStep++;
		TutorialStep (currStep);
	}
		
	void TutorialStep(int step)
	{
		switch (step) {
		case 0:
			{
				fireworkToTrack = FireworksManager.Instance.SpawnSingleFirework (FireworkType.Normal, 0f);

				FadeInMask (true, 0.25f, 1f);
				TimeScaleTo (0f, 1f, 1f);

				ShowLabel (0, new Vector3 (0f, 2.75f), "TAP!", 0.5f, 1.6f);

				// Moves to step 1, which only waits for a tap.
				NextStep (1.25f);
				break;
			}
		case 1:
			{
				waitForTap = true;
				break;
			}
		case 2:
			{
				// A duration of 0 restores normal time immediately after the tap.
				TimeScaleTo (1f, 0f);
				FadeOutMask (true);

				HideLabel (0);

				NextStep (0.33f);
				break;
			}
		case 3:
			{
				FireworksManager.Instance.SpawnFireWorkPattern (FireworkPattern.Three_Straight, new List<FireworkType> () {
					FireworkType.Bomb,
					FireworkType.Coin
				}, 16.5f);

				FadeInMask (false, 0.25f, 1f);
				TimeScaleTo (0f, 1f, 1f);

				ShowLabel (0, new Vector3 (3f, 3.75f), "TAP YELLOW\n FOR COINS!", 0.5f, 1.6f, false);
				ShowLabel (1, new Vector3 (-3f, 3.75f), "DON'T TAP\n RED!", 0.5f, 1.6f, false);

				NextStep (1.25f);
				break;
			}
		case 4:
			{
				waitForTap = true;
				break;
			}
		case 5:
			{
				TimeScaleTo (1f, 0f);
				FadeOutMask (false);

				HideLabel (0);
				HideLabel (1);

				NextStep (0.33f);
				break;
			}
		case 6:
			{
				FireworksManager.Instance.SpawnFireWorkPattern (FireworkPattern.Three_Straight, new List<FireworkType> () {
					FireworkType.Normal,
					FireworkType.Coin,
					FireworkType.Normal,
					FireworkType.Coin
				}, 16.5f);

				FadeInMask (false, 0.25f, 1f);
				TimeScaleTo (0f, 1f, 1f);

				ShowLabel (0, new Vector3 (0f, 4f), "SWIPE!", 0.5f, 1.6f, true);

				NextStep (1.25f);
				break;
			}
		case 7:
			{
				waitForTap = true;
				break;
			}
		case 8:
			{
				GameManager.Instance.SetCurrentGameState (GameState.Playing);
				TimeScaleTo (1f, 0f);
				FadeOutMask (false);

				HideLabel (0);

				UIManager.Instance.FadeInPauseButton ();

				PlayerPrefs.SetInt ("tutorial_done", 1);

				// `Destroy` takes effect at the end of the frame, so the label loop below still
				// runs.
				Destroy (this.gameObject);

				for (int i = 0; i < actionTextLabel.Length; i++) {
					Destroy (actionTextLabel [i].gameObject);
				}
				break;
			}
		}
	}

	internal void ShowLabel(int i, Vector3 pos, string text, float time = 0.25f, float delay = 0f, bool loop = true)
	{
		Text l = actionTextLabel [i];

		l.transform.position = pos;
		l.text = text;
		l.color = new Color (1f, 1f, 1f, 0f);
		l.gameObject.SetActive (true);

		if (loop) {
			// A loop count of -1 with Yoyo pulses the label forever until `HideLabel` kills it;
			// `SetUpdate(true)` keeps it animating at time scale zero.
			l.DOFade (1f, time).SetDelay (delay).SetUpdate (true).SetLoops (-1, LoopType.Yoyo);
		} else {
			l.DOFade (1f, time).SetDelay (delay).SetUpdate (true);
		}
	}

	internal void HideLabel(int i)
	{
		Text l = actionTextLabel [i];
		// Stops any infinite pulse before resetting alpha, or the tween would keep fading the
		// label.
		l.DOKill ();
		l.color = new Color (1f, 1f, 1f, 0f);
		l.gameObject.SetActive (false);
	}

	internal void FadeInMask(bool round, float time = 0.25f, float delay = 0f)
	{
		roundMask.gameObject.SetActive (round);
		squareMask.gameObject.SetActive (!round);

		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].DOFade (0.5f, time).SetDelay (delay).SetUpdate (true);
		}
	}

	internal void FadeOutMask(bool round, float time = 0.25f, float delay = 0f)
	{
		for (int i = 0; i < renderers.Length; i++) {
			// The mask objects are toggled only once each renderer finishes fading out.
			renderers [i].DOFade (0f, time).SetDelay (delay).SetUpdate (true).OnComplete (() => {
				roundMask.gameObject.SetActive (!round);
				squareMask.gameObject.SetActive (!round);
			});
		}
	}

	internal void TimeScaleTo(float value, float time, float delay = 0f)
	{
		// Killing by id stops an earlier time-scale tween from fighting the new one.
		DOTween.Kill ("TimeScaleChange");
		DOTween.To (() => Time.timeScale, x => Time.timeScale = x, value, time).SetEase (Ease.OutCubic).SetDelay (delay).SetUpdate(true).SetId("TimeScaleChange");
	}

	internal void InputGiven()
	{
		inputGiven = true;
	}
}
