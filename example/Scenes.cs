/*
 * Builds each scene's objects in code and registers the three builders under the names that scenes
 * are loaded by. MainMenu and Dungeon call Assets.Load first. They then wire components to one
 * another, either directly or through Set, which takes the field name as a string; Final uses no
 * Assets members. Dungeon depends on creation order: GameSystems comes before the HUD, and the
 * battle systems come after the battle UI. GameLifetimeScope is created first but gets its
 * eighteen references last, once every object it needs exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using InheritanceTooltipTrigger = UI.GameOverview.InheritanceTooltipTrigger;
using static Make;

// The game's scenes, as their scene files would hold them: objects, components, fields.
public static class Scenes
{
    /// <summary>
    /// These keys must match the strings passed to SceneManager.LoadScene, such as "MainMenu" in
    /// Program.cs.
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterBuilder("MainMenu", MainMenu);
        SceneManager.RegisterBuilder("Dungeon", Dungeon);
        SceneManager.RegisterBuilder("Final", Final);
    }

    // ── MainMenu ────────────────────────────────────────────────────────────
    static void MainMenu()
    {
        // The cards and weapons are not used here, but Load also builds the sounds and the hero
        // controller this scene assigns.
        Assets.Load();

        // Синглтоны, живущие между сценами (копии при повторной загрузке меню уничтожают себя)
        Obj("CurrencyStorage").AddComponent<CurrencyStorage>();
        Obj("InheritanceStorage").AddComponent<InheritanceStorage>();
        Obj("WeaponUpgradeTracker").AddComponent<WeaponUpgradeTracker>();
        var uiAudio = Obj("UIAudioManager").AddComponent<UIAudioManager>();
        uiAudio.hoverClip = Assets.Hover;
        uiAudio.clickClip = Assets.Click;

        // The camera has default rotation and faces +z. The hero at (0,1,5) sits on the camera's
        // forward axis, which is why a click at the screen centre reaches it.
        GameObject cam = Obj("Main Camera", null, new Vector3(0f, 1f, 0f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        // Герой с пасхалкой: клик по нему (mouseclick 960 540) запускает клип EasterEgg
        GameObject hero = Obj("Hero", null, new Vector3(0f, 1f, 5f), 180f);
        // The third argument is false here, while the trigger zones in Dungeon pass true. The
        // hero's 1×2×1 box is the collider a click is meant to hit.
        Box(hero, new Vector3(1f, 2f, 1f), false);
        var heroAnimator = Obj("HeroModel", hero.transform).AddComponent<Animator>();
        heroAnimator.runtimeAnimatorController = Assets.Hero;
        // The easter egg drives the Animator on the HeroModel child, which holds the single
        // EasterEgg clip, not an Animator on the hero itself.
        Set(hero.AddComponent<HeroEasterEgg>(), "animator", heroAnimator);

        Transform c = NewCanvas("MainMenuCanvas").transform;
        GameObject play = MenuButton("Play", c, "Играть");
        play.AddComponent<PlayButton>();
        play.AddComponent<UIOutline>();
        // Continue and Quit get behaviour components right away. Settings gets its SettingsButton
        // only after the panel it opens exists.
        MenuButton("Continue", c, "Продолжить").AddComponent<ContinueButton>();
        GameObject settings = MenuButton("Settings", c, "Настройки");
        MenuButton("Quit", c, "Выход").AddComponent<QuitButton>();

        // Both sliders and the mixer live on this panel. It is switched off right after setup, and
        // only SettingsButton holds a reference to show it.
        GameObject panel = NewRect("SettingsPanel", c);
        var menu = panel.AddComponent<SettingsMenu>();
        menu.masterVolumeSlider = NewSlider("MasterVolume", panel.transform, 1f, 1f);
        menu.musicVolumeSlider = NewSlider("MusicVolume", panel.transform, 1f, 1f);
        menu.mixer = Assets.Mixer;
        panel.SetActive(false);
        settings.AddComponent<SettingsButton>().settingsPanel = panel;

        GameObject wheel = NewImage("Wheel", c);
        wheel.AddComponent<WheelRotator>();
        // Set stores a Text made on the same FPS object into the counter's label field.
        GameObject fps = NewRect("FPS", c);
        Set(fps.AddComponent<FPSCounter>(), "label", fps.AddComponent<Text>());
    }

    /// <summary>
    /// Every menu button gets a UIAudioTrigger. The UIAudioManager made above holds the hover and
    /// click clips.
    /// </summary>
    static GameObject MenuButton(string name, Transform parent, string label)
    {
        GameObject go = NewButton(name, parent, label).gameObject;
        go.AddComponent<UIAudioTrigger>();
        return go;
    }

    // ── Dungeon ─────────────────────────────────────────────────────────────
    // Путь по +z от (0,0,0): сундук навыка z=4, сундук с ключом z=10, дверь z=16,
    // бой со скелетом z=22, бой с драконом z=32, финал z=42.
    static void Dungeon()
    {
        Assets.Load();
        // Gets its eighteen references from the dictionary at the end of this method, after all of
        // those objects exist.
        var scope = Obj("GameLifetimeScope").AddComponent<GameLifetimeScope>();

        // The camera starts 5 units behind and 3 above the origin, pitched 20° down. BattleCamera
        // and CameraShaker share its object and are both handed on later.
        GameObject camGo = Obj("Main Camera", null, new Vector3(0f, 3f, -5f));
        camGo.tag = "MainCamera";
        camGo.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
        camGo.AddComponent<Camera>();
        var battleCamera = camGo.AddComponent<BattleCamera>();
        var shaker = camGo.AddComponent<CameraShaker>();

        // Игрок
        GameObject playerGo = Obj("Player", null, Vector3.zero);
        playerGo.tag = "Player";
        // A capsule centred at y=1 with height 2 spans y=0 to y=2, so the player's transform sits
        // at its feet on the floor.
        var cc = playerGo.AddComponent<CharacterController>();
        cc.center = new Vector3(0f, 1f, 0f);
        cc.height = 2f;
        cc.radius = 0.5f;
        var controller = playerGo.AddComponent<ThirdPersonController>();
        var player = playerGo.AddComponent<PlayerBattleEntity>();
        // The Sword is the starting weapon. WeaponSelectMenuUI, given this same player, offers
        // Sword and Axe.
        player.weapon = Assets.Sword;
        playerGo.AddComponent<HitReactionHandler>();
        GameObject model = Obj("PlayerModel", playerGo.transform);
        model.AddComponent<Animator>().runtimeAnimatorController = Assets.PlayerDefault;
        // Both weapon models are children of PlayerModel and are passed to the two weapon-select
        // options as the models to show.
        GameObject swordModel = Obj("SwordModel", model.transform);
        GameObject axeModel = Obj("AxeModel", model.transform);
        // SpawnPoint sits at the origin, where the player starts, and only WorldResetter is
        // pointed at it.
        Transform spawn = Obj("SpawnPoint", null, Vector3.zero).transform;

        // Раньше HUD: Esc при открытой лечилке сначала видит GameSaveManager (порядок Update как в сцене)
        GameObject game = Obj("GameSystems");
        var resetter = game.AddComponent<WorldResetter>();
        resetter.spawnPoint = spawn;
        resetter.player = player;
        resetter.controller = controller;
        // The save manager is given the skill database and the same player, controller and
        // resetter as the world resetter above.
        var save = game.AddComponent<GameSaveManager>();
        save.skillDatabase = Assets.SkillDatabase;
        save.player = player;
        save.controller = controller;
        save.worldResetter = resetter;
        var skills = game.AddComponent<SkillManager>();

        // Сундуки и дверь (подсказки — world-space канвасы на них)
        var skillChest = Chest<ChestInteractable>("SkillChest", 4f, "[E] Открыть");
        // These are three candidate skills by asset name: the active PowerStrike and the passives
        // Vampirism and Thorns.
        Set(skillChest, "possibleSkills", new List<SkillData>
            { Assets.Skill("PowerStrike"), Assets.Skill("Vampirism"), Assets.Skill("Thorns") });
        Chest<ChestKeyInteractable>("KeyChest", 10f, "[E] Взять ключ");
        // The door sits at x=2 like the chests. It holds two separate hint canvases, the second
        // reading that a key is needed.
        GameObject doorGo = Obj("Door", null, new Vector3(2f, 0f, 16f));
        var door = doorGo.AddComponent<DoorInteractable>();
        Set(door, "hintCanvas", NewHint("DoorHint", doorGo.transform, "[E] Открыть"));
        Set(door, "noKeyHintCanvas", NewHint("DoorNoKeyHint", doorGo.transform, "Нужен ключ"));
        Set(door, "doorTransform", Obj("DoorLeaf", doorGo.transform, new Vector3(2f, 0f, 16f)).transform);

        // Зоны боя
        BattleZoneWith<EnemyBattleEntity>("Skeleton", 22f, Assets.SkeletonBlade, Assets.EnemyBattle);
        // The dragon zone sits at z=32 with the 200 HP DragonClaws and the DragonBattle clips. Its
        // entity is kept to reach its model.
        var dragon = BattleZoneWith<DragonBattleEntity>("Dragon", 32f, Assets.DragonClaws, Assets.DragonBattle);
        // The only Animator under the dragon is its Model child from BattleZoneWith. The audio
        // source and DragonEffectsEmitter go on that object because Unity sends animation events
        // such as OnAttack and OnFire to components on the Animator's own GameObject.
        GameObject dragonModel = dragon.GetComponentInChildren<Animator>().gameObject;
        dragonModel.AddComponent<AudioSource>();
        var fx = dragonModel.AddComponent<DragonEffectsEmitter>();
        fx.idleClip = Assets.DragonIdle;
        fx.fireClip = Assets.DragonFire;
        fx.attackClip = Assets.DragonAttack;
        fx.hitClip = Assets.DragonHit;
        fx.deathClip = Assets.DragonDeath;
        fx.fire = Obj("DragonFire", dragonModel.transform).AddComponent<ParticleSystem>();

        // Рычаг: включает мост, убирает решётку
        GameObject gate = Obj("Gate", null, new Vector3(0f, 1f, 38f));
        GameObject bridge = Obj("Bridge", null, new Vector3(0f, 0f, 38f));
        bridge.SetActive(false);
        // The lever stands near the start at (-2,0,2). The HUD Lever button below also calls its
        // Activate.
        var lever = Obj("LeverSwitch", null, new Vector3(-2f, 0f, 2f)).AddComponent<WorldObjectToggle>();
        Set(lever, "objectsToEnable", new[] { bridge });
        Set(lever, "objectsToDisable", new[] { gate });

        // Свет и музыка
        GameObject torch = Obj("Torch", null, new Vector3(-2f, 2f, 8f));
        var torchLight = torch.AddComponent<Light>();
        torchLight.intensity = 3f;
        Set(torch.AddComponent<FireLightFlicker>(), "fireLight", torchLight);
        GameObject lamp = Obj("Lamp", null, new Vector3(-2f, 2f, 14f));
        lamp.AddComponent<Light>().intensity = 2f;
        lamp.AddComponent<LightFlicker>();
        Obj("AmbientMusic").AddComponent<AmbientMusicManager>().clip = Assets.Ambient;

        // The finale uses the same 6×2×2 trigger box shape as the battle zones, at z=42.
        GameObject finalGo = Obj("FinalTrigger", null, new Vector3(0f, 1f, 42f));
        Box(finalGo, new Vector3(6f, 2f, 2f), true);
        finalGo.AddComponent<Final>();

        // Шаблон карточки навыка (инвентарь, наследие): сцена держит его выключенным
        GameObject templates = Obj("Templates");
        templates.SetActive(false);
        GameObject skillCard = NewImage("SkillCard", templates.transform);
        var skillView = skillCard.AddComponent<InventorySkillCardView>();
        skillView.icon = skillCard.GetComponent<Image>();
        skillView.skillNameText = NewText("SkillCardName", skillCard.transform, "");
        skillView.categoryText = NewText("SkillCardCategory", skillCard.transform, "");
        // This tooltip trigger is linked to the HUD tooltip only once that exists, through Tip
        // below.
        var skillTip = skillCard.AddComponent<InheritanceTooltipTrigger>();

        // ── Боевой UI (battleUIRoot) ──
        GameObject battleCanvas = NewCanvas("BattleCanvas");
        // The whole battle UI sits under BattleCanvas, which is the battleUIRoot that
        // BattleManager is given later.
        var ui = NewRect("BattleUI", battleCanvas.transform).AddComponent<BattleUI>();
        Transform b = ui.transform;
        ui.playerHPBar = NewSlider("PlayerHP", b);
        ui.playerHPText = NewText("PlayerHPText", b, "");
        ui.playerStaminaBar = NewSlider("PlayerStamina", b);
        ui.playerStaminaText = NewText("PlayerStaminaText", b, "");
        ui.enemyHPBar = NewSlider("EnemyHP", b);
        ui.enemyHPText = NewText("EnemyHPText", b, "");
        ui.enemyStaminaBar = NewSlider("EnemyStamina", b);
        ui.enemyStaminaText = NewText("EnemyStaminaText", b, "");
        ui.roundLabel = NewText("Round", b, "");
        ui.phaseLabel = NewText("Phase", b, "");
        // There are three step slots, Step1 to Step3. Each is an image with a card-name text and a
        // highlight child that starts hidden.
        ui.stepSlots = new CardStepSlot[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = NewImage("Step" + (i + 1), b);
            ui.stepSlots[i] = new CardStepSlot
            {
                cardIcon = slot.GetComponent<Image>(),
                cardNameLabel = NewText($"Step{i + 1}Card", slot.transform, ""),
                highlightObject = NewImage($"Step{i + 1}Highlight", slot.transform),
            };
            ui.stepSlots[i].highlightObject.SetActive(false);
        }
        // CardHandView places its card copies directly in this object, which the
        // HorizontalLayoutGroup lays out in a row. Its HotbarAnimator is on the same object.
        GameObject hand = NewRect("Hand", b);
        hand.AddComponent<HorizontalLayoutGroup>();
        ui.cardHandView = hand.AddComponent<CardHandView>();
        ui.cardHandView.cardPrefab = Assets.CardPrefab;
        ui.cardHandView.cardContainer = hand.transform;
        ui.cardHandView.hotbarAnimator = hand.AddComponent<HotbarAnimator>();
        ui.confirmButton = NewButton("Confirm", b, "Подтвердить");
        ui.inventoryButton = NewButton("Inventory", b, "Навыки");
        // The result label is a child of the panel, so hiding the panel hides the label too.
        ui.resultPanel = NewImage("ResultPanel", b);
        ui.resultLabel = NewText("ResultLabel", ui.resultPanel.transform, "");

        GameObject invGo = NewRect("InventoryPanel", battleCanvas.transform);
        var inventory = invGo.AddComponent<BattleInventoryPanel>();
        // The cast throws InvalidCastException if the object from NewRect lacks a RectTransform.
        inventory.panel = (RectTransform)invGo.transform;
        inventory.skillContainer = NewRect("InventorySkills", invGo.transform).transform;
        inventory.skillCardPrefab = skillCard;
        // The close button doubles as the panel's click blocker.
        inventory.panelClickBlocker = NewButton("InventoryClose", invGo.transform, "Закрыть");

        // ── HUD и меню ──
        Transform hud = NewCanvas("HUD").transform;
        GameObject tooltip = NewRect("Tooltip", hud);
        var tipName = NewText("TooltipName", tooltip.transform, "");
        var tipCategory = NewText("TooltipCategory", tooltip.transform, "");
        var tipText = NewText("TooltipDescription", tooltip.transform, "");
        tooltip.SetActive(false);
        // Tip hands a trigger the one shared tooltip panel and its three texts. The inventory
        // template and the chest card therefore both show details in the same place.
        void Tip(InheritanceTooltipTrigger t)
        {
            t.tooltip = tooltip;
            t.nameText = tipName;
            t.categoryText = tipCategory;
            t.descriptionText = tipText;
        }
        Tip(skillTip);

        // The heal shop's fields are all set by name. The panel's CanvasGroup goes into
        // panelGroup, and the labels and four buttons sit inside HealPanel.
        var heal = NewRect("HealShop", hud).AddComponent<HealShopUI>();
        Transform hp = NewRect("HealPanel", heal.transform).transform;
        Set(heal, "panelGroup", hp.gameObject.AddComponent<CanvasGroup>());
        Set(heal, "currencyLabel", NewText("HealCurrency", hp, ""));
        Set(heal, "hpAmountLabel", NewText("HealAmount", hp, ""));
        Set(heal, "totalCostLabel", NewText("HealCost", hp, ""));
        Set(heal, "plusButton", NewButton("HealPlus", hp, "+"));
        Set(heal, "minusButton", NewButton("HealMinus", hp, "-"));
        Set(heal, "confirmButton", NewButton("HealConfirm", hp, "Лечить"));
        Set(heal, "closeButton", NewButton("HealClose", hp, "Закрыть"));
        // The HUD "Лечение" button reaches the shop through its healShopUI field.
        Set(NewButton("HealButton", hud, "Лечение").gameObject.AddComponent<HealButton>(), "healShopUI", heal);

        // The lever is reachable from the HUD as a click listener on this button.
        NewButton("Lever", hud, "Рычаг").onClick.AddListener(lever.Activate);   // persistent UnityEvent сцены
        NewButton("Interact", hud, "E").gameObject.AddComponent<MobileInputBridge>();
        // Both touch zones drive the same ThirdPersonController, one in Move mode and one in Look
        // mode.
        TouchZone("MoveZone", hud, TouchInputZone.ZoneMode.Move, controller);
        TouchZone("LookZone", hud, TouchInputZone.ZoneMode.Look, controller);

        var chestUI = NewRect("ChestUI", hud).AddComponent<ChestUI>();
        Transform ch = chestUI.transform;
        chestUI.canvasGroup = ch.gameObject.AddComponent<CanvasGroup>();
        GameObject chestCard = NewImage("ChestSkillCard", ch);
        var chestView = chestCard.AddComponent<ChestSkillCardView>();
        chestView.icon = chestCard.GetComponent<Image>();
        chestView.skillNameText = NewText("ChestSkillName", chestCard.transform, "");
        chestView.categoryText = NewText("ChestSkillCategory", chestCard.transform, "");
        chestView.cardCanvasGroup = chestCard.AddComponent<CanvasGroup>();
        // The chest card's tooltip is wired to the same shared HUD tooltip as the template.
        Tip(chestCard.AddComponent<InheritanceTooltipTrigger>());
        chestUI.cardView = chestView;
        chestUI.takeButton = NewButton("Take", ch, "Взять");
        // The replace button and the two status labels are separate fields, for when no other
        // skill remains or no slot is free.
        chestUI.replaceButton = NewButton("AnotherSkill", ch, "Взять другой навык");
        chestUI.noMoreLabel = NewText("NoMoreSkills", ch, "Других навыков нет");
        chestUI.noSlotsLabel = NewText("NoFreeSlots", ch, "Нет свободных слотов");

        var weaponSelect = NewRect("WeaponSelect", hud).AddComponent<WeaponSelectMenuUI>();
        Transform ws = weaponSelect.transform;
        weaponSelect.canvasGroup = ws.gameObject.AddComponent<CanvasGroup>();
        NewText("WeaponSelectTitle", ws, "Выберите оружие");
        // The descriptions repeat the numbers from Assets.Weapon (Sword 100/20/100, Axe
        // 120/25/90), so changing a weapon there means editing its text here too.
        weaponSelect.options = new[]
        {
            WeaponOption("WeaponSword", ws, "Меч", Assets.Sword, "Меч: 100 HP, урон 20, стамина 100.", swordModel),
            WeaponOption("WeaponAxe", ws, "Топор", Assets.Axe, "Топор: 120 HP, урон 25, стамина 90.", axeModel),
        };
        weaponSelect.descriptionText = NewText("WeaponDescription", ws, "");
        weaponSelect.enterButton = NewButton("Enter", ws, "В подземелье");
        weaponSelect.player = player;

        // The CanvasGroup is added to the panel object itself, and no field on WeaponUpgradePanel
        // is given it here.
        var upgradeGo = NewRect("WeaponUpgradePanel", hud);
        upgradeGo.AddComponent<CanvasGroup>();
        var upgrades = upgradeGo.AddComponent<WeaponUpgradePanel>();
        // There are three upgrade cards, Upgrade1 to Upgrade3. Each is an unlabelled button whose
        // own Image becomes the card background.
        var cards = new WeaponUpgradeCardUI[3];
        for (int i = 0; i < 3; i++)
        {
            string n = "Upgrade" + (i + 1);
            Button cardButton = NewButton(n, upgradeGo.transform, null);
            cards[i] = cardButton.gameObject.AddComponent<WeaponUpgradeCardUI>();
            Set(cards[i], "background", cardButton.GetComponent<Image>());
            Set(cards[i], "statLabel", NewText(n + "Stat", cardButton.transform, ""));
            Set(cards[i], "rarityLabel", NewText(n + "Rarity", cardButton.transform, ""));
            Set(cards[i], "selectedOverlay", NewImage(n + "Selected", cardButton.transform));
            Set(cards[i], "button", cardButton);
        }
        Set(upgrades, "cards", cards);

        // The inheritance menu reuses the same inactive skill card template as the battle
        // inventory.
        var inheritance = NewRect("InheritanceMenu", hud).AddComponent<InheritanceMenuUI>();
        NewText("InheritanceTitle", inheritance.transform, "Наследие");
        inheritance.skillContainer = NewRect("InheritedSkills", inheritance.transform).transform;
        inheritance.skillCardPrefab = skillCard;
        inheritance.nextLifeButton = NewButton("NextLife", inheritance.transform, "Новая жизнь");

        // ── Системы (после UI: BattleManager.Awake прячет battleUIRoot) ──
        GameObject battle = Obj("BattleSystems");
        var battleManager = battle.AddComponent<BattleManager>();
        // BattleManager receives both player controllers so it can switch between them. The battle
        // UI it is given is the whole canvas.
        battleManager.defaultPlayerAnimator = Assets.PlayerDefault;
        battleManager.battlePlayerAnimator = Assets.PlayerBattle;
        battleManager.playerEntity = player;
        battleManager.battleUIRoot = battleCanvas;
        var resolver = battle.AddComponent<RoundResolver>();
        var logger = battle.AddComponent<BattleLogger>();
        var popups = battle.AddComponent<DamagePopupSpawner>();
        // The popup prefab comes from Assets.Load.
        Set(popups, "popupPrefab", Assets.DamagePopupPrefab);


        // Each key must match a field name on GameLifetimeScope, and each value is one of the
        // eighteen systems built above.
        var f = new Dictionary<string, object>
        {
            ["battleManager"] = battleManager, ["roundResolver"] = resolver, ["battleCamera"] = battleCamera,
            ["battleUI"] = ui, ["battleInventoryPanel"] = inventory, ["playerEntity"] = player,
            ["thirdPersonController"] = controller, ["weaponUpgradePanel"] = upgrades, ["chestUI"] = chestUI,
            ["inheritanceMenuUI"] = inheritance, ["weaponSelectMenuUI"] = weaponSelect, ["healShopUI"] = heal,
            ["worldResetter"] = resetter, ["gameSaveManager"] = save, ["skillManager"] = skills,
            ["cameraShaker"] = shaker, ["damagePopupSpawner"] = popups, ["battleLogger"] = logger,
        };
        // The dictionary is applied in one pass after everything exists, so the order of entries
        // plays no part.
        foreach (var kv in f) Set(scope, kv.Key, kv.Value);
    }

    /// <summary>
    /// Both chest types receive the same three fields by name, so each must declare hintCanvas,
    /// chestVFX and lid.
    /// </summary>
    static T Chest<T>(string name, float z, string hint) where T : MonoBehaviour
    {
        // Chests stand at x=2, off the path's centre line, like the door.
        GameObject go = Obj(name, null, new Vector3(2f, 0f, z));
        T chest = go.AddComponent<T>();
        Set(chest, "hintCanvas", NewHint(name + "Hint", go.transform, hint));
        Set(chest, "chestVFX", Obj(name + "VFX", go.transform));
        // The lid sits 0.5 units above the chest's own position.
        Set(chest, "lid", Obj(name + "Lid", go.transform, new Vector3(2f, 0.5f, z)).transform);
        return chest;
    }

    // Зона-триггер 6×2×2 с центром (0,1,z): игрок встаёт в (0,0,z), враг в (0,0,z+3), камера в (0,3,z-4)
    static T BattleZoneWith<T>(string enemyName, float z, WeaponData weapon, RuntimeAnimatorController battleAnimator)
        where T : EnemyBattleEntity
    {
        // Worked example for the skeleton at z=22: the zone is at (0,1,22), the player spot at
        // (0,0,22), the enemy at (0,0,25) and the camera at (0,3,18), pitched 15° down.
        GameObject zoneGo = Obj("BattleZone" + enemyName, null, new Vector3(0f, 1f, z));
        Box(zoneGo, new Vector3(6f, 2f, 2f), true);
        var zone = zoneGo.AddComponent<BattleZone>();
        zone.playerTransform = Obj(enemyName + "PlayerSpot", zoneGo.transform, new Vector3(0f, 0f, z)).transform;
        zone.enemyTransform = Obj(enemyName + "Spot", zoneGo.transform, new Vector3(0f, 0f, z + 3f), 180f).transform;
        zone.cameraTransform = Obj(enemyName + "CameraSpot", zoneGo.transform, new Vector3(0f, 3f, z - 4f)).transform;
        zone.cameraTransform.rotation = Quaternion.Euler(15f, 0f, 0f);

        // The enemy stands on its spot's position and is turned 180° like it, facing the player
        // spot 3 units away.
        GameObject enemyGo = Obj(enemyName, zoneGo.transform, new Vector3(0f, 0f, z + 3f), 180f);
        // The EnemyBattleEntity constraint lets weapon and both animators be set the same way for
        // the skeleton and the dragon.
        T enemy = enemyGo.AddComponent<T>();
        enemy.weapon = weapon;
        enemy.defaultAnimator = Assets.EnemyDefault;
        enemy.battleAnimator = battleAnimator;
        enemyGo.AddComponent<HitReactionHandler>();
        enemyGo.AddComponent<EnemyTag>();
        // The model starts on EnemyDefault even for the dragon. The battle controller is held
        // separately in battleAnimator.
        Obj(enemyName + "Model", enemyGo.transform).AddComponent<Animator>().runtimeAnimatorController = Assets.EnemyDefault;
        zone.enemy = enemy;
        return enemy;
    }

    /// <summary>
    /// Each option is a labelled button with a highlight image child, holding its weapon data,
    /// description and model to show.
    /// </summary>
    static WeaponSelectMenuUI.WeaponOption WeaponOption(string name, Transform parent, string label,
        WeaponData weapon, string description, GameObject model)
    {
        Button b = NewButton(name, parent, label);
        return new WeaponSelectMenuUI.WeaponOption
        {
            weaponData = weapon,
            description = description,
            weaponModelObject = model,
            cardButton = b,
            selectedHighlight = NewImage(name + "Highlight", b.transform),
        };
    }

    /// <summary>
    /// The zone is an image carrying a TouchInputZone. Its mode and controller are set by field
    /// name.
    /// </summary>
    static void TouchZone(string name, Transform parent, TouchInputZone.ZoneMode mode, ThirdPersonController controller)
    {
        var zone = NewImage(name, parent).AddComponent<TouchInputZone>();
        Set(zone, "mode", mode);
        Set(zone, "controller", controller);
    }

    // ── Final ───────────────────────────────────────────────────────────────
    // Камера едет по TransformTweenTrack от CameraStart к CameraEnd за 3 с и остаётся там.
    static void Final()
    {
        // The start is at (0,2,-10) and the end at (0,5,10), so over the 3 s clip the camera moves
        // 20 units forward and rises 3.
        Transform start = Obj("CameraStart", null, new Vector3(0f, 2f, -10f)).transform;
        Transform end = Obj("CameraEnd", null, new Vector3(0f, 5f, 10f)).transform;
        // The camera begins at the start position, so it is already there before the timeline
        // moves it.
        GameObject cam = Obj("FinalCamera", null, start.position);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        timeline.name = "FinalTimeline";
        var track = timeline.CreateTrack<TransformTweenTrack>("CameraMove");
        // With restoreOnStop false, stopping playback does not put the transform back where it
        // started.
        track.restoreOnStop = false;
        TimelineClip clip = track.CreateClip<TransformTweenClip>();
        clip.duration = 3.0;
        var tween = (TransformTweenClip)clip.asset;
        // The clip's exposed references point straight at the scene's start and end transforms.
        tween.startLocation.defaultValue = start;
        tween.endLocation.defaultValue = end;

        var director = cam.AddComponent<PlayableDirector>();
        director.playableAsset = timeline;
        // This binding tells the director which transform the tween track moves, here the camera's
        // own.
        director.SetGenericBinding(track, cam.transform);

        NewText("TheEnd", NewCanvas("FinalCanvas").transform, "Конец");
    }
}
