/*
 * Story dialog that types out a plot's slides one character per frame while the game is paused.
 * Show splits the localized story text into slides and starts the typewriter. Each next click
 * either completes the slide that is still typing or, once it is complete, hides any image and
 * moves on; after the last slide it plays the hide animation, runs onClose and hides. A plot can
 * attach one sprite to a single slide, positioned per screen aspect. typeWriterC is shared as the
 * flag for whether a slide is still typing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System;

public class UIWindowPlot : UIWindow {
    [SerializeField] private Text nextArrows;
    [SerializeField] private Text characterText;
    [SerializeField] private Button nextButton;
    [SerializeField] private Transform storyContent;
    [SerializeField] private Animator characterAnimator;
    [SerializeField] private RectTransform textCloudHolder;
    [SerializeField] private GameObject storyImagePrefab;
    [SerializeField] private GameObject storyImageBossTargetsPrefab;

    private Plot plot;
    private System.Action callback;
    private int currentSlide;

    private GameObject storyImage;

    /// <summary>
    /// Per-aspect text cloud positions, applied once in OnInitialize; an aspect that matches none
    /// keeps the prefab position.
    /// </summary>
    private readonly Vector2 cloudPosition_4x3 = new Vector2(162, 0);
    private readonly Vector2 cloudPosition_16x9 = new Vector2(147, -15);
    private readonly Vector2 cloudPosition_IphoneX = new Vector2(86, -96);

    private readonly Vector2 bossSpritePosition_4x3 = new Vector2(0, -111);
    private readonly Vector2 bossSpritePosition_16x9 = new Vector2(0, -52);
    private readonly Vector2 bossSpritePosition_IphoneX = new Vector2(86, 0);

    private readonly Vector2 spritePosition_IphoneX = new Vector2(0, 108);
    private readonly Vector2 spritePosition_16x9 = new Vector2(0, 75);


    /// <summary>
    /// Tilt of -15 degrees around z, applied to the boss sketch image.
    /// </summary>
    private readonly Quaternion bossSpriteAngle = Quaternion.Euler(new Vector3(0, 0, -15));
    /// <summary>
    /// Non-null only while a slide is being typed; showNextSlide uses it to choose between
    /// completing a slide and advancing.
    /// </summary>
    private Coroutine typeWriterC;
    private bool isFadingTransition = false;
    private List<string> storySlides;

    protected override void OnInitialize() {
        base.OnInitialize();
        nextButton.onClick.AddListener(showNextSlide);

        switch (Game.GetScreenAspect())
        {
            case ScreenAspects.ratio_16x9:
                textCloudHolder.anchoredPosition = cloudPosition_16x9;
                break;
            case ScreenAspects.ratio_4x3:
                textCloudHolder.anchoredPosition = cloudPosition_4x3;
                break;
            case ScreenAspects.ratio_iPhoneX:
                textCloudHolder.anchoredPosition = cloudPosition_IphoneX;
                break;
        }

        // German gets font size 62 and every other language gets 66.
        switch (Game.language)
        {
            case "de":
                characterText.fontSize = 62;
                break;
            default:
                characterText.fontSize = 66;
                break;
        }
    }

    public void show(System.Action closeCallback, Plot plotParam, bool isFade = false, UIWindow callerWindow = null) {
        Show();

        // Any image left from a previous plot is destroyed before the new one starts.
        if (storyImage != null) Destroy(storyImage);

        nextButton.interactable = true;
        isFadingTransition = isFade;
        plot = plotParam;
       
        // Each '|'-separated piece of the localized storyLines is one slide; for example, "A|B|C"
        // gives three slides.
        storySlides = STRING.Get(plot.storyLines).Split('|').ToList();

        // Clamps the image slide to the last slide so it can still be reached when there are fewer
        // slides.
        if (plot.slide >= storySlides.Count)
        {
            plot.slide = storySlides.Count - 1;
        }

        callback = closeCallback;
        currentSlide = 0;
        characterAnimator.enabled = true;
        // Typing starts only if no typewriter is running; the game stays paused until onClose.
        if (typeWriterC == null)
            typeWriterC = StartCoroutine(typeWrite());
        Game.SetPause(true);
    }

    private void showNextSlide() {

        // A click while typing shows the full text, image and arrows, stops the typewriter and
        // returns, so advancing takes a second click.
        if (typeWriterC != null) {

            characterText.text = getSlideText();
            getSlideImage();
            nextArrows.gameObject.SetActive(true);
            StopCoroutine(typeWriterC);
            typeWriterC = null;
            return;
        }

        hideImage();

        nextArrows.gameObject.SetActive(false);

        if (typeWriterC != null) {
            StopCoroutine(typeWriterC);
            typeWriterC = null;
        }

        // On the last slide the button is disabled to block repeat clicks, and the hide sequence
        // starts.
        if (currentSlide >= storySlides.Count - 1) {
            nextButton.interactable = false;
            StartCoroutine(hide());
            return;
        }

        currentSlide++;
        if (typeWriterC == null)
            typeWriterC = StartCoroutine(typeWrite());
    }

    /// <summary>
    /// Appends one character at each end of frame, so a 40-character slide takes 40 frames. At the
    /// end it shows the slide image and arrows and clears typeWriterC so the next click advances.
    /// </summary>
    private IEnumerator typeWrite() {
        characterText.text = string.Empty;
        var phrase = getSlideText();
        var sbPharse = new StringBuilder();
        for (var i = 0; i < phrase.Length; i++) {
            sbPharse.Append(phrase[i]);
            characterText.text = sbPharse.ToString();
            yield return new WaitForEndOfFrame();
        }

        getSlideImage();
        nextArrows.gameObject.SetActive(true);
        StopCoroutine(typeWriterC);
        typeWriterC = null;

    }

    /// <summary>
    /// Sets the hide_post or hide trigger, runs onClose after 0.5 s, then hides the window after
    /// another 0.5 s.
    /// </summary>
    private IEnumerator hide() {
        characterAnimator.SetTrigger(isFadingTransition ? "hide_post" : "hide");

        yield return new WaitForSeconds(0.5f);
        onClose();

        yield return new WaitForSeconds(0.5f);
        Hide();

        // After a plot on a level of type None with no stars earned yet, the tutorial's first
        // stage is enabled and its skip handler is called.
        if (Game.TrueLevelManager.currentLevel != null 
            && Game.TrueLevelManager.currentLevel.getConfig().levelType == LevelType.None
            && Game.data.starsPerLevel != null && Game.data.starsPerLevel.Count < 1) {
            Game.ui.tutorial.enableFirstStage();
            Game.ui.tutorial.onSkipClick();
        }
    }

    /// <summary>
    /// Locks the next button for one second after an image appears, so a click cannot advance past
    /// it at once.
    /// </summary>
    private IEnumerator releaseNexeSlide() {

        nextButton.interactable = false;
        yield return new WaitForSeconds(1f);
        nextButton.interactable = true;
    }

    private void onClose() {

        // On the first boss level, the first regular weapon slot starts bumping and the configured
        // Rocket0 ammo is added, before the game unpauses and the callback runs.
        if (Game.TrueLevelManager.currentLevel != null && Game.TrueLevelManager.currentLevel.getConfig().number == Game.TrueLevelManager.firstBossLevel)
        {
            Game.ui.hud.landscapePanel.regularWeaponSlots[0].GetComponent<UIWeaponSlot>().startBumping();
            Game.data.weaponsAmmo.AddAmmo(WeaponType.Rocket0, Config<BonusConfigs>.instance.firstBossDestructorRockets);
        }

        Game.SetPause(false);
        if (callback != null) callback();
    }
    private void hideImage() {
        if (storyImage != null) storyImage.GetComponent<Animator>().SetTrigger("hide");
    }

    private string getSlideText() {
        // A {0} placeholder in a slide is filled with the localized name of the ranks entry at
        // earnedRanks.
        return string.Format(storySlides[currentSlide], STRING.Get(Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].name));
    }

    private void getSlideImage() {

        // An image appears only on the slide matching plot.slide, and only when a sprite name is
        // set.
        if (currentSlide != plot.slide || string.IsNullOrEmpty(plot.sprite)) return;

        storyImage = Instantiate(storyImagePrefab, storyContent);
        var imageContainer = storyImage.transform.GetChild(0);

        var position = Vector2.zero;
        // The boss sketch gets the tilt, per-aspect positions including 4:3, and a targets overlay
        // as a child. Other sprites are offset only on 16:9 and iPhoneX, and stay at zero
        // otherwise.
        if (plot.sprite == "boss sketch") {
            imageContainer.localRotation = bossSpriteAngle;

            switch (Game.GetScreenAspect())
            {
                case ScreenAspects.ratio_16x9:
                    position = bossSpritePosition_16x9;
                    break;
                case ScreenAspects.ratio_4x3:
                    position = bossSpritePosition_4x3;
                    break;
                case ScreenAspects.ratio_iPhoneX:
                    position = bossSpritePosition_IphoneX;
                    break;
            }


            Instantiate(storyImageBossTargetsPrefab, imageContainer);
        }
        else
        {
            switch (Game.GetScreenAspect())
            {
                case ScreenAspects.ratio_16x9:
                    position = spritePosition_16x9;
                    break;
                case ScreenAspects.ratio_iPhoneX:
                    position = spritePosition_IphoneX;
                    break;
            }
        }
        {
            // Setting both offsets to the same vector makes the image fill its anchor area,
            // shifted by position.
            storyImage.GetComponent<RectTransform>().offsetMin = storyImage.GetComponent<RectTransform>().offsetMax = position;
        } 

        storyImage.GetComponentInChildren<Image>().sprite = SpriteHolder.GetSprite(plot.sprite);
        StartCoroutine(releaseNexeSlide());
    }
}
