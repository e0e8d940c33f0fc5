/*
 * Drives one launched firework. Fire colors it by type and, after an optional delay, launches it
 * as a dynamic body. Each frame, Update prices a hit by vertical speed, drives its indicator and
 * turns it along its path. A touch on it, or a perfect moment in demo mode, calls Explode to award
 * points, coins or a bomb penalty and play effects. A non-bomb falling off screen costs a third of
 * max HP. Either way ReturnFirework hides it and hands it back to FireworksManager after a delay,
 * and removed stops a second return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody2D))]
public class Firework : MonoBehaviour
{
    /// <summary>
    /// Its integer value indexes FireworksManager's bulletColors, bulletGradients and textColors,
    /// so their order must match the enum.
    /// </summary>
    public FireworkType type;

    private Rigidbody2D myRigidbody;
    private CircleCollider2D myCircleCollider2D;
    private SpriteRenderer mySpriteRenderer;

    private float yVelocity;
    [Range(-1, 1)]
    private float xDirection;

    public int maxPoints;
    /// <summary>
    /// Recomputed each frame while dynamic; Explode uses the last value for the label, score and
    /// effect size.
    /// </summary>
    private float points;

    bool reducedPoints;

    /// <summary>
    /// Must be assigned before ClearFirework or ReturnFirework runs, since both use it without a
    /// null check.
    /// </summary>
    internal Image myIndicator;

    [Header("Particles")]
    public GameObject fireworks;
    public GameObject fireworksFail;
    public ParticleSystem flash;
    public ParticleSystem shockwave;
    public ParticleSystem shockwave_in;
    public ParticleSystem smoke;
    public ParticleSystem expl1;
    public ParticleSystem expl2;
    public ParticleSystem expl3;
    public ParticleSystem trailParticles;
    public TrailRenderer trail;

    /// <summary>
    /// Set as soon as ReturnFirework starts, so that Explode and Update do not start a second
    /// return.
    /// </summary>
    internal bool removed;

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
        myRigidbody.bodyType = RigidbodyType2D.Kinematic;

        myCircleCollider2D = GetComponent<CircleCollider2D>();

        mySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnEnable()
    {
        removed = false;
    }

    void InitFirework()
    {
        if (type == FireworkType.Bomb)
        {
            myCircleCollider2D.radius = 1.15f;
        }
        else
        {
            myCircleCollider2D.radius = 1.3f;
        }

        ParticleSystem.MainModule particleMain = trailParticles.main;
        particleMain.startColor = FireworksManager.Instance.bulletColors[(int)type];
        mySpriteRenderer.color = FireworksManager.Instance.bulletColors[(int)type];

        trail.colorGradient = FireworksManager.Instance.bulletGradients[(int)type];

        trailParticles.Clear(true);
        trailParticles.Play();

        removed = false;

        reducedPoints = false;
    }

    private void Update()
    {
        if (myRigidbody.bodyType == RigidbodyType2D.Dynamic)
        {
            Vector2 v = myRigidbody.velocity;

            float yVel = v.y;

            float indicatorVisualThreshold = 10f;
            float indicatorProcessThreshold = 2f;

            if (myIndicator != null && type != FireworkType.Bomb)
            {
                // While rising, the indicator becomes opaque and shrinks once speed drops below
                // 10, e.g. yVel 5 gives alpha 0.5 and scale 0.5, reaching alpha 1 and scale 0.2 at
                // the apex. Once falling, the threshold is 2, so alpha fades back to 0 by a fall
                // speed of 2 and the scale stays where it was.
                float visualThreshold = indicatorVisualThreshold;
                #region For Detonate Later

                if (yVel < 0)
                    visualThreshold = indicatorProcessThreshold;

                #endregion

                if (yVel < visualThreshold)
                {
                    float t = (visualThreshold - Mathf.Abs(yVel)) / visualThreshold;
                    t = Mathf.Clamp(t, 0f, 1f);

                    if (visualThreshold == indicatorVisualThreshold)
                    {
                        float scaleT = Mathf.Clamp(1 - t, 0.2f, 1f);
                        myIndicator.transform.localScale = new Vector3(scaleT, scaleT, 1);
                    }

                    myIndicator.color = new Color(1, 1, 1, t);
                }

                myIndicator.transform.position = transform.position;
            }

            // Points peak near the apex, e.g. with maxPoints 10, yVel 0.3 gives 17, clamped to 10
            // (perfect), and yVel 1.5 gives 5, the floor of maxPoints/2. A hit is perfect whenever
            // |yVel| is about 1 or less.
            points = maxPoints * Mathf.Clamp(2 - Mathf.Abs(yVel), 0, 2);
            points = Mathf.Round(points);
            points = Mathf.Clamp(points, maxPoints / 2f, maxPoints);

            //Perfect Hit
            if (points == maxPoints && GameManager.Instance.demoMode && type != FireworkType.Bomb)
            {
                Explode();
            }


            // Trail and trail particles stop once upward speed drops under 1.25, including the
            // whole fall.
            if (yVel < 1.25f)
            {
                trail.emitting = false;
                trailParticles.Stop();
            }
            else
            {
                trail.emitting = true;
                trailParticles.Play();
            }

            float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle - 90f, Vector3.forward);
        }

        if (GameManager.Instance.currentState != GameState.Playing)
            return;

        // The HP penalty triggers at y -16.5 and the return at -17, e.g. maxHP 90 loses 30.
        if (transform.position.y < -16.5f && type != FireworkType.Bomb && !reducedPoints && !removed)
        {
            GameManager.Instance.IncreaseDecreaseHP(-(GameManager.Instance.maxHP / 3f));
            reducedPoints = true;
        }

        if (transform.position.y < -17f && !removed)
        {
            StartCoroutine(ReturnFirework(3f));
        }
    }

    internal void Fire(float xDir = 0f, float yVel = 0f, float delay = 0f)
    {
        InitFirework();
        StartCoroutine(FireRoutine(xDir, yVel, delay));
    }

    IEnumerator FireRoutine(float xDir, float yVel, float delay)
    {
        yield return new WaitForSeconds(delay);

        removed = false;

        fireworks.SetActive(false);
        fireworksFail.SetActive(false);

        trail.Clear();

        // Zero for both xDir and yVel means a random launch: x in ±2.8, y in 15 to 19.
        if (xDir != 0f || yVel != 0f)
        {
            xDirection = xDir;
            yVelocity = yVel;
        }
        else
        {
            xDirection = Random.Range(-2.8f, 2.8f);
            yVelocity = Random.Range(15f, 19f);
        }

        myRigidbody.bodyType = RigidbodyType2D.Dynamic;
        myRigidbody.velocity = new Vector2(xDirection, yVelocity);

        myCircleCollider2D.enabled = true;

        mySpriteRenderer.enabled = true;
        trail.gameObject.SetActive(true);
    }

    void OnMouseOver()
    {
        // Taps count in Playing, or in Tutorial only while the tutorial waits for a tap.
        if ((GameManager.Instance.currentState != GameState.Playing && GameManager.Instance.currentState != GameState.Tutorial)
            || (GameManager.Instance.currentState == GameState.Tutorial && !TutorialManager.Instance.waitForTap))
        {
            return;
        }

        // Needs an active touch; pointer hover alone does not explode it.
        if (Input.touchCount > 0)
        {
            Explode();
        }
    }

    internal void Explode()
    {
        if(TutorialManager.Instance != null && GameManager.Instance.currentState == GameState.Tutorial && TutorialManager.Instance.waitForTap)
        {
            TutorialManager.Instance.InputGiven();
        }

        ClearFirework();

        UIManager.Instance.ShakeSkyline();
        UIManager.Instance.LightUpSkyline();

        // Label shows points times (diffLevel + 1), e.g. 7 points at level 2 reads +21, while the
        // Normal case below adds (int)points to the score.
        string fireworkLabel = "+" + points * (FireworksManager.Instance.diffLevel + 1);

        ActivateFireworkParticle();

        float relativePoints = points / maxPoints;
        if (relativePoints == 1)
        {
            fireworkLabel += "\n PERFECT!";
            FireworksManager.Instance.PerfectHit();
        }
        else
        {
            fireworkLabel += "\n " + FireworksManager.Instance.GetRandomRewardingWord();
        }

        // Bomb and Coin replace the whole label, dropping the points text.
        switch (type)
        {
            case FireworkType.Normal:
                VibrationsManager.Instance.Vibrate(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                GameManager.Instance.IncreaseDecreaseScore((int)points);
                break;

            case FireworkType.Coin:
                fireworkLabel = "+10 \n COINS";
                VibrationsManager.Instance.Vibrate(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                GameManager.Instance.IncreaseDecreaseCoins(10);
                break;

            case FireworkType.Bomb:
                fireworkLabel = "OOPS!";
                VibrationsManager.Instance.Vibrate(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
                GameManager.Instance.BombHit();
                break;
            default:
                break;
        }

        SoundManager.Instance.PlaySFX("firework_" + Random.Range(1, 4), true);
        Color fireworkLabelColor = FireworksManager.Instance.textColors[(int)type];
        FireworksManager.Instance.SpawnLabel(fireworkLabel, transform.position, fireworkLabelColor, false);

        // Skips starting a return if one has already begun, e.g. from falling off screen.
        if (!removed)
            StartCoroutine(ReturnFirework(3f));
    }

    /// <summary>
    /// Sets removed immediately so other paths see it during the wait, then clears the firework and
    /// hands both objects back with no further delay.
    /// </summary>
    internal IEnumerator ReturnFirework(float delay)
    {
        removed = true;

        yield return new WaitForSeconds(delay);

        ClearFirework();
        FireworksManager.Instance.ReturnFireWork(gameObject, myIndicator.gameObject, 0f);
    }

    /// <summary>
    /// Resets to a hidden, kinematic, non-collidable state and hides the indicator; Explode calls
    /// it at once and ReturnFirework again after the wait.
    /// </summary>
    private void ClearFirework()
    {
        myRigidbody.bodyType = RigidbodyType2D.Kinematic;
        myRigidbody.velocity = Vector2.zero;

        trailParticles.Stop();
        trailParticles.Clear();

        myCircleCollider2D.enabled = false;

        mySpriteRenderer.enabled = false;

        myIndicator.gameObject.SetActive(false);
        myIndicator.color = Color.clear;

        trail.Clear();
        trail.gameObject.SetActive(false);
    }

    private void ActivateFireworkParticle()
    {
        if (type == FireworkType.Normal || type == FireworkType.Coin)
        {
            // Main Particle
            ParticleSystem.MainModule p_flash = flash.main;

            ParticleSystem.MainModule p_expl1 = expl1.main;
            ParticleSystem.MainModule p_expl2 = expl2.main;
            ParticleSystem.MainModule p_expl3 = expl3.main;

            // Resize Firework Effect
            float factor = points / maxPoints;

            // The factor is points over maxPoints, normally 0.5 to 1. Below 0.8 the flash gets
            // zero start size and only the first burst plays. At 0.8 or more the flash is resized
            // randomly to 0.9 to 1.25, and the shockwave and extra bursts turn on.
            flash.transform.localScale = Vector3.one * Mathf.Clamp(factor, 0.66f, 0.9f);

            if (factor < 0.8f)
            {
                p_flash.startSize = 0;
                shockwave.gameObject.SetActive(false);
                shockwave_in.gameObject.SetActive(false);
                expl2.gameObject.SetActive(false);
                expl3.gameObject.SetActive(false);
            }
            else
            {
                flash.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.9f, 1.25f);
                p_flash.startSize = 1;
                shockwave.gameObject.SetActive(true);
                shockwave_in.gameObject.SetActive(true);
                expl2.gameObject.SetActive(true);
                expl3.gameObject.SetActive(true);
            }

            // The factor doubles as brightness, so weaker hits give darker flash colors.
            p_flash.startColor = ColorManager.Instance.GetRandomColor(factor);

            // Burst speeds follow the factor, e.g. 0.5 gives 5, 2 and 3 for the three explosions.
            float velocity = 10f * factor;
            p_expl1.startSpeed = velocity;
            p_expl2.startSpeed = velocity - 3;
            p_expl3.startSpeed = velocity - 2;

            fireworks.SetActive(true);
        }
        else
        {
            fireworksFail.SetActive(true);
        }
    }
}
