/*
 * Drives the lives HUD: it draws one fill image and one 3D object per heart slot, shows a
 * countdown until the next life, and plays heart effects. Every frame, Update reads
 * Game.data.lives and redraws the slots through SetLives, then partly fills the next empty slot
 * and shows the respawn timer. SetLives and its two fill coroutines can animate a change from one
 * count to another. Gaining a life triggers animateHeartUp through Game.player.OnLifesUp, which is
 * subscribed only while the panel is enabled. Blinking is controlled by startBlinking and
 * stopBlinking, which share isBlinking and the _coroutineBlink handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILivesPanel : MonoBehaviour
{
    [SerializeField]
    private Image[] _lives;

    [SerializeField]
    private Text _lifeRespawnIn;

    [SerializeField]
    private Animator clockImage;

    [SerializeField]
    private GameObject[] _lives3D;

    [SerializeField]
    private GameObject blinkingHeart;

    [SerializeField]
    private GameObject heartUp;

    [SerializeField]
    private ParticleSystem _particles;

    /// <summary>
    /// Half-period of the blink: the heart toggles visibility once per interval, so one full on-off
    /// cycle takes one second.
    /// </summary>
    public static readonly float BLINK_INTERVAL_F = 0.5f; //in seconds

    private Coroutine _coroutineBlink;
    /// <summary>
    /// Keeps blinkHeart's loop running; stopBlinking clears it and also stops the coroutine
    /// directly.
    /// </summary>
    private bool isBlinking = false;

    /// <summary>
    /// Delay between spawning the heart effects in animateAllHeartsCoroutine.
    /// </summary>
    private const float allHeartsAnimationInterval = 0.1f;
    /// <summary>
    /// Multiplies deltaTime in the fill coroutines; at 1, a full fill or drain takes about one
    /// second.
    /// </summary>
    private const float ANIM_SPEED = 1f;

    /// <summary>
    /// Returns the countdown text most recently written by Update.
    /// </summary>
    public string lifeRespawnIn
    {
        get
        {
            return _lifeRespawnIn.text;
        }
    }

    void Awake()
    {
        // Only the first Button found among the children gets the refill popup listener.
        GetComponentInChildren<Button>().onClick.AddListener(showHeartsRefillPopup);
    }

    private void showHeartsRefillPopup()
    {
        // The refill popup is never offered when the lives are already full.
        if (Game.data.lives < GameData.MaxLives)
        {
            Game.ui.refillLivesPopup.Show();
        }
    }

    void OnEnable()
    {
        // Without a player or a heartUp effect there is nothing to animate, so no subscription is
        // made.
        if (Game.player == null || heartUp == null)
        {
            return;
        }
        //Subscribing here to avoid subscribing on null object when object not enabled
        Game.player.OnLifesUp += animateHeartUp;
    }

    void OnDisable()
    {
        // Deactivation stops the blink coroutine, so startBlinking may start it again.
        _coroutineBlink = null;
        if (Game.player != null)
        {
            // Removing a handler that was never added leaves a C# event unchanged, so this is
            // harmless when OnEnable returned early.
            Game.player.OnLifesUp -= animateHeartUp;
        }
    }

    public void animateHeartUp()
    {
        // At full lives there is no empty slot to show the effect on.
        if (Game.data.lives == GameData.MaxLives)
        {
            return;
        }
        // The current lives count is the index of the first empty slot, capped at 4; for example,
        // 2 lives places the effect over slot 2.
        int heartPositionIndex = Mathf.Clamp(Game.data.lives, 0, 4);
        // The effect is placed at the slot's parent, not the image itself, so it matches the
        // layout position of the heart.
        heartUp.GetComponent<RectTransform>().anchoredPosition = _lives[heartPositionIndex].transform.parent.GetComponent<RectTransform>().anchoredPosition;
        _particles.Play();
    }

    /// <summary>
    /// First draws the `from` state directly, then moves toward `to`, either at once or through the
    /// fill coroutines when shouldAnimate is set and the object is active (coroutines cannot start
    /// on an inactive object).
    /// </summary>
    public void SetLives(int from, int to, bool shouldAnimate = false)
    {
        // Slots below `from` are full and slots from `from` up to MaxLives are empty, before any
        // transition.
        for (int i = 0; i < from; i++)
        {
            _lives[i].fillAmount = 1;
            _lives3D[i].SetActive(true);
        }
        for (int i = from; i < GameData.MaxLives; i++)
        {
            _lives[i].fillAmount = 0;
            _lives3D[i].SetActive(false);
        }
        if (to == from)
        {
            return;
        }
        if (to < from)
        {
            // Walks down from index `from` to `to + 1`; for example, from 3 to 1 touches indices 3
            // and 2.
            for (int i = from; i > to; i--)
            {
                if (shouldAnimate && gameObject.activeInHierarchy)
                {
                    StartCoroutine(RemoveLiveAnim(i));
                }
                else
                {
                    _lives[i].fillAmount = 0f;
                    _lives3D[i].SetActive(false);
                }
            }
        }

        if (to == from)
        {
            return;
        }
        if (to < from)
        {
            for (int i = from; i > to; i--)
            {
                if (shouldAnimate && gameObject.activeInHierarchy)
                {
                    StartCoroutine(RemoveLiveAnim(i));
                }
                else
                {
                    _lives[i].fillAmount = 0f;
                    _lives3D[i].SetActive(false);
                }
            }
        }
        else if (to > from)
        {
            // Fills indices `from` through `to - 1`; for example, from 1 to 3 fills slots 1 and 2.
            for (int i = from; i < to; i++)
            {
                if (shouldAnimate && gameObject.activeInHierarchy)
                {
                    StartCoroutine(RestoreLiveAnim(i));
                }
                else
                {
                    _lives[i].fillAmount = 1f;
                    _lives3D[i].SetActive(true);
                }
            }
        }
    }

    public void animateAllHearts()
    {
        // The group animation plays only when the map is visible and a heartUp template exists.
        if (heartUp != null && Game.ui.map.isVisible)
            StartCoroutine(animateAllHeartsCoroutine());
    }

    private IEnumerator animateAllHeartsCoroutine()
    {
        List<GameObject> heartList = new List<GameObject>();
        for (int i = 0; i < GameData.MaxLives; i++)
        {
            // Spawns one copy of the heartUp effect per slot under this panel, 0.1 s apart, so the
            // hearts light up in sequence.
            GameObject heart = Instantiate(heartUp, transform);
            heartList.Add(heart);
            // Anchoring at the top-left corner makes the copied slot positions line up with the
            // slots.
            heart.GetComponent<RectTransform>().anchorMin = heart.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            heart.GetComponent<RectTransform>().anchoredPosition = _lives[i].transform.parent.GetComponent<RectTransform>().anchoredPosition;
            heart.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(allHeartsAnimationInterval);
        }

        // Lets the particles play for two seconds before every spawned copy is destroyed.
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < heartList.Count; i++)
        {
            Destroy(heartList[i]);
        }
        heartList.Clear();
    }


    void Update()
    {
        if (Game.data == null)
        {
            return;
        }
        // With equal from and to, SetLives only redraws the current count; it runs every frame so
        // the slots always follow Game.data.lives.
        SetLives(Game.data.lives, Game.data.lives);
        if (Game.data.lives >= 0 && Game.data.lives < GameData.MaxLives)
        {
            // The first empty slot shows partial progress toward the next life; for example, with
            // 3 lives slot 3 is filled by lives01().
            _lives[Game.data.lives].fillAmount = Game.player.lives01();
        }
        if (_lifeRespawnIn != null)
        {
            // The clock and countdown show whenever any life is missing and hide at full lives.
            int missingLives = GameData.MaxLives - Game.data.lives;
            if (missingLives != 0)
            {
                clockImage.gameObject.SetActive(true);
                _lifeRespawnIn.gameObject.SetActive(true);

                _lifeRespawnIn.text = string.Format("{0}", SecondsToMinutes(Game.player.lifeRespawnIn()));
            }
            else
            {
                clockImage.gameObject.SetActive(false);
                _lifeRespawnIn.gameObject.SetActive(false);
            }
        }
    }

    public IEnumerator blinkHeart()
    {
        // The blinking heart is placed at the x of the last filled slot, taken from child index
        // lives - 1, at a fixed y of -9.
        if (blinkingHeart == null)
            yield break;
        else
            blinkingHeart.GetComponent<RectTransform>().anchoredPosition = new Vector2(transform.GetChild(Game.data.lives - 1).GetComponent<RectTransform>().anchoredPosition.x, -9);
        while (isBlinking)
        {
            // Uses real time, so the blink keeps its pace when Time.timeScale changes.
            yield return new WaitForSecondsRealtime(BLINK_INTERVAL_F);
            blinkingHeart.SetActive(!blinkingHeart.activeSelf);
        }
    }

    public void startBlinking()
    {
        isBlinking = true;
        // isBlinking is set even when the panel is inactive, so a later call made while the panel
        // is active can start the coroutine; the handle check prevents a second copy.
        if (_coroutineBlink == null && isActiveAndEnabled)
        {
            _coroutineBlink = StartCoroutine(blinkHeart());
        }
    }

    public void stopBlinking()
    {
        isBlinking = false;
        if (_coroutineBlink != null)
            StopCoroutine(_coroutineBlink);
        _coroutineBlink = null;
    }


    /// <summary>
    /// Negative input gives an empty string; otherwise the seconds become a clock time, so 125
    /// gives "02:05" and 3725 gives "01:02:05".
    /// </summary>
    public static string SecondsToMinutes(int seconds)
    {
        if (seconds < 0)
        {
            return string.Empty;
        }
        TimeSpan span = new TimeSpan(0, 0, seconds);
        DateTime time = new DateTime(span.Ticks);
        return time.ToString(seconds >= 3600 ? "hh:mm:ss" : "mm:ss");
    }

    IEnumerator RestoreLiveAnim(int n)
    {
        float t = 0;

        // The fill is written before t advances, so the loop ends one frame after t passes 1, when
        // Lerp clamps to a full fill.
        do
        {
            _lives[n].fillAmount = Mathf.Lerp(0, 1, t);
            t += Time.deltaTime * ANIM_SPEED;

            yield return null;
        }
        while (_lives[n].fillAmount < 1f);
        // The 3D heart appears only once the fill animation has finished.
        _lives[n].fillAmount = 1f;
        _lives3D[n].SetActive(true);
    }

    IEnumerator RemoveLiveAnim(int n)
    {
        // The 3D heart hides at once, while the image drains over about a second.
        _lives3D[n].SetActive(false);
        float t = 0;

        do
        {
            _lives[n].fillAmount = Mathf.Lerp(1, 0, t);
            t += Time.deltaTime * ANIM_SPEED;

            yield return null;
        }
        while (_lives[n].fillAmount > 0);

        _lives[n].fillAmount = 0f;
    }
}
