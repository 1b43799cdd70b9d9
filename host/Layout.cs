// The start's window layouts: the parts of windows and of their prefabs that the code reaches
// through other objects (a component on the same object, a parent panel, a child by index).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A child of parent named after owner's field, carrying T, set into the field.</summary>
    private static T Part<T>(Component owner, string field, Transform parent) where T : Component
    {
        // The child's name is the same string as the owner's field, so Display paths and click
        // commands use the field name, as "_okButton".
        var part = Add<T>(field, parent);
        Set(owner, field, part);
        return part;
    }

    /// <summary>A child object named after owner's field, set into the field.</summary>
    private static GameObject PartObject(Component owner, string field, Transform parent, bool active = true)
    {
        // The active flag lets a part start hidden, for code that shows it later.
        GameObject part = Obj(field, parent, active);
        Set(owner, field, part);
        return part;
    }

    /// <summary>A part inside a panel of its own, for code that shows or hides its parent.</summary>
    private static T PanelPart<T>(Component owner, string field, Transform parent) where T : Component
    {
        // The part sits one level deeper, under an object named field + " panel": the HUD's
        // "_wave" ends up at "_wave panel/_wave". Callers that go through transform.parent reach
        // that panel object.
        return Part<T>(owner, field, Obj(field + " panel", parent).transform);
    }

    private static void LayOutWindows(WindowManager ui)
    {
        LayOutHud(ui.hud);

        // The tutorials' steps: each is a tap that moves the tutorial on, with its tooltip.
        var tutorial = ui.tutorial;
        // Seven inactive state objects, "state 0" to "state 6". A tap on any of them calls
        // onSkipClick.
        GameObject[] states = States(tutorial, 7, tutorial.onSkipClick);
        // Tooltip i goes into state i + 1, so tooltip1 is in state 2 and tooltip4 in state 5.
        // State 4 holds both tooltip3 and the shoot button, and state 6 holds the last tooltip.
        for (int i = 1; i <= 4; i++) Part<Text>(tutorial, "tooltip" + i, states[i + 1].transform);
        Text lastTooltip = Part<Text>(tutorial, "_lastTooltip", states[6].transform);
        Part<Button>(tutorial, "_shootButton", states[4].transform);
        // The Animator and the CanvasGroup go on the tooltip's own object, not on its state.
        lastTooltip.gameObject.AddComponent<Animator>();
        lastTooltip.gameObject.AddComponent<CanvasGroup>();

        // The freezer tutorial's shoot button is part of its first state, the one that asks for the shot.
        Part<Button>(ui.freezerTutorial, "_shootButton", States(ui.freezerTutorial, 5, ui.freezerTutorial.onSkipClick)[0].transform);

        // The story image template carries an Animator on its root and an Image in a child named
        // "image".
        GameObject storyImage = Template("storyImagePrefab");
        storyImage.AddComponent<Animator>();
        Add<Image>("image", storyImage.transform);
        Set(ui.plot, "storyImagePrefab", storyImage);

        // The rank popup's field takes the button's GameObject, not the Button.
        Set(ui.rankPopup, "closeButton", Add<Button>("closeButton", ui.rankPopup.content.transform).gameObject);

        var victory = ui.victoryPopup;
        // The reward icon template has UIPanelReward on its root and a Shadow child, and the
        // victory popup keeps it as a GameObject.
        GameObject rewardIcon = Template("rewardIconPrefab");
        rewardIcon.AddComponent<UIPanelReward>();
        Add<Shadow>("shadow", rewardIcon.transform);
        Set(victory, "rewardIconPrefab", rewardIcon);
        Set(victory, "levelInfoImageHolder", Add<HorizontalLayoutGroup>("levelInfoImageHolder", victory.content.transform).transform);
        Set(victory, "levelInfoQuestHolder", Add<VerticalLayoutGroup>("levelInfoQuestHolder", victory.content.transform).transform);
        // Three star objects, "star 1" to "star 3", start inactive and are stored as a list.
        Set(victory, "winStars", Enumerable.Range(1, 3).Select(i => Obj("star " + i, victory.content.transform, false)).ToList());
        // OK and Replay come at the end of the victory sequence.
        Part<Button>(victory, "_okButton", victory.content.transform).gameObject.SetActive(false);
        Part<Button>(victory, "_replayButton", victory.content.transform).gameObject.SetActive(false);

        // The three level-info popups get the same layout, each with its own quest holder and its
        // own enemy image template; the endless one gets more parts below.
        foreach (UIWindowLevelInfo info in new UIWindowLevelInfo[] { ui.popupLevelInfo, ui.popupTimedLevelInfo, ui.popupEndlessLevelInfo })
        {
            Set(info, "levelInfoQuestHolder", Add<VerticalLayoutGroup>("levelInfoQuestHolder", info.content.transform).transform);
            GameObject enemyImage = Template("levelInfoImagePrefab");
            enemyImage.AddComponent<Image>();
            Set(info, "levelInfoImagePrefab", enemyImage);
        }
        var endless = ui.popupEndlessLevelInfo;
        // PartObject returns the holder's GameObject, whose transform becomes the parent of the
        // header Text.
        Part<Text>(endless, "header", PartObject(endless, "headerHolder", endless.content.transform).transform);
        GameObject finish = PartObject(endless, "finishScreen", endless.content.transform);
        // The four result Texts sit under finishScreen, each named after its field.
        foreach (string field in new[] { "waves", "score", "rewards", "enemiesKilled" }) Part<Text>(endless, field, finish.transform);

        var ranks = ui.ranksPopup;
        Set(ranks, "ranksHolder", Add<HorizontalLayoutGroup>("ranksHolder", ranks.content.transform).transform);
        GameObject rankTemplate = Template("rankPrefab");
        // UIRank goes on the template's root. starsAmount sits in its own panel, and
        // transform.parent reaches that panel, which gets the HorizontalLayoutGroup.
        PanelPart<Text>(rankTemplate.AddComponent<UIRank>(), "starsAmount", rankTemplate.transform).transform.parent.gameObject.AddComponent<HorizontalLayoutGroup>();
        Set(ranks, "rankPrefab", rankTemplate);

        // As with the rank template, the layout group goes on the panel that holds the ammo text.
        PanelPart<Text>(ui.armoryUpgrade, "ammo", ui.armoryUpgrade.content.transform).transform.parent.gameObject.AddComponent<HorizontalLayoutGroup>();

        // Each entry gives the resources window's field, then the weapon type and the unlock
        // stored into that element.
        var ammo = new[] { ("_basicRocket", WeaponType.Rocket0, UnlockList.Unlock01), ("_freezerRocket", WeaponType.Rocket1, UnlockList.Unlock02),
            ("_heavyRocket", WeaponType.Rocket2, UnlockList.Unlock03), ("_emp", WeaponType.EMP, UnlockList.Unlock04) };
        foreach (var (field, weapon, unlock) in ammo)
        {
            var element = Part<UIShopWeaponAmmo>(ui.resources, field, ui.resources.content.transform);
            Set(element, "weapon", weapon);
            Set(element, "unlock", unlock);
        }

        // Three tab toggles named "_base", "_rockets" and "_special", in one group.
        Tabs(ui.armory, "_base", "_rockets", "_special");
        foreach (string tab in new[] { "_base", "_rockets", "_special" })
        {
            var view = Part<ScrollRect>(ui.armory, tab + "View", ui.armory.content.transform);
            // The views are "_baseView", "_rocketsView" and "_specialView". The rockets container
            // is named "_rocketContainer" (singular); the others are "_baseContainer" and
            // "_specialContainer".
            Part<Transform>(ui.armory, tab == "_rockets" ? "_rocketContainer" : tab + "Container", view.transform);
        }

        GameObject card = Template("_cardPrefab");
        card.AddComponent<Animator>();
        // The armory's field takes the UIArmoryCard component, unlike rewardIconPrefab, which
        // takes a GameObject.
        Set(ui.armory, "_cardPrefab", card.AddComponent<UIArmoryCard>());

        GameObject row = Template("_modificatorPrefab");
        var modificator = row.AddComponent<UIModificator>();
        // Three Images, "square 1" to "square 3", are children of the row and go into the
        // modificator's _squares list.
        Set(modificator, "_squares", Enumerable.Range(1, 3).Select(i => Add<Image>("square " + i, row.transform)).ToList());
        Set(ui.armoryUpgrade, "_modificatorPrefab", modificator);

        PanelPart<Text>(ui.losePopup, "refillAmmo", ui.losePopup.content.transform);
        // The debug text's panel starts inactive, so Display.Print never lists the text.
        PanelPart<Text>(ui.main, "_debugText", ui.main.content.transform).transform.parent.gameObject.SetActive(false);

        // The language toggles are named after their language codes.
        var languages = Add<ToggleGroup>("languages", ui.settings.content.transform);
        // Each pair gives the settings field and the language code. The toggle object is named by
        // the code, so it is clicked as "en" or "de".
        foreach (var (field, code) in new[] { ("enLanguage", "en"), ("deLanguage", "de") })
        {
            var toggle = Add<Toggle>(code, languages.transform);
            // The group is set before isOn, so the group sees the one toggle that is on.
            toggle.group = languages;
            // Only "en" starts on.
            toggle.isOn = code == "en";
            Set(ui.settings, field, toggle);
        }

        // The map and the shop have their own layouts below.
        LayOutMap(ui.map);
        LayOutShop(ui.shop);
    }

    private static void LayOutHud(HUD hud)
    {
        Transform content = hud.content.transform;
        PanelPart<Text>(hud, "_wave", content);
        PanelPart<Text>(hud, "_timeLeftText", content);
        // The final countdown starts inactive and holds a "seconds" Text that is not stored in any
        // field.
        Add<Text>("seconds", PartObject(hud, "_finalCountdown", content, false).transform);

        // The landscape panel is a UIHUDLayout. The containers, the status and the low-ammo object
        // below are set on the layout, not on the HUD.
        var layout = Part<UIHUDLayout>(hud, "_landscapePanel", content);
        Transform panel = layout.transform;
        PanelPart<Transform>(layout, "_regularWeaponsContainer", panel);
        PanelPart<Transform>(layout, "_specialWeaponsContainer", panel);
        // The Animator goes on the module status panel, not on its text.
        PanelPart<Text>(layout, "_moduleStatus", panel).transform.parent.gameObject.AddComponent<Animator>();
        PartObject(layout, "_lowAmmo", panel, false);

        GameObject slot = Template("weapon slot");
        var weaponSlot = slot.AddComponent<UIWeaponSlot>();
        // The slot's Toggle sits on the template's root, beside UIWeaponSlot.
        Set(weaponSlot, "toggle", slot.AddComponent<Toggle>());
        PanelPart<Text>(weaponSlot, "hintText", slot.transform);
        Set(layout, "_slotPrefab", weaponSlot);

        // The tower's HP bar is part of the HUD.
        PlayerBase playerBase = _playerBase;
        // These fields are assigned directly, not through Set. The bar, the drop image and the
        // drop text become children of the landscape panel.
        playerBase._hpBar = Add<Image>("hp bar", panel);
        playerBase._hpDrop = Add<Image>("hp drop", panel);
        playerBase._hpDropText = Add<Text>("hp drop text", panel);
    }

    private static GameObject[] States(UIWindow window, int count, UnityEngine.Events.UnityAction onTap)
    {
        // The states are inactive children "state 0" onward under the window's content, in index
        // order.
        GameObject[] states = Enumerable.Range(0, count).Select(i => Obj("state " + i, window.content.transform, false)).ToArray();
        foreach (GameObject state in states) state.AddComponent<Button>().onClick.AddListener(onTap);
        // The array is stored into the window's _states and also returned, so callers can place
        // parts into a state by index.
        Set(window, "_states", states);
        return states;
    }

    /// <summary>The lives panel: a holder with an image for each of the five hearts (child i is
    /// heart i), then the button that opens the refill popup.</summary>
    private static UILivesPanel LivesPanel(Transform parent)
    {
        var panel = Add<UILivesPanel>("livesPanel", parent);
        // Each heart Image is named "heart" inside its own holder "heart i". Display's lives count
        // looks for that name and a full fillAmount.
        Set(panel, "_lives", Enumerable.Range(1, 5).Select(i => Add<Image>("heart", Obj("heart " + i, panel.transform).transform)).ToArray());
        // The five 3D hearts are plain objects that come after the five holders.
        Set(panel, "_lives3D", Enumerable.Range(1, 5).Select(i => Obj("heart 3D " + i, panel.transform)).ToArray());
        GameObject heartUp = Template("heartUp");
        Add<ParticleSystem>("sparkles", heartUp.transform);
        Set(panel, "heartUp", heartUp);
        // The refill button comes last and is not stored in any field.
        Add<Button>("refill", panel.transform);
        return panel;
    }

    private static void LayOutMap(UIWindowMap map)
    {
        // UIButtonLevel and its Button share the template's root object.
        GameObject button = Template("level");
        var levelButton = button.AddComponent<UIButtonLevel>();
        Set(levelButton, "_button", button.AddComponent<Button>());
        GameObject starsHolder = PartObject(levelButton, "starsHolder", button.transform, false);
        // The holder and its three stars start inactive. Display prints a stars line only when at
        // least one star is active.
        Set(levelButton, "stars", Enumerable.Range(1, 3).Select(i => Obj("star " + i, starsHolder.transform, false)).ToArray());
        Set(map, "_levelPrefab", levelButton);

        var frame = Part<UICurrentLevel>(map, "_currentLevelFrame", map.content.transform);
        Add<Image>("frame", frame.transform);
        // The fade curve falls from 1 to 0 between times 0 and 0.5, and the reveal curve rises
        // from 0 to 1 over the same span.
        Set(frame, "fadeCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0f)));
        Set(frame, "revealCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f)));
    }

    /// <summary>Tab toggles of one window, of which one is on at a time.</summary>
    private static void Tabs(UIWindow window, params string[] fields)
    {
        var group = Add<ToggleGroup>("tabs", window.content.transform);
        // Each toggle is a Part named after its field and joins the group object named "tabs".
        foreach (string field in fields) Part<Toggle>(window, field, group.transform).group = group;
    }

    private static void LayOutShop(UIWindowShop shop)
    {
        Tabs(shop, "_rockets", "_coins", "_specials");
        // The weapons container sits in the rockets tab's scroll view, which stays active.
        Part<Transform>(shop, "_weaponsContainer", Part<ScrollRect>(shop, "_rocketsTab", shop.content.transform).transform);
        // One tab view is shown at a time; the shop switches them with its tabs.
        Part<Transform>(shop, "_coinsContainer", Part<ScrollRect>(shop, "_coinsTab", shop.content.transform).transform).parent.gameObject.SetActive(false);
        // The specials tab view starts hidden along with the coins view.
        Part<ScrollRect>(shop, "_specialsTab", shop.content.transform).gameObject.SetActive(false);

        // Three card templates, each named after its field, with UIShopCard and an Animator stored
        // in the card's _animator.
        foreach (string field in new[] { "_cardWeaponPrefab", "_cardGearsPrefab", "_cardCoinsPrefab" })
        {
            GameObject card = Template(field);
            var shopCard = card.AddComponent<UIShopCard>();
            Set(shopCard, "_animator", card.AddComponent<Animator>());
            Set(shop, field, shopCard);
        }
    }
}
