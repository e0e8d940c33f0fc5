/*
 * Builds and runs the theme shop. Skyline and firework entries from the inspector lists become
 * ShopItem cards, with their lock state and the shuffle flags read from PlayerPrefs, and the card
 * nearest the screen centre is treated as the selection. Selecting an unlocked card applies its
 * parallax, firework colours and logo through UIManager and ColorManager. Buying unlocks a random
 * locked card in the active panel, swaps it into the centre, saves it and charges one shared price
 * that grows with the number of unlocked skylines. Each card's id is its index in skylines or
 * fireworks, and the card lists keep that same order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Inspector data for one skyline theme; for every entry after the first, isLocked is overwritten
/// at start from PlayerPrefs.
/// </summary>
[System.Serializable]
public class SkylineShopItem
{
    public string           name;
    public Sprite           thumbnail;
    public BackgroundParallax     parallax;
    public Sprite           logoReplacement;
    public bool             isLocked;
    public List<Color>      fireworkColors;
}

/// <summary>
/// Inspector data for one firework colour; as with skylines, only the first entry keeps its
/// inspector lock state.
/// </summary>
[System.Serializable]
public class FireworksShopItem
{
    public string           name;
    public Sprite           thumbnail;
    public Color            fireworkColor;
    public bool             isLocked;
}

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; ShopItem.Buy reaches the shop through it.
    /// </summary>
    public static ShopManager Instance;

    /// <summary>
    /// Index into skylines of the last unlocked skyline applied by UpdateSelected; it stays 0 until
    /// then.
    /// </summary>
    private int                         currentActiveThemeID;
    private int                         currentActiveFireworksColor;

    private int                         lastSelectedSkyline;

    [Header("Panel UI")]
    public GameObject                   skylineActive;
    public GameObject                   fireworksActive;
    public HorizontalScrollSnap         skylineScrollList;
    public HorizontalScrollSnap         fireworksScrollList;
    public Text                         selectSkylineFirework;


    [Header("Shop item UI")]
    public GameObject                   shopItemPrefab;
    public Transform                    skylineContainer;
    public Transform                    fireworksContainer;
    public Text                         selectedLabel;

    public ItemType                     activePanel;
    public RectTransform                toggle;
    public Image                        toggleBackground;
    public Text                         selectButtonText;
    /// <summary>
    /// Price when one skyline is unlocked; SetShopPrice derives price from it, and that price is
    /// charged in either panel.
    /// </summary>
    public int                          startPrice;
    internal int                        price;
    
    [Header("Shop items")]
    public List<SkylineShopItem>        skylines;
    /// <summary>
    /// Same order as skylines, so skylineShopItems[i].id == i; the scroll page is the sibling index
    /// instead, which reordering and buying change.
    /// </summary>
    internal List<ShopItem>             skylineShopItems;
    bool                                skylineShuffle = false;

    public List<FireworksShopItem>      fireworks;
    private List<ShopItem>              fireworkShopItems;
    bool                                fireworkShuffle = false;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy (gameObject);
        }

        skylineShopItems = new List<ShopItem>();
        fireworkShopItems = new List<ShopItem>();

        // SetToggle needs activePanel and both shuffle flags, so they are set first.
        activePanel = ItemType.Skyline;
        fireworkShuffle = PlayerPrefs.GetInt("fireworkShuffle", 0) == 1;
        skylineShuffle = PlayerPrefs.GetInt("skylineShuffle", 0) == 1;

        SetToggle();
        // Cards must exist with their saved lock state before SetShopPrice counts unlocked
        // skylines and ReorderSkylineItems moves locked ones.
        GenerateShopItems();
        SetShopPrice();

        ReorderSkylineItems();
    }

    void Start()
    {
        // Runs after every Awake, so the cards exist and have been reordered before the saved
        // skyline is scrolled to.
        UpdateSkylineScrollList();
    }

    public void UpdateSkylineScrollList()
    {
        lastSelectedSkyline = PlayerPrefs.GetInt("lastSelectedSkyline", 0);

        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            // Pages follow sibling order, not list order, so the page is the matching card's
            // sibling index; if no id matches, the list does not move.
            if(skylineShopItems[i].id == lastSelectedSkyline)
            {
                skylineScrollList.MoveToPage(skylineShopItems[i].transform.GetSiblingIndex());
            }
        }
    }

    public void SwitchActivePanel()
    {
        if(activePanel == ItemType.Skyline)
        {
            activePanel = ItemType.Firework;
            skylineActive.SetActive(false);
            fireworksActive.SetActive(true);

            skylineScrollList.gameObject.SetActive(false);
            fireworksScrollList.gameObject.SetActive(true);

            selectSkylineFirework.text = "SELECT FIREWORKS";
        }
        else
        {
            activePanel = ItemType.Skyline;
            skylineActive.SetActive(true);
            fireworksActive.SetActive(false);


            skylineScrollList.gameObject.SetActive(true);
            fireworksScrollList.gameObject.SetActive(false);

            selectSkylineFirework.text = "SELECT SKYLINE";
        }

        SetToggle();
    }

    internal SkylineShopItem RandomSkyline(BackgroundParallax current)
    {
        // Candidates are unlocked, real skylines other than the one showing now.
        List<SkylineShopItem> candidates = skylines.Where(s => s.isLocked == false 
                                                && s.name != "COMING SOON"
                                                && s.parallax != current).ToList();

        if(candidates.Count == 0)
        {
            // With no candidate, the first skyline is returned even when it is the current one.
            return skylines[0];   
        }
        return candidates[Random.Range(0, candidates.Count)];
    }

    internal void ShuffleSkyline(BackgroundParallax current)
    {
        // Does nothing unless skyline shuffle is on.
        if(skylineShuffle)
        {
            SkylineShopItem newSkyline = RandomSkyline(current);

            // IndexOf gives the list index, which equals the card's id; that card's sibling index
            // then gives the scroll page.
            skylineScrollList.MoveToPage(skylineShopItems[skylines.IndexOf(newSkyline)].transform.GetSiblingIndex());
            UIManager.Instance.SetParallax(newSkyline.parallax);
            ColorManager.Instance.SetColors(newSkyline.fireworkColors);
        }
    }

    internal void UpdateSelected()
    {
        // The selection is whichever card of the active panel sits nearest the centre.
        ShopItem selected = GetSelectedShopItem();

        if(!selected.isLocked)
        {
            selectedLabel.text = selected.itemName;

            if(activePanel == ItemType.Skyline)
            {
                int id = selected.id;
                currentActiveThemeID = id;

                // id indexes skylines directly because GenerateShopItems gave each card its list
                // index as id.
                UIManager.Instance.SetParallax(skylines[id].parallax);
                ColorManager.Instance.SetColors(skylines[id].fireworkColors);
                UIManager.Instance.SetLogo(skylines[id].logoReplacement);

                // Saved so UpdateSkylineScrollList can scroll back to this skyline on the next
                // start.
                PlayerPrefs.SetInt("lastSelectedSkyline", id);
            }
            else
            {
                currentActiveFireworksColor = selected.id;
                // A firework choice replaces the colour list with its single colour.
                ColorManager.Instance.SetColors(new List<Color> { fireworks[selected.id].fireworkColor });
            }
        }
        else
        {
            // A locked card only changes the label; the applied theme and the saved selection stay
            // as they were.
            if(selected.itemName != "COMING SOON")
            {
                selectedLabel.text = "LOCKED";
            }
            else
            {
                selectedLabel.text = "COMING SOON";
            }
        }
    }

    private ShopItem GetSelectedShopItem()
    {
        List<ShopItem> items = skylineShopItems;
        // The default is read from skylineShopItems before the list is switched, so that list must
        // not be empty even on the firework panel.
        ShopItem selectedItem = items[0];

        if(activePanel == ItemType.Firework)
        {
            items = fireworkShopItems;
        }

        // Only the x distance to the world origin counts. A card 1000 or more units away is never
        // chosen, and on a tie the earlier card wins.
        float minDistance = 1000f;

        for (int index = 0; index < items.Count; index++)
        {
            float d = Mathf.Abs((Vector3.zero - items[index].transform.position).x);
            
            if(d < minDistance)
            {
                minDistance = d;
                selectedItem = items[index];
            }
        }
        
        return selectedItem;
    }

    internal void GenerateShopItems()
    {
        // Each entry gets a card whose id is its index, and the cards are added to the lists in
        // the same order.
        for (int i = 0; i < skylines.Count; i++)
        {
            GameObject go = Instantiate(shopItemPrefab, skylineContainer);
            Debug.Log(go.name); 
            ShopItem si = go.GetComponent<ShopItem>();
            
            si.type = ItemType.Skyline;
            si.thumbnail.sprite = skylines[i].thumbnail;
            si.itemName = skylines[i].name;
            si.id = i;

            // The first skyline never reads PlayerPrefs and keeps the prefab's lock state. Every
            // later one is locked unless its key is saved as 1.
            if(i > 0)
            {
                bool l = PlayerPrefs.GetInt("skyline_" + i, 0) == 1 ? false : true;

                si.isLocked = l;
                skylines[i].isLocked = l;
            }

            // Called again because the lock state and the name were set after the card was
            // created.
            si.CheckLock();

            skylineShopItems.Add(si);
        }

        for (int i = 0; i < fireworks.Count; i++)
        {
            GameObject go = Instantiate(shopItemPrefab, fireworksContainer);
            ShopItem si = go.GetComponent<ShopItem>();
            
            si.type = ItemType.Firework;
            si.thumbnail.sprite = fireworks[i].thumbnail;
            si.itemName = fireworks[i].name;
            // Copies the inspector lock state first, so the first firework keeps it; later ones
            // are overwritten from PlayerPrefs below.
            si.isLocked = fireworks[i].isLocked;

            si.id = i;

            if(i > 0)
            {
                bool l = PlayerPrefs.GetInt("firework_" + i, 0) == 1 ? false : true;

                si.isLocked = l;
                fireworks[i].isLocked = l;
            }

            si.CheckLock();

            fireworkShopItems.Add(si);
        }
    }

    /// <summary>
    /// True when the active panel has any locked card that is not "COMING SOON", meaning something
    /// a random purchase could unlock.
    /// </summary>
    public bool CheckIfRandomCanBeBought()
    {
        if(activePanel == ItemType.Skyline)
        {
            List<ShopItem> lockedSkylines = skylineShopItems.Where(s =>
            {
                bool locked = true;

                return s.itemName != "COMING SOON" && s.isLocked == locked;
            }).ToList();

            return lockedSkylines.Count > 0 ? true : false;
        }
        else
        {
            List<ShopItem> lockedFireworks = fireworkShopItems.Where(s =>
            {
                bool locked = true;

                return s.itemName != "COMING SOON" && s.isLocked == locked;
            }).ToList();
    
            return lockedFireworks.Count > 0 ? true : false;
        }
    }

    public void BuyRandomItem()
    {
        // Nothing is picked when the player cannot pay; BuyItem checks again.
        if(GameManager.Instance.coins < price)
        {
            return;
        }

        ShopItem si = null;
        List<ShopItem> items = new List<ShopItem>();

        if(activePanel == ItemType.Skyline)
        {
            items = skylineShopItems.Where(s =>
            {
                bool locked = true;

                return s.itemName != "COMING SOON" && s.isLocked == locked;
            }).ToList();


            // Integer Random.Range excludes its maximum, so with several candidates index 0 is
            // skipped: 3 candidates give index 1 or 2. A lone candidate is taken as it is, and
            // none means no purchase.
            if(items.Count > 1)
            {
                si = items[Random.Range(1, items.Count)];
            }
            else if (items.Count > 0)
            {
                si = items[0];
            }
            
        }
        else
        {
            items = fireworkShopItems.Where(s =>
            {
                bool locked = true;

                return s.itemName != "COMING SOON" && s.isLocked == locked;
            }).ToList();

            if(items.Count > 1)
            {
                si = items[Random.Range(1, items.Count)];
            }
            else if (items.Count > 0)
            {
                si = items[0];
            }
        }

        if(si != null)
        {
            BuyItem(si);
        }
    }

    internal void BuyItem(ShopItem item)
    {
        int c = GameManager.Instance.coins;

        if (c >= price)
        {
            item.isLocked = false;
            item.CheckLock();

            // The bought card swaps places with the centred one, so UpdateSelected below finds and
            // applies the new card.
            SetSkylineItemOrder(item);

            if(item.type == ItemType.Skyline)
            {
                // Keeps the data lists in step with the card so RandomSkyline and SetShopPrice see
                // the unlock.
                skylines[item.id].isLocked = false;
            }
            else
            {
                fireworks[item.id].isLocked = false;
            }
            UpdateSelected();

            if(item.type == ItemType.Skyline)
            {
                // Saved as 1 under the same keys GenerateShopItems reads, so the unlock survives a
                // restart.
                PlayerPrefs.SetInt("skyline_" + item.id, 1);
            }
            else
            {
                PlayerPrefs.SetInt("firework_" + item.id, 1);
            }

            // Charged at the current price, then recomputed, since one more unlocked skyline can
            // raise it.
            GameManager.Instance.IncreaseDecreaseCoins(-price);

            SetShopPrice();
            UIManager.Instance.SetBuyButton();
        }
    }

    /// <summary>
    /// Swaps world position and sibling order between the bought card and the centred card. It sets
    /// their scales at once, 1 for the new centre and 0.8 for the other, ahead of ShopItem.Update.
    /// </summary>
    private void SetSkylineItemOrder(ShopItem unlockedItem)
    {
        ShopItem selected = GetSelectedShopItem();
        
        int unlockedSiblingIndex = unlockedItem.transform.GetSiblingIndex();
        int selectedSiblingIndex = selected.transform.GetSiblingIndex();

        Vector3 unlockedPosition = unlockedItem.transform.position;
        Vector3 selectedPosition = selected.transform.position;

        selected.transform.localScale = Vector3.one * .8f;
        unlockedItem.transform.localScale = Vector3.one;

        selected.transform.position = unlockedPosition;
        unlockedItem.transform.position = selectedPosition;

        selected.transform.SetSiblingIndex(unlockedSiblingIndex);
        unlockedItem.transform.SetSiblingIndex(selectedSiblingIndex);
    }

    private int CheckUnlockedSkylineItems()
    {
        int a = 0;
        
        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            if(!skylineShopItems[i].isLocked)
            {
                a++;
            }
        }

        return a;
    }

    public void ReorderSkylineItems()
    {
        // Only list positions 0 to Count-3 are checked, and each locked one is moved to sibling
        // index Count-3, just before the last two. With 10 cards, positions 0 to 7 are checked and
        // locked ones go to index 7. With fewer than three cards nothing moves.
        for (int i = 0; i < skylineShopItems.Count - 2; i++)
        {
            if(skylineShopItems[i].isLocked)
            {
                skylineShopItems[i].transform.SetSiblingIndex(skylineShopItems.Count - 3);
            }
        }
    }

    internal void SetToggle()
    {
        // For the active panel, the knob sits at x -50 in select mode and 50 in shuffle mode, with
        // a matching background colour and button text.
        if(activePanel == ItemType.Skyline)
        {
            if(skylineShuffle == false)
            {
                toggle.DOAnchorPosX(-50, .2f).SetEase(Ease.OutCirc);
                toggleBackground.color = new Color(0, 0, 0, 0.3f);

                selectButtonText.text = "SELECT";
            }
            else
            {
                toggle.DOAnchorPosX(50, .2f).SetEase(Ease.OutCirc);
                toggleBackground.color = new Color(101f/255f, 247f/255f, 251f/255f, 1);

                selectButtonText.text = "SHUFFLE";
            }
        }   
        else
        {
            if(fireworkShuffle == false)
            {
                toggle.DOAnchorPosX(-50, .2f).SetEase(Ease.OutCirc);
                toggleBackground.color = new Color(0, 0, 0, 0.3f);

                selectButtonText.text = "SELECT";
            }
            else
            {
                toggle.DOAnchorPosX(50, .2f).SetEase(Ease.OutCirc);
                toggleBackground.color = new Color(101f/255f, 247f/255f, 251f/255f, 1);

                selectButtonText.text = "SHUFFLE";
            }
        }    
    }

    /// <summary>
    /// Flips and saves only the active panel's shuffle flag.
    /// </summary>
    public void Shuffle()
    {
        if(activePanel == ItemType.Skyline)
        {
            skylineShuffle = !skylineShuffle;
            PlayerPrefs.SetInt("skylineShuffle", skylineShuffle ? 1 : 0);
        }
        else
        {
            fireworkShuffle = !fireworkShuffle;
            PlayerPrefs.SetInt("fireworkShuffle", fireworkShuffle ? 1 : 0);
        }

        SetToggle();
    }

    private void SetShopPrice()
    {
        int a = 0;
        price = startPrice;

        for (int i = 0; i < skylines.Count; i++)
        {
            if(skylines[i].isLocked == false)
            {
                a++;

                // From the second unlocked skyline on, the price is multiplied alternately by 2.5
                // and 2, truncated and capped at 10000. A startPrice of 100 gives 100, 250, 500,
                // 1250, 2500, 6250, then 10000 for 1 to 7 unlocked.
                if(a > 1 && price < 10000)
                {
                    price = (int)((float)price * ((a - 1) % 2 == 0 ? 2f : 2.5f));
                    price = Mathf.Clamp(price, 0, 10000);
                }
            }
        }

        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            ShopItem si = skylineShopItems[i];
            // Only locked skyline cards show the price; this method never writes the firework
            // cards' price text.
            if(si.isLocked)
            {
                si.priceText.text = StringUtils.GetFormattedIntToString(price);    
            }
        }
    }

    internal string GetSelectedSkyline()
    {
        // Returns the first skyline's name until UpdateSelected applies a skyline.
        return skylines[currentActiveThemeID].name;
    }
}
