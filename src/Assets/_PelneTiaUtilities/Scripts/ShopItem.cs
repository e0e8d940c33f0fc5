/*
 * One card in a shop scroll list. It shrinks toward 0.8 scale as it moves sideways from the world
 * origin, and it switches between locked and unlocked visuals. It hides the buy controls for a
 * "COMING SOON" entry. ShopManager fills in its fields and does the buying.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    [Header("Shop Item Info")]
    public ItemType      type;
    public int           id;
    internal int        price;
    internal string     itemName;
    
    [Header("UI")]
    public Image         thumbnail;
    public Image         outline;
    public Button        buyButton;
    public Text          priceText;
    public Image         priceCoinImage;
    
    [Header("Lock")]
    public bool          isLocked;
    public GameObject    unlockedRect;
    public GameObject    lockedRect;

    void Awake()
    {
        CheckLock();
    }

    void OnValidate()
    {
       CheckLock();
    }

    void Update()
    {
        // Scale ShopItem – center item should be larger
        var distanceFromCenter = Vector3.zero - this.transform.position;

        // Scale drops with the horizontal share of the direction to the origin: |normalized.x| of
        // 0 gives 1, 0.05 gives 0.9, and 0.1 or more clamps to 0.8.
        float scale = Mathf.Clamp( 1f - (Mathf.Abs(distanceFromCenter.normalized.x) * 2f), 0.8f, 1f) ;

        this.transform.localScale = new Vector3(scale,scale,1);
    }

    internal void CheckLock()
    {
        // Exactly one of the two visuals is active, so both references must be assigned.
        if(isLocked)
        {
            unlockedRect.SetActive(false);
            lockedRect.SetActive(true);
        }
        else
        {
            unlockedRect.SetActive(true);
            lockedRect.SetActive(false);
        }

        if(itemName == "COMING SOON")
        {
            buyButton.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            priceCoinImage.gameObject.SetActive(false);
        }
    }

    public void Buy()
    {
        // Buys a random locked item from the manager's active panel at the shared price, which
        // need not be this card.
        ShopManager.Instance.BuyRandomItem();
    }
}
