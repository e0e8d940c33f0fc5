/*
 * Shows a short-lived score text. SetText sets its colour and wording, then ShowLabel fades the
 * text and its Outline in, lifts the label and fades it out, and passes the label to the callback
 * when the lift ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

[RequireComponent(typeof(Text))]
public class ScoreLabel : MonoBehaviour 
{
	private Text myLabel;
	private Outline myOutline;
	private RectTransform myRect;

	void Awake () 
	{
		myLabel = GetComponent<Text>();
		myRect = GetComponent<RectTransform>();
		myOutline = GetComponent<Outline>();
	}

	internal void SetText(string text, Color color) 
	{
		myLabel.color = color;
		myLabel.text = text;
	}

	internal void ShowLabel(Action<ScoreLabel> callBack = null, bool labelStatic = false)
	{
		float rise = UnityEngine.Random.Range(100f, 150f);
		if(labelStatic)
		{
			rise = 0;
		}

		myLabel.DOFade(1f, .2f);
		myOutline.DOFade(1f, .2f);

		// The fade-out starts at 0.8s and lasts 1.6s, so it ends at 2.4s, the same moment the rise
		// below finishes and the callback runs.
		myLabel.DOFade(0f, 1.6f).SetDelay(.8f);
		myOutline.DOFade(0f, 1.6f).SetDelay(.8f);

		myRect.DOAnchorPosY(myRect.anchoredPosition.y + rise, 2.4f).SetEase(Ease.OutCirc)
			.OnComplete(() => 
				{
					if(callBack != null)
					{
						callBack(this);
					}
				});

	}
}
