/*
 * Builds the armory screen from weapon configs and keeps its tabs, card animations and unlock
 * highlighters in step. When game data loads, it creates one card per config, sorted by unlocking
 * level: regular weapons go to the rocket container, specials to the special container and modules
 * to the base container. Three toggles pick which scroll view is active. A view that goes from
 * hidden to shown replays the "show" trigger on its cards. Refresh updates every card, counts
 * cards in the Available state per category, switches the four highlighters and stores the total
 * in unclockCount.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowArmory : UIWindow
{
    [SerializeField]
    private Transform _baseContainer;
    [SerializeField]
    private Transform _rocketContainer;
    [SerializeField]
    private Transform _specialContainer;
    [SerializeField]
    private UIArmoryCard _cardPrefab;
    [SerializeField]
    private Toggle _base;
    [SerializeField]
    private Toggle _rockets;
    public Toggle rockets
    {
        get
        {
            return this._rockets;
        }
    }
    [SerializeField]
    private Toggle _special;
    [SerializeField]
    private ScrollRect _baseView;
    [SerializeField]
    private ScrollRect _rocketsView;
    [SerializeField]
    private ScrollRect _specialView;
    [SerializeField]
    private ArmoryHighlighter _armoryHighlighter;
    [SerializeField]
    private ArmoryHighlighter _modulesHighlighter;
    [SerializeField]
    private ArmoryHighlighter _rocketsHighlighter;
    [SerializeField]
    private ArmoryHighlighter _specialsHighlighter;
    [SerializeField]
    private SlotConfigurator _slotConfigurator;
    /// <summary>
    /// Total number of cards in the Available state across all three categories, recomputed on each
    /// Refresh.
    /// </summary>
    public int unclockCount { get; private set; }

    /// <summary>
    /// Handle of the running reveal coroutine, kept so a new reveal can stop the previous one.
    /// </summary>
    private Coroutine revealCardsCoroutine;

    /// <summary>
    /// Holds every card created. The three lists below split the same instances by category for the
    /// per-tab counts in Refresh.
    /// </summary>
    private List<UIArmoryCard> _uiArmoryCards = new List<UIArmoryCard>();
    private List<UIArmoryCard> _regularCards = new List<UIArmoryCard>();
    private List<UIArmoryCard> _modulesCards = new List<UIArmoryCard>();
    private List<UIArmoryCard> _specialsCards = new List<UIArmoryCard>();

    public Transform rocketContainer
    {
        get
        {
            return _rocketContainer;
        }
    }

    public SlotConfigurator slotConfigurator
    {
        get
        {
            return _slotConfigurator;
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        this._base.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.OnBaseSelected));
        this._rockets.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.OnRocketsSelected));
        this._special.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.OnSpecialSelected));
        // Cards are built only when DataLoaded fires after this subscription.
        Game.DataLoaded += OnDataLoaded;

        // Overwrites the inspector value with the main UI's highlighter, so the total-unlock
        // indicator that Refresh switches is the one on the main screen.
        _armoryHighlighter = Game.ui.main.armoryHighlighter;
    }

    private void OnDataLoaded()
    {
        // Cards are built once; a later DataLoaded leaves the existing cards in place instead of
        // adding a second set.
        if (_uiArmoryCards.Count != 0) return;

        UIArmoryCard newArmoryCard;
        // Sorting by unlockingLevel fixes the child order in each container, which is also the
        // order revealCards collects their animators.
        var rocketsConfigs = Config<WeaponsConfig>.instance.regular.OrderBy(x => x.unlockingLevel).ToList();
        var specialConfigs = Config<WeaponsConfig>.instance.special.OrderBy(x => x.unlockingLevel).ToList();
        var modulesConfigs = Config<WeaponsConfig>.instance.modular.OrderBy(x => x.unlockingLevel).ToList();

        foreach (var rocketConfig in rocketsConfigs)
        {
            newArmoryCard = Instantiate(_cardPrefab, _rocketContainer, false);
            newArmoryCard.Init(rocketConfig);
            _uiArmoryCards.Add(newArmoryCard);
            _regularCards.Add(newArmoryCard);
        }

        for (int i = 0; i < specialConfigs.Count - 1; i++)
        {
            WeaponConfig specialConfig = specialConfigs[i];
            newArmoryCard = Instantiate(_cardPrefab, _specialContainer, false);
            newArmoryCard.Init(specialConfig);
            _uiArmoryCards.Add(newArmoryCard);
            _specialsCards.Add(newArmoryCard);
        }

        foreach (var moduleConfig in modulesConfigs)
        {
            newArmoryCard = Instantiate(_cardPrefab, _baseContainer, false);
            newArmoryCard.Init(moduleConfig);
            _uiArmoryCards.Add(newArmoryCard);
            _modulesCards.Add(newArmoryCard);
        }

        // Refresh runs first so card states and highlighters are set, then the rockets tab is made
        // the visible one and the other two views are deactivated.
        Refresh();
        OnRocketsSelected(true);
    }

    protected override void OnShowing()
    {
        base.OnShowing();

        Game.ui.resources.Show();
        Game.ui.resources.switchHearsPanel(true);

        // Animates the container of the selected tab: base if its toggle is on, else rockets if
        // on, otherwise special.
        if (_base.isOn)
        {
            revealCards(_baseContainer);
        }
        else
        {
            revealCards(_rockets.isOn ? _rocketContainer : _specialContainer);
        }
        Refresh();
    }

    private void OnBaseSelected(bool selected)
    {
        if (selected)
        {
            HideWindowsExceptOne(_baseView.gameObject);
        }
    }

    private void OnRocketsSelected(bool selected)
    {
        if (selected)
        {
            HideWindowsExceptOne(_rocketsView.gameObject);
        }
    }

    private void OnSpecialSelected(bool selected)
    {
        if (selected)
        {
            HideWindowsExceptOne(_specialView.gameObject);
        }
    }

    /// <summary>
    /// Deactivates the two views that are not the target. For the target, the reveal plays only if
    /// it was inactive, so picking an already visible tab does not restart the animation.
    /// activeSelf is read before the SetActive(true) below, which is why activation comes last.
    /// </summary>
    private void HideWindowsExceptOne(GameObject targetView)
    {
        if (targetView != _baseView.gameObject)
        {
            _baseView.gameObject.SetActive(false);
        }
        else if (!_baseView.gameObject.activeSelf)
        {
            revealCards(_baseContainer);
        }

        if (targetView != _rocketsView.gameObject)
        {
            _rocketsView.gameObject.SetActive(false);
        }
        else if (!_rocketsView.gameObject.activeSelf)
        {
            revealCards(_rocketContainer);
        }

        if (targetView != _specialView.gameObject)
        {
            _specialView.gameObject.SetActive(false);
        }
        else if (!_specialView.gameObject.activeSelf)
        {
            revealCards(_specialContainer);
        }
        targetView.SetActive(true);
    }

    public void SetMapMode(bool isPortrait)
    {
        UpdateOffset(_baseView, isPortrait);
        UpdateOffset(_rocketsView, isPortrait);
        UpdateOffset(_specialView, isPortrait);
    }

    /// <summary>
    /// offsetMin.y is the bottom inset of the scroll view's rect: portrait raises the bottom edge
    /// by 230 units, landscape puts it back to 0. The x inset is left as it was.
    /// </summary>
    private void UpdateOffset(ScrollRect scrollRect, bool isPortrait)
    {
        RectTransform rect = scrollRect.GetComponent<RectTransform>();
        Vector2 v = rect.offsetMin;
        v.y = isPortrait ? 230 : 0;
        rect.offsetMin = v;
    }

    public void Refresh()
    {
        foreach (UIArmoryCard armoryCard in _uiArmoryCards)
        {
            armoryCard.Refresh();
        }

        Game.UpdateResources();
        Game.ui.resources.Refresh();

        // Counts run after every card's Refresh so the cardState values are current.
        var availableModulesCount = _modulesCards.Count(x => x.cardState == CardState.Available);
        var availableRocketsCount = _regularCards.Count(x => x.cardState == CardState.Available);
        var availableSpecialsCount = _specialsCards.Count(x => x.cardState == CardState.Available);

        _modulesHighlighter.Switch(availableModulesCount != 0);
        _rocketsHighlighter.Switch(availableRocketsCount != 0);
        _specialsHighlighter.Switch(availableSpecialsCount != 0);
        // Example: 2 available modules, 0 rockets, 1 special switch the modules and specials
        // highlighters on and rockets off, and give unclockCount 3, which turns the armory
        // highlighter on.
        unclockCount = availableModulesCount + availableRocketsCount + availableSpecialsCount;

        _armoryHighlighter.Switch(unclockCount != 0);
    }

    protected override void OnHiding()
    {
        base.OnHiding();
        // The hearts panel stays shown while the shop window is visible.
        if (!Game.ui.shop.isVisible)
        {
            Game.ui.resources.switchHearsPanel(false);
        }
    }

    /// <summary>
    /// Gathers the Animator of each direct child in child order, then replaces any running reveal
    /// with a new one.
    /// </summary>
    private void revealCards(Transform cardsHolder)
    {
        var animators = new List<Animator>();
        for (int i = 0; i < cardsHolder.childCount; i++)
        {
            animators.Add(cardsHolder.GetChild(i).GetComponent<Animator>());
        }
        
        if (revealCardsCoroutine != null)
        {
            StopCoroutine(revealCardsCoroutine);
        }
        revealCardsCoroutine = StartCoroutine(animateCards(animators));
    }

    /// <summary>
    /// Sets the "show" trigger on all cards in the same frame, with no stagger, then ends after
    /// waiting for the end of that frame.
    /// </summary>
    private IEnumerator animateCards(List<Animator> animators)
    {
        for (int i = 0; i < animators.Count; i++)
        {
            animators[i].SetTrigger("show");
        }
        yield return new WaitForEndOfFrame();
    }
}
