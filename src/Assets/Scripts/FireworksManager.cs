/*
 * Spawns and paces the fireworks for a round and adapts difficulty to how well the player hits
 * them. Each frame in the Playing state, Update counts down the spawn timer and the perfect-hit
 * window. FixedUpdate refills the screen as soon as no live firework remains. Patterns are drawn
 * from the current level and the two below it, and each pattern is laid out from pooled firework
 * and indicator objects. PerfectHit, called from elsewhere, feeds the counter that the 30 second
 * window compares with a threshold. That threshold is eased by the best level ever stored in
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FireworksManager : MonoBehaviour
{
    public static FireworksManager Instance;

    [Header("Difficulty Levels")]
    public DifficultyLevel[] levels;
    /// <summary>
    /// Index into levels for the current difficulty; IncreaseDifficulty and DecreaseDifficulty keep
    /// it within 0..levels.Length-1.
    /// </summary>
    internal int diffLevel;
    /// <summary>
    /// All-time best level, loaded from PlayerPrefs in Awake and written back whenever the current
    /// level passes it.
    /// </summary>
    int highestDiffLevel;
    /// <summary>
    /// Best level reached in the current run; Retry resets it to 0.
    /// </summary>
    internal int matchHighestDiffLevel;
    int perfectHitCounter;
    int perfectHitThreshold;
    /// <summary>
    /// Seconds left in the current perfect-hit window; every promotion or demotion resets it to 30.
    /// </summary>
    float perfectHitTimer = 30;

    [Space]
    [Header("Spawning")]
    public float timeBetweenSpawns;
    float spawnTimer;
    FireworkPattern lastPattern;

    [Header("Colors for fireworks")]
    public Color[] bulletColors;
    public Color[] textColors;
    public Gradient[] bulletGradients;

    [Space]
    [Header("Rewarding words for explosions")]
    public List<string> rewardingWords;


    [Space]
    [Header("Patterns")]
    [Header("Horizontal Pattern")]
    public float horizontalSpacing;

    [Header("Wave Pattern")]
    public float waveSpacing;

    [Header("Fan Pattern")]
    public float fanSpread;


    [Header("Object pools")]
    public ObjectPool fireworkPool;
    public ObjectPool indicatorPool;
    public ObjectPool labelPool;


    [Header("Debug")]
    public bool debug;
    public Text debugLabel;



    /// <summary>
    /// Cooldown that FixedUpdate uses so that refills on an empty screen happen at most once per
    /// half second; UpdateSpawnTimer counts it down.
    /// </summary>
    float activeFireworkCheckTimer;

    /// <summary>
    /// Below the stored best, the level's threshold is lowered by highestDiffLevel-2 (never less
    /// than 0), with a floor of 1. For example, with a best of 5 and a level threshold of 6 the
    /// result is 6-3=3, and with a best of 1 nothing is subtracted.
    /// </summary>
    private int GetPerfectHitThreshold()
    {
        if (diffLevel == highestDiffLevel)
        {
            return levels[diffLevel].perfectThreshold;
        }
        else
        {
            int result = levels[diffLevel].perfectThreshold - Mathf.Clamp(highestDiffLevel - 2, 0, highestDiffLevel);
            if (result <= 0)
            {
                result = 1;
            }
            return result;
        }
    }

    private void Awake()
    {
        // Keeps a single instance; a later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        spawnTimer = timeBetweenSpawns;
        highestDiffLevel = PlayerPrefs.GetInt("highestDiffLevel", 0);
        // The best level must be loaded before this call, because the threshold depends on it.
        perfectHitThreshold = GetPerfectHitThreshold();
        matchHighestDiffLevel = 0;
    }

    /// <summary>
    /// Resets the run state for a new round; highestDiffLevel is kept because it is persistent.
    /// </summary>
    internal void Retry()
    {
        diffLevel = 0;
        matchHighestDiffLevel = 0;
        spawnTimer = timeBetweenSpawns;
        perfectHitCounter = 0;
        perfectHitThreshold = GetPerfectHitThreshold();
    }

    /// <summary>
    /// Editor-only hook that gives each level its own index to validate against.
    /// </summary>
    private void OnValidate()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].Validate(i);
        }
    }

    private void Update()
    {
        if (GameManager.Instance.currentState != GameState.Playing)
        {
            return;
        }

        UpdateSpawnTimer();
        UpdatePerfectHitTimer();

        if (debugLabel != null)
        {
            debugLabel.text = " DiffLevel: " + diffLevel + "\n HighestDiffLevel: " + highestDiffLevel + "\n TimeForNextFirework: " + Mathf.RoundToInt(spawnTimer)
                + "\n Perfect hit threshold: " + perfectHitThreshold + "\n PerfectHits: " + perfectHitCounter + "\n PerfectHitTimer: " + Mathf.RoundToInt(perfectHitTimer);
        }
    }

    /// <summary>
    /// If the counter reaches the threshold while the window is still open, the level rises at
    /// once. Once the window runs out, the level rises only if the counter is strictly above the
    /// threshold, and otherwise falls by one. Either outcome clears the counter and restarts the 30
    /// second window.
    /// </summary>
    private void UpdatePerfectHitTimer()
    {
        perfectHitTimer -= Time.deltaTime;

        if (perfectHitTimer <= 0)
        {
            if (perfectHitCounter > perfectHitThreshold)
            {
                IncreaseDifficulty();
            }
            else
            {
                DecreaseDifficulty();
            }
            perfectHitCounter = 0;
            perfectHitTimer = 30;
        }
        else if(perfectHitCounter >= perfectHitThreshold && perfectHitTimer > 0)
        {
            IncreaseDifficulty();
            perfectHitCounter = 0;
            perfectHitTimer = 30;
        }
    }

    /// <summary>
    /// Pattern spawns add to spawnTimer, so a long staggered pattern pushes the next regular spawn
    /// back.
    /// </summary>
    private void UpdateSpawnTimer()
    {
        spawnTimer -= Time.deltaTime;
        activeFireworkCheckTimer -= Time.deltaTime;
        if (spawnTimer <= 0)
        {
            spawnTimer = timeBetweenSpawns;
            SpawnFirework();
        }
    }

    private void FixedUpdate()
    {
        if (GameManager.Instance.currentState != GameState.Playing)
        {
            return;
        }

        // This is not limited to the timer: an empty screen triggers a spawn right away, and the
        // regular timer restarts so that a second spawn does not follow soon after.
        bool activeExists = CheckActiveFireworks();

        if(!activeExists && activeFireworkCheckTimer <= 0)
        {
            activeFireworkCheckTimer = 0.5f;
            spawnTimer = timeBetweenSpawns;
            SpawnFirework();
        }
    }

    /// <summary>
    /// Stops at the last level. A new all-time best is saved right away, so it survives if the game
    /// quits mid-run.
    /// </summary>
    private void IncreaseDifficulty()
    {
        if(diffLevel < levels.Length-1)
        {
            diffLevel++;
            perfectHitThreshold = GetPerfectHitThreshold();

            if (diffLevel > matchHighestDiffLevel)
            {
                matchHighestDiffLevel = diffLevel;
            }

            if(diffLevel > highestDiffLevel)
            {
                PlayerPrefs.SetInt("highestDiffLevel", diffLevel);
                highestDiffLevel = diffLevel;
            }
        }
    }

    private void DecreaseDifficulty()
    {
        if(diffLevel > 0)
        {
            diffLevel--;
            perfectHitThreshold = GetPerfectHitThreshold();
        }
    }

    /// <summary>
    /// Chooses uniformly from the combined list, so a level that contributes more entries is picked
    /// more often. A pattern of None spawns only the first type in its fireworkOrder.
    /// </summary>
    private void SpawnFirework()
    {
        List<CustomizedFireworkPattern> possiblePatterns = GetPossiblePatterns();
        int selectRandom = Random.Range(0, possiblePatterns.Count);
        var selectedPattern = possiblePatterns[selectRandom];

        if (selectedPattern.pattern != FireworkPattern.None)
        {
            SpawnFireWorkPattern(selectedPattern.pattern, selectedPattern.fireworkOrder);
        }
        else
        {
            SpawnSingleFirework(selectedPattern.fireworkOrder[0]);
        }

        lastPattern = selectedPattern.pattern;

    }

    /// <summary>
    /// In Playing, the launch uses a random x in [-2.5, 2.5], an angle in [-1.25, 1.25] and a speed
    /// of 15 to 19. In Tutorial, it uses a fixed centre launch at speed 16.5, so every tutorial
    /// shot looks the same. In any other state, the object is taken from the pool and activated but
    /// never fired.
    /// </summary>
    internal GameObject SpawnSingleFirework(FireworkType type, float delay = 0)
    {
        GameObject toSpawn = fireworkPool.GetObject();
        GameObject indicator = indicatorPool.GetObject();
        var firework = toSpawn.GetComponent<Firework>();
        firework.myIndicator = indicator.GetComponent<Image>();
        firework.type = type;

        if (GameManager.Instance.currentState == GameState.Playing)
        {
            firework.transform.position = new Vector2(Random.Range(-2.5f, 2.5f), -12f);
            firework.Fire(Random.Range(-1.25f, 1.25f), Random.Range(15f, 19f), delay);
        } else if (GameManager.Instance.currentState == GameState.Tutorial)
        {
            firework.transform.position = new Vector2(0, -12f);
            firework.Fire(0, 16.5f, delay);
        }

        return toSpawn;
    }

    internal void SpawnFireWorkPattern(FireworkPattern pattern, List<FireworkType> toSpawn, float maxVel = 19f)
    {
        // Random.Range on ints excludes the maximum, so this is 0 or 1; when it is 0, a Fan launch
        // is staggered by 0.2 s per firework.
        var i = Random.Range(0, 2);
        float delay = 0f;
        float itemDelay = Random.Range(0.15f, 0.4f);

        var amountToSpawn = Random.Range(4, 8);
        if(toSpawn != null)
        {
            // The count comes from the supplied list, because every iteration reads toSpawn[k].
            amountToSpawn = toSpawn.Count;
        }

        int incrementCounter = 0;
        // V-shape helpers: starting at -1 for an even count makes the two middle fireworks share
        // the lowest speed.
        int decrementCounter = amountToSpawn % 2 == 0 ? -1 : 0;

        for (int k = 0; k < amountToSpawn; k++)
        {
            GameObject toSpawnFirework = fireworkPool.GetObject();
            GameObject indicator = indicatorPool.GetObject();
            var firework = toSpawnFirework.GetComponent<Firework>();
            firework.type = toSpawn[k];

            if(firework.type == FireworkType.Basic)
            {
                // Roughly a 20% chance that a Basic firework becomes a Coin.
                if(Random.Range(0f, 100f) > 80f)
                {
                    firework.type = FireworkType.Coin;
                }
            }

            if (i == 0)
            {
                delay = 0.2f * k;
            }

            float xpos = 0;
            float ypos = -12;

            switch (pattern)
            {
                case FireworkPattern.Shape_A:
                    // Spreads the fireworks evenly from -horizontalSpacing to +horizontalSpacing.
                    // For example, with 5 fireworks and a spacing of 2, x is -2, -1, 0, 1, 2; the
                    // same formula is used for the other row layouts.
                    xpos = -horizontalSpacing + (k * (horizontalSpacing * 2 / (amountToSpawn - 1)));
                    // The middle firework gets the most speed: with 5 fireworks and maxVel 19, the
                    // speeds are 17, 18, 19, 18, 17, which gives an A-shaped peak.
                    firework.Fire(0, maxVel - Mathf.Abs(k - (amountToSpawn - 1) / 2f));
                    firework.transform.position = new Vector2(xpos, ypos);
                    // The additions accumulate across the loop; for 5 fireworks, 0.05*(0+1+2+3+4)
                    // = 0.5 s is added to the spawn timer.
                    spawnTimer += 0.05f * k;
                    break;
                case FireworkPattern.Shape_V:
                    // Traced for 5 fireworks (the split is at k=3), the offsets are 1, 2, 3, 2, 1,
                    // so with maxVel 19 the speeds are 18, 17, 16, 17, 18. For 4 fireworks, the
                    // offsets are 1, 2, 2, 1.
                    var yincrement = k >= Mathf.CeilToInt(amountToSpawn / 2f) ? incrementCounter - (decrementCounter += 1) : incrementCounter += 1;
                    xpos = -horizontalSpacing + (k * (horizontalSpacing * 2 / (amountToSpawn - 1)));
                    firework.Fire(0, maxVel - yincrement);
                    firework.transform.position = new Vector2(xpos, ypos);
                    spawnTimer += 0.05f * k;
                    break;
                case FireworkPattern.Fan:
                    // The launch angle is spread evenly from -fanSpread to +fanSpread, and every
                    // firework starts from the same point.
                    float degInRad = -fanSpread + (k * (fanSpread * 2 / (amountToSpawn - 1)));
                    firework.Fire(degInRad, maxVel - Mathf.Abs(k - (amountToSpawn - 1) / 2f), delay);
                    firework.transform.position = new Vector2(0, -12f);
                    break;
                case FireworkPattern.DiagonalLeft:
                    xpos = -horizontalSpacing + (k * (horizontalSpacing * 2 / (amountToSpawn - 1)));
                    // Speed drops by 1 per firework from left to right.
                    firework.Fire(0, maxVel - k);
                    firework.transform.position = new Vector2(xpos, ypos);
                    break;
                case FireworkPattern.DiagonalRight:
                    xpos = -horizontalSpacing + (k * (horizontalSpacing * 2 / (amountToSpawn - 1)));
                    // This equals maxVel-(n-1-k), so speed rises from left to right, mirroring
                    // DiagonalLeft.
                    firework.Fire(0, maxVel - Mathf.Abs(k - (amountToSpawn - 1)));
                    firework.transform.position = new Vector2(xpos, ypos);
                    break;
                case FireworkPattern.Three_Straight:
                case FireworkPattern.Horizontal:
                    xpos = -horizontalSpacing + (k * (horizontalSpacing * 2 / (amountToSpawn - 1)));
                    // A flat row: every firework gets the same speed of 16.5 with no delay.
                    firework.Fire(0, 16.5f);
                    firework.transform.position = new Vector2(xpos, ypos);
                    break;
                case FireworkPattern.Burst:
                    firework.transform.position = new Vector2(Random.Range(-2.5f, 2.5f), -12f);
                    // Uses the same random launch as a single firework, but staggered by 0.2 s
                    // each.
                    firework.Fire(Random.Range(-1.25f, 1.25f), Random.Range(15f, 19f), 0.2f * k);
                    spawnTimer += 0.2f * k;
                    break;
                case FireworkPattern.Shape_S:
                    // Sin of the index swings x within ±2, while speed falls by 0.66 per firework
                    // and the launches are staggered by 0.15 s.
                    xpos = Mathf.Sin(k) * -2;
                    firework.Fire(0, maxVel - (k * 0.66f), 0.15f * k);
                    firework.transform.position = new Vector2(xpos, ypos);
                    spawnTimer += 0.1f * k;
                    break;
                case FireworkPattern.Shape_Reverse_S:
                    xpos = Mathf.Sin(k) * 2;
                    firework.Fire(0, maxVel - (k * 0.66f), 0.15f * k);
                    firework.transform.position = new Vector2(xpos, ypos);
                    spawnTimer += 0.1f * k;
                    break;
                case FireworkPattern.Shape_Z:
                    xpos = Mathf.Cos(k) * -2;
                    // Speed falls by 0.66 per index. When this x is greater than the value of the
                    // same formula at k-1, the k*0.66 is added back and the drop is cancelled.
                    firework.Fire(0, maxVel - (k * 0.66f) + (xpos > Mathf.Cos((k-1)) * -2 ? (k * 0.66f) : 0 ), 0.15f * k);
                    firework.transform.position = new Vector2(xpos, ypos);
                    spawnTimer += 0.15f * k;
                    break;
                case FireworkPattern.Shape_Wave:
                    // Shape_Wave, Shape_O and Shape_Triangle all compute this same layout: an even
                    // row across ±waveSpacing, with each start height offset by sin(k) and
                    // launches staggered by 0.05 s.
                    xpos = -waveSpacing + (k * (waveSpacing * 2 / (amountToSpawn - 1)));
                    firework.Fire(0, 16.5f, k * 0.05f);
                    firework.transform.position = new Vector2(xpos, ypos + Mathf.Sin(k));
                    spawnTimer += 0.05f * k;
                    break;
                case FireworkPattern.Shape_O:
                    xpos = -waveSpacing + (k * (waveSpacing * 2 / (amountToSpawn - 1)));
                    firework.Fire(0, 16.5f, k * 0.05f);
                    firework.transform.position = new Vector2(xpos, ypos + Mathf.Sin(k));
                    spawnTimer += 0.05f * k;
                    break;
                case FireworkPattern.Shape_Triangle:
                    xpos = -waveSpacing + (k * (waveSpacing * 2 / (amountToSpawn - 1)));
                    firework.Fire(0, 16.5f, k * 0.05f);
                    firework.transform.position = new Vector2(xpos, ypos + Mathf.Sin(k));
                    spawnTimer += 0.05f * k;
                    break;
            }

            // Each firework gets its own pooled indicator; ReturnFireWork gives back the two
            // together.
            firework.myIndicator = indicator.GetComponent<Image>();
        }
    }

    /// <summary>
    /// Collects patterns from levels diffLevel-2 through diffLevel. For example, a diffLevel of 4
    /// uses levels 2, 3 and 4, while 0 uses only level 0. SpawnFirework needs at least one pattern
    /// in this range.
    /// </summary>
    private List<CustomizedFireworkPattern> GetPossiblePatterns()
    {
        List<CustomizedFireworkPattern> possiblePatterns = new List<CustomizedFireworkPattern>();
        for (int i = 0; i < levels.Length; i++)
        {
            if ((i <= diffLevel && i >= diffLevel-2) || diffLevel == levels.Length)
            {
                possiblePatterns.AddRange(levels[i].patterns);
            }
        }

        return possiblePatterns;
    }

    /// <summary>
    /// Runs on this manager, waits returnAfter seconds, and then returns the indicator first and
    /// the firework second.
    /// </summary>
    internal void ReturnFireWork(GameObject f, GameObject i, float returnAfter = 0)
    {
        StartCoroutine(ReturnFireWorkDelayed(f, i, returnAfter));
    }

    internal void ClearAllFireworks()
    {
        // Takes the count before starting any returns, and starts each firework's own
        // ReturnFirework with no delay.
        var activeCount = fireworkPool.activePool.Count;

        for (int i = 0;i < activeCount;i++)
        {
            StartCoroutine(fireworkPool.activePool[i].GetComponent<Firework>().ReturnFirework(0f));
        }
    }

    IEnumerator ReturnFireWorkDelayed(GameObject f, GameObject i, float returnAfter)
    {
        yield return new WaitForSeconds(returnAfter);

        indicatorPool.ReturnToPool(i);
        fireworkPool.ReturnToPool(f);
    }

    /// <summary>
    /// An object in activePool counts as live only if it is active in the hierarchy and not flagged
    /// as removed.
    /// </summary>
    internal bool CheckActiveFireworks()
    {
        List<GameObject> activeFireworks = fireworkPool.activePool;
        for (int i = activeFireworks.Count - 1; i >= 0; i--)
        {
            if (activeFireworks[i].activeInHierarchy && activeFireworks[i].GetComponent<Firework>().removed == false)
            {
                return true;
            }
        }


        return false;
    }

    internal string GetRandomRewardingWord()
    {
        return rewardingWords[Random.Range(0, rewardingWords.Count)];
    }

    internal void PerfectHit()
    {
        perfectHitCounter++;
    }

    internal void SpawnLabel(string text, Vector3 position, Color color, bool labelStatic = false)
    {
        GameObject label = labelPool.GetObject();
        // Resets the scale so that a reused label starts at unit size.
        label.transform.localScale = Vector3.one;
        label.transform.position = position;
        label.GetComponent<ScoreLabel>().SetText(text, color);
        // ReturnLabel is passed as a callback, so the label returns itself to labelPool when its
        // display ends.
        label.GetComponent<ScoreLabel>().ShowLabel(ReturnLabel, labelStatic);
    }

    void ReturnLabel(ScoreLabel label)
    {
        labelPool.ReturnToPool(label.gameObject);
    }
}
