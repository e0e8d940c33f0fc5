/*
 * Snaps a ScrollRect's content to whole pages with DOTween. The page width is taken from the first
 * child, so all pages are assumed to be that width. After a drag ends, Update waits for the
 * horizontal velocity to drop below velocityThreshold and then animates to the nearest page.
 * MoveToPage does the same for a chosen index. Both tweens share the id "MoveToPage", so starting
 * a new drag kills them. When a tween finishes, ShopManager.Instance.UpdateSelected is called. The
 * moving flag stops the snap from restarting every frame while a tween runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private float pageWidth = 0;
    private int pageCount = 0;

    private RectTransform content;

    private UnityEngine.UI.ScrollRect myScrollRect;

    internal bool dragging;
    internal bool moving;
    bool reachedPage;

    private float step;

    public float velocityThreshold = 10;

    void Start()
    {
        myScrollRect = GetComponent<UnityEngine.UI.ScrollRect>();
        content = myScrollRect.content;
        pageCount = content.childCount;
        // Needs at least one child under the content.
        pageWidth = content.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        reachedPage = true;
    }

    void Update()
    {
        if (Mathf.Abs(myScrollRect.velocity.x) < velocityThreshold && !dragging && !reachedPage)
        {
            MoveToClosestPage();
        }
    }

    private void MoveToClosestPage()
    {
        if (!moving)
        {
            reachedPage = false;
            moving = true;

            // For example, with a page width of 400 and an x of -950, the page is -2.375, which
            // rounds to -2, so the content tweens to -800. Later pages sit at negative x.
            float currentPage = content.anchoredPosition.x / pageWidth;
            int closestPage = Mathf.RoundToInt(currentPage);
            int positionToSet = closestPage * Mathf.RoundToInt(pageWidth);

            myScrollRect.StopMovement();
            content.DOAnchorPosX(positionToSet, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                reachedPage = true;
                moving = false;
                ShopManager.Instance.UpdateSelected();
            }).SetId("MoveToPage");
        }
    }

    internal void MoveToPage(int pageNumber)
    {
        // Clamps only from above; page 0 sits at x 0 and page n at -n*pageWidth.
        if(pageNumber > pageCount)
        {
            pageNumber = pageCount;
        }
        float positionToSet = pageNumber * pageWidth;
        reachedPage = false;
        moving = true;

        myScrollRect.StopMovement();
        content.DOAnchorPosX(-positionToSet, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            reachedPage = true;
            moving = false;
            ShopManager.Instance.UpdateSelected();
        }).SetId("MoveToPage");
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // Stops any snap in progress so that it does not fight the user's finger.
        DOTween.Kill("MoveToPage");
        dragging = true;
        moving = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        moving = false;
        dragging = false;
        // Arms the snap, which Update starts once the inertia has slowed below the threshold.
        reachedPage = false;
    }
}
