/*
 * Tweens background layers, a darkening overlay and a mask container between a default and a
 * folded-out layout with DOTween. Start records each layer's initial anchored Y, and
 * RevertToDefault tweens the layers back to those positions. FoldOut moves each layer to its
 * targetY and fades the overlay to 0.8. Both kill tweens under both IDs first, so a new fold
 * cancels one still running. foldedOut becomes true only when the mask tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ParallaxLayer
{
    public RectTransform rect;
    public float targetY;
}

public class BackgroundParallax : MonoBehaviour {

    [Header("Objects")]
    public ParallaxLayer[] layersToMove;
    /// <summary>
    /// Filled in Start, so RevertToDefault needs Start to have run first.
    /// </summary>
    float[] startPositions;
    public RectTransform maskContainer;
    public RectTransform background;
    public Image overlay;

    [Header("Tweening")]
    public float foldInOutDuration;
    public Ease easeEffectFoldIn;
    public Ease easeEffectFoldOut;

    internal bool foldedOut;

    private void Start()
    {
        startPositions = new float[layersToMove.Length];
        for (int i = 0; i < layersToMove.Length; i++)
        {
            startPositions[i] = layersToMove[i].rect.anchoredPosition.y;
        }
    }

    internal void RevertToDefault(bool instant)
    {
        DOTween.Kill("RevertToDefault");
        DOTween.Kill("FoldOut");

        foldedOut = false;
        float duration = foldInOutDuration;
        if (instant)
            duration = 0;

        overlay.DOFade(0f, duration).SetId("RevertToDefault");
        
        if (maskContainer != null)
            maskContainer.DOAnchorPosY(-131f, duration, false).SetEase(easeEffectFoldIn).SetId("RevertToDefault");

        for (int i = 0; i < layersToMove.Length; i++)
        {
            if (i <= startPositions.Length)
                layersToMove[i].rect.DOAnchorPosY(startPositions[i], duration, false).SetEase(easeEffectFoldIn).SetId("RevertToDefault");
        }
    }

    internal void FoldOut()
    {
        // Returns early only once a fold-out has completed; during the tween foldedOut is still
        // false, so a repeat call restarts it.
        if (foldedOut)
            return;

        DOTween.Kill("RevertToDefault");
        DOTween.Kill("FoldOut");


        overlay.DOFade(0.8f, foldInOutDuration).SetId("FoldOut");
        background.DOAnchorPosY(0, foldInOutDuration, false).SetEase(easeEffectFoldOut).SetId("FoldOut");
        maskContainer.DOAnchorPosY(-323f, foldInOutDuration, false).SetEase(easeEffectFoldOut).SetId("FoldOut").OnComplete(() =>
          {
              foldedOut = true;
          });

        for (int i = 0; i < layersToMove.Length; i++)
        {
            layersToMove[i].rect.DOAnchorPosY(layersToMove[i].targetY, foldInOutDuration, false).SetEase(easeEffectFoldOut).SetId("FoldOut");
        }
    }

    internal void DelayedFoldOut(float delay)
    {
        StartCoroutine(DelayedFoldOutRoutine(delay));
    }

    IEnumerator DelayedFoldOutRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        FoldOut();
    }

    internal void LightUpOverlay()
    {
        DOTween.Kill("LightUpOverlay");

        // Brief flash: fades to 0.5 over 0.25 s, then back to the folded-out 0.8 over 1 s. The
        // second tween has no ID, so a new call does not kill it.
        overlay.DOFade(.5f, .25f).SetEase(Ease.OutCirc).SetId("LightUpOverlay").OnComplete(() =>
          {
              overlay.DOFade(0.8f, 1f).SetEase(Ease.OutCirc);
          });
    }
}
