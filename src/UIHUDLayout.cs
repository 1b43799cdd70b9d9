/*
 * Drives the in-level HUD: the weapon slot toggles, the level, kill and score labels, the HP bar
 * with its floating value pip, a critical-HP blink and a queue of module status messages. Init
 * wires the pause and shop buttons and takes the HP bar, pip image and pip text from
 * Game.playerBase, so it must run before any HP method. Refresh rebuilds the slots, selects a
 * weapon, updates the labels and then stops every coroutine; resetHpBar also stops them before
 * animating a refill. Coroutine handle fields are null while their routine is not running, and
 * that is how repeated calls avoid starting duplicates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDLayout : MonoBehaviour
{
    public VoidDelegate OnDropShaked;

    /// <summary>
    /// Compared with the absolute hp value, not the percentage, in switchCriticalHPAlarm.
    /// </summary>
    public const float CRITICAL_HP = 20f;

    public const float MAX_PIP_TIMER = 2f;

    /// <summary>
    /// Used both as the delay between refill steps in fillHpBar and as the upper bound of the red
    /// colour band in setFillColor.
    /// </summary>
    public const float HP_FILL_PERIOD = 0.2f;

    public const float WAVE_MESSAGE_DELAY = 0.5f;

    private const float SHAKER_TIME = 0.25f;

    [SerializeField]
    private UIWeaponSlot _slotPrefab;

    [SerializeField]
    private Transform _regularWeaponsContainer;

    [SerializeField]
    private Transform _specialWeaponsContainer;

    [SerializeField]
    private ToggleGroup _toggleGroup;

    [SerializeField]
    private Button _pauseButton;

    [SerializeField]
    private Button _shopButton;

    [SerializeField]
    private GameObject _lowAmmo;

    [SerializeField]
    private Text _kills;

    [SerializeField]
    private Text _scores;

    [SerializeField]
    private Text _level;

    /// <summary>
    /// Seconds each module message stays up before its off trigger; with the 0.5 s gap that
    /// follows, each message takes 2.5 s.
    /// </summary>
    private float moduleStateDisplayDuration = 2f;

    /// <summary>
    /// Parallel queues: each enqueue of a state goes with an enqueue of its module name, and each
    /// display step dequeues one of each, so they stay in step.
    /// </summary>
    private Queue<string> modulesStatesToDisplay;

    private Queue<string> _moduleNames;

    [SerializeField]
    private Text _moduleStatus;

    [SerializeField]
    private Image _moduleIcon;

    private List<UIWeaponSlot> _regularWeaponSlots = new List<UIWeaponSlot>();

    private List<UIWeaponSlot> _specialWeaponSlots = new List<UIWeaponSlot>();

    private Text _hpDropText;

    private Image _hpDrop;

    private Image _hpBar;

    /// <summary>
    /// Fill amounts for ten HP bands, one per tenth of the HP percentage; the bar jumps between
    /// these values instead of filling linearly.
    /// </summary>
    private float[] _hpBarSegments = new float[10]
    {
        0.14f,
        0.2f,
        0.28f,
        0.39f,
        0.5f,
        0.61f,
        0.72f,
        0.8f,
        0.86f,
        1f
    };

    /// <summary>
    /// Shared countdown: showHpDrop lowers it each frame and UpdateHP resets it to MAX_PIP_TIMER,
    /// so the pip stays up until two seconds pass without an HP update.
    /// </summary>
    private float _pipTimer;

    [SerializeField]
    private AnimationCurve _shakerCurve;

    [SerializeField]
    private AnimationCurve weaponContainerSlideCurve;

    [SerializeField]
    private AnimationCurve criticalHpAlarmCurve;

    private Coroutine _criticalHP;

    private Coroutine _coroutineShow;

    private Coroutine _shakeTheDropCoroutine;

    private Coroutine _moduleStateDisplaying;

    /// <summary>
    /// Set from the moment a module message is scheduled until the queue empties, so later messages
    /// join the running display instead of scheduling another.
    /// </summary>
    private bool isModuleDisplayingState;

    private bool isFirstWaveShown;

    private bool canSetPause;

    public GameObject lowAmmo => _lowAmmo;

    public GameObject shopButton => _shopButton.gameObject;

    public GameObject pauseButton => _pauseButton.gameObject;

    public bool isPauseAvailable
    {
        get
        {
            return _pauseButton.interactable;
        }
        set
        {
            _pauseButton.interactable = value;
        }
    }

    public Text Kills => _kills;

    public Text scores => _scores;

    public Text level => _level;

    public ToggleGroup toggleGroup => _toggleGroup;

    public List<UIWeaponSlot> regularWeaponSlots => _regularWeaponSlots;

    public void allowPause(bool isOn)
    {
        canSetPause = isOn;
    }

    public void Init()
    {
        // The pause popup opens only while a level is loaded, the player base is alive and
        // allowPause has enabled pausing.
        _pauseButton.onClick.AddListener(delegate
        {
            if (Game.TrueLevelManager.currentLevel != null && !Game.playerBase.isDead && canSetPause)
            {
                Game.ui.pausePopup.Show();
            }
        });
        _shopButton.onClick.AddListener(delegate
        {
            if (Game.TrueLevelManager.currentLevel != null && !Game.playerBase.isDead && canSetPause)
            {
                // The game is paused before the shop is shown, with the HUD passed to its Show.
                Game.SetPause(true);
                Game.ui.shop.Show(Game.ui.hud);
            }
        });
        _hpDropText = Game.playerBase._hpDropText;
        _hpDrop = Game.playerBase._hpDrop;
        _hpBar = Game.playerBase._hpBar;
    }

    private void AddWeaponSlot(List<UIWeaponSlot> slots, Transform container)
    {
        // The slot keeps its prefab-local layout, and slots from both containers share one toggle
        // group, so selecting any slot deselects the rest; allowSwitchOff false stops the selected
        // toggle being switched off.
        UIWeaponSlot weaponSlot = Object.Instantiate(_slotPrefab, container, worldPositionStays: false);
        slots.Add(weaponSlot);
        Toggle toggle = weaponSlot.GetComponent<Toggle>();
        toggle.group = _toggleGroup;
        toggle.onValueChanged.AddListener(weaponSlot.OnSelect);
        _toggleGroup.allowSwitchOff = false;
    }

    private void RefreshSlots(List<UIWeaponSlot> slots, Transform container, List<IWeapon> weapons)
    {
        // Runs once per entry in the regular weapons config for either list, adds a slot only
        // while the list holds fewer than two, then clears, reparents and binds weapons[i] at each
        // index.
        for (int i = 0; i < Config<WeaponsConfig>.instance.regular.Count; i++)
        {
            if (slots.Count < 2)
            {
                AddWeaponSlot(slots, container);
            }
            slots[i].GetComponent<Toggle>().isOn = false;
            slots[i].transform.SetParent(container, worldPositionStays: false);
            slots[i].init(weapons[i]);
        }
    }

    private IEnumerator slideWeapon(Transform weaponHolder)
    {
        // Moves the container's parent panel. The x offset is sign × width × (1 − curve(t)): for a
        // 300-wide panel and a curve value of 0.25 the panel sits 225 units off its anchor,
        // reaching 0 when the curve reaches 1, about one second in.
        RectTransform weaponPanel = weaponHolder.parent.GetComponent<RectTransform>();
        int sign = 1;
        float t = 0f;
        // A panel left of centre slides with a negative offset, any other with a positive one.
        if (weaponPanel.localPosition.x < 0f)
        {
            sign = -1;
            while (t <= 1f)
            {
                weaponPanel.anchoredPosition = new Vector3((float)sign * (weaponPanel.sizeDelta.x - weaponContainerSlideCurve.Evaluate(t) * weaponPanel.sizeDelta.x), weaponPanel.anchoredPosition.y, 0f);
                t += Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            while (t <= 1f)
            {
                weaponPanel.anchoredPosition = new Vector3((float)sign * (weaponPanel.sizeDelta.x - weaponContainerSlideCurve.Evaluate(t) * weaponPanel.sizeDelta.x), weaponPanel.anchoredPosition.y, 0f);
                t += Time.deltaTime;
                yield return null;
            }
        }
    }

    public void Refresh(List<IWeapon> regularWeapons, List<IWeapon> specialWeapons)
    {
        // The slots must exist and hold their weapons before ResetCurrentWeapon selects one.
        RefreshSlots(_regularWeaponSlots, _regularWeaponsContainer, regularWeapons);
        RefreshSlots(_specialWeaponSlots, _specialWeaponsContainer, specialWeapons);
        ResetCurrentWeapon();
        UpdateLevel();
        UpdateScore();
        UpdateHP();
        // Stopping all coroutines also cancels HP pip, shake, alarm and module display; their
        // handles and the displaying flag are cleared first so they can start again.
        _coroutineShow = null;
        _shakeTheDropCoroutine = null;
        _criticalHP = null;
        isModuleDisplayingState = false;
        StopAllCoroutines();
    }

    public void ResetCurrentWeapon()
    {
        // Every toggle goes off first, so turning the chosen one on changes its value and fires
        // OnSelect.
        _toggleGroup.SetAllTogglesOff();
        UIWeaponSlot startSlot = _regularWeaponSlots[0];
        if (Game.playerBase.currentWeapon != null)
        {
            // defineStartWeaponSlot returns the first regular slot when nothing matches, so that
            // result triggers a search of the special slots; a special match wins even if the
            // first regular slot had matched.
            startSlot = defineStartWeaponSlot(_regularWeaponSlots);
            if (startSlot == _regularWeaponSlots[0])
            {
                startSlot = defineStartWeaponSlot(_specialWeaponSlots);
            }
        }
        startSlot.GetComponent<Toggle>().isOn = true;
    }

    private UIWeaponSlot defineStartWeaponSlot(List<UIWeaponSlot> weaponSlots)
    {
        foreach (UIWeaponSlot weaponSlot in weaponSlots)
        {
            // A slot matches when it holds a weapon with the current weapon's name and that weapon
            // type has ammo above zero.
            if (weaponSlot.Weapon != null && weaponSlot.Weapon.getName() == Game.playerBase.currentWeapon.getName() && Game.data.weaponsAmmo.getAmmoByType(weaponSlot.Weapon.getWeaponType()) > 0)
            {
                return weaponSlot;
            }
        }
        return _regularWeaponSlots[0];
    }

    public void UpdateLevel()
    {
        _level.text = "LVL " + Game.TrueLevelManager.currentLevel.getConfig().number;
    }

    public void UpdateScore()
    {
        _kills.text = "KILLS " + Game.playerScores.kills;
        _scores.text = "SCORE " + Game.playerScores.levelScores;
    }

    public void slideWeapons()
    {
        for (int i = 0; i < _regularWeaponsContainer.childCount; i++)
        {
            _regularWeaponsContainer.GetChild(i).gameObject.SetActive(2 > i);
        }
        for (int j = 0; j < _specialWeaponsContainer.childCount; j++)
        {
            _specialWeaponsContainer.GetChild(j).gameObject.SetActive(1 > j);
        }
        // On the level whose config name is "-1", outside endless mode, the special slot is
        // hidden, and the second regular slot too until Unlock02 is unlocked.
        if (Game.TrueLevelManager.currentLevel.getConfig().name == "-1" && !Game.TrueLevelManager.isEndlessLevel)
        {
            _specialWeaponsContainer.GetChild(0).gameObject.SetActive(value: false);
            if (!UnlockManager.isUnlocked(UnlockList.Unlock02))
            {
                _regularWeaponsContainer.GetChild(1).gameObject.SetActive(value: false);
            }
        }
        StartCoroutine(slideWeapon(_regularWeaponsContainer));
        StartCoroutine(slideWeapon(_specialWeaponsContainer));
    }

    public void resetModuleDisplay()
    {
        // Stops the display, drops queued messages and clears both flags, so the first-wave delay
        // and a new display can run again.
        if (_moduleStateDisplaying != null)
        {
            StopCoroutine(_moduleStateDisplaying);
        }
        if (modulesStatesToDisplay != null)
        {
            modulesStatesToDisplay.Clear();
        }
        if (_moduleNames != null)
        {
            _moduleNames.Clear();
        }
        isFirstWaveShown = false;
        isModuleDisplayingState = false;
    }

    public void displayModuleStates(string state, string moduleName)
    {
        if (modulesStatesToDisplay == null)
        {
            modulesStatesToDisplay = new Queue<string>();
        }
        if (_moduleNames == null)
        {
            _moduleNames = new Queue<string>();
        }
        modulesStatesToDisplay.Enqueue(state);
        _moduleNames.Enqueue(moduleName);
        if (!isModuleDisplayingState)
        {
            isModuleDisplayingState = true;
            // Calls the parameterless overload by name after 0.1 s; messages queued within that
            // delay are shown in the same run.
            Invoke("displayModuleStates", 0.1f);
        }
    }

    public void displayModuleStates()
    {
        if (_moduleStateDisplaying != null)
        {
            StopCoroutine(_moduleStateDisplaying);
        }
        // Set again here, as a refresh between the enqueue and this call clears it.
        isModuleDisplayingState = true;
        _moduleStateDisplaying = StartCoroutine(displaySingleModuleState());
    }

    private IEnumerator displaySingleModuleState()
    {
        while (modulesStatesToDisplay.Count > 0)
        {
            // Per message: the panel's Animator gets on, the icon is sized to its sprite then
            // forced 200 units wide with its aspect kept, and after 2 s the panel gets off,
            // followed by a 0.5 s gap.
            _moduleStatus.transform.parent.GetComponent<Animator>().SetTrigger("on");
            _moduleStatus.text = modulesStatesToDisplay.Dequeue();
            _moduleIcon.sprite = SpriteHolder.GetSprite(_moduleNames.Dequeue());
            _moduleIcon.SetNativeSize();
            _moduleIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, _moduleIcon.GetComponent<RectTransform>().sizeDelta.y);
            _moduleIcon.preserveAspect = true;
            yield return new WaitForSeconds(moduleStateDisplayDuration);
            _moduleStatus.transform.parent.GetComponent<Animator>().SetTrigger("off");
            yield return new WaitForSeconds(0.5f);
        }
        isModuleDisplayingState = false;
        // Only once per reset, and only for a level whose duration is -1, it waits
        // WAVE_MESSAGE_DELAY after the queue empties before ending.
        if (Game.TrueLevelManager.currentLevel != null && !isFirstWaveShown && Game.TrueLevelManager.currentLevel.getConfig().duration == -1)
        {
            isFirstWaveShown = true;
            yield return new WaitForSeconds(WAVE_MESSAGE_DELAY);
        }
    }

    public void UpdateHP()
    {
        if (base.gameObject.activeInHierarchy)
        {
            // The band comes from rounding the percentage up to tenths: 0.35 gives ceil(3.5) = 4,
            // index 3, fill 0.39; 0.01 gives index 0, fill 0.14; zero hp shows an empty bar.
            _hpBar.fillAmount = ((Game.playerBase.hp != 0) ? _hpBarSegments[Mathf.CeilToInt(Game.playerBase.hpPrecentage * 10f) - 1] : 0f);
            setFillColor(Game.playerBase.hpPrecentage);
            // While hp is within maxHp the pip text updates, the pip and shake start only if not
            // already running, and the pip timer restarts.
            if (Game.playerBase.hp <= Game.playerBase.maxHp.Value)
            {
                _hpDropText.text = Game.playerBase.hp.ToString();
                if (_coroutineShow == null)
                {
                    _coroutineShow = StartCoroutine(showHpDrop());
                }
                if (_shakeTheDropCoroutine == null)
                {
                    _shakeTheDropCoroutine = StartCoroutine(shakeTheDrop());
                }
                _pipTimer = MAX_PIP_TIMER;
            }
        }
    }

    private void setFillColor(float percentage)
    {
        // Bands: up to 0.2 red, up to 0.4 orange, up to 0.6 yellow-green, above that green; pip
        // and bar share the colour, and these three-argument colours set alpha to 1.
        if (percentage <= HP_FILL_PERIOD)
        {
            _hpDrop.color = _hpBar.color = new Color(1f, 0f, 0.004f);
        }
        else if (percentage <= 0.4f)
        {
            _hpDrop.color = _hpBar.color = new Color(0.93f, 0.5f, 0.004f);
        }
        else
        {
            _hpDrop.color = _hpBar.color = ((percentage <= 0.6f) ? new Color(0.85f, 1f, 0f) : new Color(0.255f, 1f, 0f));
        }
    }

    public void resetHpBar()
    {
        if (base.gameObject.activeInHierarchy)
        {
            // Handles and the module displaying flag are cleared before StopAllCoroutines so the
            // pip, shake, alarm and module messages can start again after the refill.
            _coroutineShow = null;
            _shakeTheDropCoroutine = null;
            _criticalHP = null;
            isModuleDisplayingState = false;
            StopAllCoroutines();
            _hpDrop.gameObject.SetActive(value: false);
            _hpDrop.color = _hpBar.color = new Color(0.255f, 1f, 0f);
            _hpDropText.text = Game.playerBase.hp.ToString();
            StartCoroutine(fillHpBar());
        }
    }

    public void switchCriticalHPAlarm()
    {
        if (base.gameObject.activeInHierarchy)
        {
            // Starts the blink when hp is 20 or below and stops it above; repeated calls in either
            // state start or stop nothing more.
            if (Game.playerBase.hp <= CRITICAL_HP)
            {
                if (_criticalHP == null)
                {
                    _criticalHP = StartCoroutine(criticalHPAlarm());
                }
            }
            else if (_criticalHP != null)
            {
                StopCoroutine(_criticalHP);
                _criticalHP = null;
            }
        }
    }

    private IEnumerator showHpDrop()
    {
        _hpDrop.gameObject.SetActive(value: true);
        _pipTimer = MAX_PIP_TIMER;
        while (_pipTimer > 0f)
        {
            _pipTimer -= Time.deltaTime;
            yield return null;
        }
        _hpDrop.gameObject.SetActive(value: false);
        _coroutineShow = null;
    }

    private IEnumerator shakeTheDrop()
    {
        // Scale follows the shaker curve over 0.25 s, with time normalised by SHAKER_TIME.
        _hpDrop.transform.localScale = Vector3.one;
        float t = 0f;
        while (t < SHAKER_TIME)
        {
            t += Time.deltaTime;
            _hpDrop.transform.localScale = Vector3.one * _shakerCurve.Evaluate(t / SHAKER_TIME);
            yield return null;
        }
        _shakeTheDropCoroutine = null;
    }

    private IEnumerator fillHpBar()
    {
        // Steps up to the band UpdateHP would show: 0.35 gives (int)3.5 = 3, plus 1 because it is
        // below full, so 4 steps ending on 0.39; full HP gives 10 steps, 2 s in all.
        int fillEdge = (int)(Game.playerBase.hpPrecentage * (float)_hpBarSegments.Length);
        if (Game.playerBase.hpPrecentage < 1f)
        {
            fillEdge++;
        }
        for (int i = 0; i < fillEdge; i++)
        {
            // Step i takes the colour for i/10, so the bar passes through the colour bands as it
            // fills.
            setFillColor((float)i / (float)_hpBarSegments.Length);
            _hpBar.fillAmount = _hpBarSegments[i];
            yield return new WaitForSeconds(HP_FILL_PERIOD);
        }
        if (_coroutineShow == null)
        {
            _coroutineShow = StartCoroutine(showHpDrop());
        }
        if (_shakeTheDropCoroutine == null)
        {
            _shakeTheDropCoroutine = StartCoroutine(shakeTheDrop());
        }
        if (OnDropShaked != null)
        {
            OnDropShaked();
        }
    }

    private IEnumerator criticalHPAlarm()
    {
        // Loops until switchCriticalHPAlarm or StopAllCoroutines stops it: t runs from 0 to just
        // past 1 and wraps, and each frame the bar's alpha comes from the alarm curve with its
        // colour kept.
        float t = 0f;
        while (true)
        {
            if (t <= 1f)
            {
                t += Time.deltaTime;
            }
            else
            {
                t = 0f;
            }
            _hpBar.color = new Vector4(_hpBar.color.r, _hpBar.color.g, _hpBar.color.b, criticalHpAlarmCurve.Evaluate(t));
            yield return null;
        }
    }
}
