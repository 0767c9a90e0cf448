/*
 * Saves the player's position, stats, skills, currency and world progress through GameSaveSystem,
 * and restores them when the scene starts. Start picks one of three paths. A pending new game
 * opens weapon selection instead of loading. A load request set before the scene loaded reads the
 * save and applies it. Otherwise nothing happens. Saving happens when Escape is pressed outside
 * battle with the heal shop closed, after which the main menu loads, and on application quit
 * outside battle. Zones, chests, doors and toggles are matched between save and load by GameObject
 * name, so objects that share a name are restored together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using VContainer;

/// <summary>
/// Автосохранение и загрузка игры. Зависимости внедряются через VContainer.
/// Загрузка выполняется при старте сцены, только если MainMenu выставил флаг ShouldLoadSave.
/// При новой игре вместо загрузки сохранения открывается WeaponSelectMenuUI.
/// </summary>
public class GameSaveManager : MonoBehaviour
{
    /// <summary>
    /// Static so a value set before this scene loads is still readable in Start, which clears it so
    /// a later start of the scene does not load again.
    /// </summary>
    public static bool ShouldLoadSave;

    [Header("References")]
    public SkillDatabase skillDatabase;
    public PlayerBattleEntity player;
    public ThirdPersonController controller;
    public WorldResetter worldResetter;

    private BattleManager _battleManager;
    private WeaponSelectMenuUI _weaponSelectUI;
    private HealShopUI _healShopUI;

    /// <summary>
    /// Both injected references are checked for null where they are used, so missing bindings skip
    /// those steps instead of stopping the component.
    /// </summary>
    [Inject]
    private void Construct(BattleManager battleManager, WeaponSelectMenuUI weaponSelectUI)
    {
        _battleManager = battleManager;
        _weaponSelectUI = weaponSelectUI;
    }

    private void Start()
    {
        // Looked up in the scene rather than injected, and may be null, which Update allows for.
        _healShopUI = FindAnyObjectByType<HealShopUI>();

        // A new game takes priority over a pending load: it consumes its own flag, clears the
        // collected key and returns, leaving ShouldLoadSave untouched.
        if (WeaponSelectMenuUI.ShowOnNewGame)
        {
            WeaponSelectMenuUI.ShowOnNewGame = false;
            KeyStorage.HasKey = false;
            _weaponSelectUI?.Show(player);
            return;
        }

        if (!ShouldLoadSave) return;
        ShouldLoadSave = false;

        // When Load returns null, the scene keeps its authored state.
        var data = GameSaveSystem.Load();
        if (data != null)
            ApplySave(data);
    }

    private void Update()
    {
        if (!IsBackPressedThisFrame()) return;

        // While the heal shop is open, Escape only closes the shop here.
        if (_healShopUI != null && _healShopUI.IsPanelOpen())
        {
            _healShopUI.Close();
            return;
        }

        // No save and no scene change while a battle is running.
        if (_battleManager != null && _battleManager.IsBattleActive) return;

        SaveAndReturnToMenu();
    }

    private static bool IsBackPressedThisFrame()
    {
        var keyboard = Keyboard.current;
        // With no keyboard connected, back is never reported.
        if (keyboard == null) return false;

        return keyboard.escapeKey.wasPressedThisFrame;
    }

    private void OnApplicationQuit()
    {
        // Quitting mid-battle writes nothing, so the previous save stays as it was.
        if (_battleManager != null && _battleManager.IsBattleActive) return;
        Save();
    }

    public void SaveAndReturnToMenu()
    {
        Save();
        // The cursor is freed before the menu loads, because HealShopUI's close sequence leaves it
        // locked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        SceneManager.LoadScene("MainMenu");
    }

    public void Save() => GameSaveSystem.Save(CollectSaveData());

    /// <summary>
    /// Fields whose source singleton is missing keep SaveData defaults, except currency, which
    /// falls back to 0 explicitly.
    /// </summary>
    private SaveData CollectSaveData()
    {
        var data = new SaveData();

        var pos = player.transform.position;
        data.posX = pos.x; data.posY = pos.y; data.posZ = pos.z;
        data.rotY = player.transform.eulerAngles.y;

        data.playerHP = player.currentHP;
        // An empty name means no weapon; ApplySave skips empty names.
        data.selectedWeaponName = player.weapon != null ? player.weapon.name : "";
        data.currency = CurrencyStorage.Instance?.Amount.Value ?? 0;

        var upgrades = WeaponUpgradeTracker.Instance;
        if (upgrades != null)
        {
            data.bonusDamage = upgrades.BonusDamage;
            data.bonusDefence = upgrades.BonusDefence;
            data.bonusMaxHP = upgrades.BonusMaxHP;
            data.bonusMaxStamina = upgrades.BonusMaxStamina;
            data.bonusStaminaRegen = upgrades.BonusStaminaRegen;
            data.battlesWithoutBlue = upgrades.BattlesWithoutBlue;
            data.battlesWithoutGold = upgrades.BattlesWithoutGold;
        }

        var equippedList = new System.Collections.Generic.List<string>();
        // Skills are stored by asset name and resolved back through skillDatabase.Find on load.
        foreach (var skill in player.skillLoadout.GetAll()) equippedList.Add(skill.name);
        data.equippedSkillNames = equippedList.ToArray();

        var aliveList = new System.Collections.Generic.List<string>();
        if (InheritanceStorage.Instance != null)
            foreach (var skill in InheritanceStorage.Instance.AliveSkillList) aliveList.Add(skill.name);
        data.aliveSkillNames = aliveList.ToArray();

        var defeatedZones = new System.Collections.Generic.List<string>();
        // A zone counts as defeated when its GameObject is inactive, which is the same state
        // ApplySave puts it in, so the flag round-trips.
        foreach (var zone in GetBattleZones())
            if (zone != null && !zone.gameObject.activeSelf) defeatedZones.Add(zone.gameObject.name);
        data.defeatedBattleZoneNames = defeatedZones.ToArray();

        var openedChests = new System.Collections.Generic.List<string>();
        foreach (var chest in GetChests())
            if (chest != null && chest.IsOpened) openedChests.Add(chest.gameObject.name);
        data.openedChestNames = openedChests.ToArray();

        data.chestKeyCollected = KeyStorage.HasKey;

        var openedDoors = new System.Collections.Generic.List<string>();
        foreach (var door in GetDoors())
            if (door != null && door.IsOpen) openedDoors.Add(door.gameObject.name);
        data.openedDoorNames = openedDoors.ToArray();

        var usedToggles = new System.Collections.Generic.List<string>();
        foreach (var toggle in GetToggles())
            if (toggle != null && toggle.IsActivated) usedToggles.Add(toggle.gameObject.name);
        data.activatedToggleNames = usedToggles.ToArray();

        var dragon = FindFirstObjectByType<DragonBattleEntity>();
        // -1 marks that no dragon was present; ApplySave ignores negative values.
        data.dragonHP = dragon != null ? dragon.currentHP : -1;

        return data;
    }

    private void ApplySave(SaveData data)
    {
        // The CharacterController is disabled around the teleport because an enabled controller
        // can overwrite a direct transform move.
        var cc = player.GetComponent<CharacterController>();
        if (cc != null) cc.enabled = false;
        player.transform.SetPositionAndRotation(
            new Vector3(data.posX, data.posY, data.posZ),
            Quaternion.Euler(0f, data.rotY, 0f));
        if (cc != null) cc.enabled = true;

        // Keeps the controller's yaw in step with the restored body rotation.
        controller.SetYaw(data.rotY);

        CurrencyStorage.Instance?.LoadAmount(data.currency);
        WeaponUpgradeTracker.Instance?.LoadFromSave(
            data.bonusDamage, data.bonusDefence, data.bonusMaxHP,
            data.bonusMaxStamina, data.bonusStaminaRegen,
            data.battlesWithoutBlue, data.battlesWithoutGold);

        if (!string.IsNullOrEmpty(data.selectedWeaponName))
            _weaponSelectUI?.ApplyWeaponByName(data.selectedWeaponName);

        // Negative saved HP is skipped. Otherwise the value is clamped to 1..EffectiveMaxHP, read
        // after upgrades and the weapon are applied: saved 0 restores 1, and saved 150 with a max
        // of 120 restores 120.
        if (data.playerHP >= 0)
            player.RestoreHP(Mathf.Clamp(data.playerHP, 1, player.EffectiveMaxHP));

        if (skillDatabase != null)
        {
            // The loadout is copied first, so unequipping does not change the collection being
            // iterated.
            foreach (var skill in new System.Collections.Generic.List<SkillData>(player.skillLoadout.GetAll()))
                player.skillLoadout.Unequip(skill);

            foreach (var name in data.equippedSkillNames)
            {
                var skill = skillDatabase.Find(name);
                // Names missing from the database are skipped silently.
                if (skill != null) player.skillLoadout.Equip(skill);
            }

            InheritanceStorage.Instance?.LoadFromSave(data.aliveSkillNames, skillDatabase);
        }
        else
        {
            Debug.LogWarning("[GameSaveManager] SkillDatabase не назначен — навыки не будут загружены.");
        }

        var defeatedSet = new System.Collections.Generic.HashSet<string>(data.defeatedBattleZoneNames);
        foreach (var zone in GetBattleZones())
        {
            if (zone == null) continue;
            if (defeatedSet.Contains(zone.gameObject.name))
            {
                // The death visual is applied before the zone is deactivated.
                zone.enemy?.ApplyDeathVisual();
                zone.gameObject.SetActive(false);
            }
        }

        var openedSet = new System.Collections.Generic.HashSet<string>(data.openedChestNames);
        foreach (var chest in GetChests())
        {
            if (chest != null && openedSet.Contains(chest.gameObject.name))
                chest.MarkOpened();
        }

        KeyStorage.HasKey = data.chestKeyCollected;
        // Key chests are not saved by name: if the key was collected, every key chest in the scene
        // is marked collected.
        foreach (var keyChest in GetKeyChests())
        {
            if (keyChest != null && data.chestKeyCollected)
                keyChest.MarkCollected();
        }

        var openedDoorsSet = new System.Collections.Generic.HashSet<string>(data.openedDoorNames);
        foreach (var door in GetDoors())
        {
            if (door != null && openedDoorsSet.Contains(door.gameObject.name))
                door.MarkOpened();
        }

        var usedTogglesSet = new System.Collections.Generic.HashSet<string>(data.activatedToggleNames);
        foreach (var toggle in GetToggles())
        {
            if (toggle != null && usedTogglesSet.Contains(toggle.gameObject.name))
                toggle.MarkActivated();
        }

        // Dragon HP is clamped to 0..EffectiveMaxHP, so saved 500 against a max of 300 becomes
        // 300.
        if (data.dragonHP >= 0)
        {
            var dragon = FindFirstObjectByType<DragonBattleEntity>();
            if (dragon != null)
                dragon.currentHP = Mathf.Clamp(data.dragonHP, 0, dragon.EffectiveMaxHP);
        }

        Debug.Log("[GameSaveManager] Сохранение загружено.");
    }

    private BattleZone[] GetBattleZones()
    {
        // The fallback search includes inactive objects, because defeated zones are inactive and
        // must still be found when saving.
        return worldResetter != null && worldResetter.battleZones != null
            ? worldResetter.battleZones
            : FindObjectsByType<BattleZone>(FindObjectsInactive.Include, FindObjectsSortMode.None);
    }

    private ChestInteractable[] GetChests()
    {
        // Unlike the zone and toggle searches, the fallback skips inactive chests.
        return worldResetter != null && worldResetter.chests != null
            ? worldResetter.chests
            : FindObjectsByType<ChestInteractable>(FindObjectsSortMode.None);
    }

    private ChestKeyInteractable[] GetKeyChests()
    {
        return FindObjectsByType<ChestKeyInteractable>(FindObjectsSortMode.None);
    }

    private DoorInteractable[] GetDoors()
    {
        return worldResetter != null && worldResetter.doors != null
            ? worldResetter.doors
            : FindObjectsByType<DoorInteractable>(FindObjectsSortMode.None);
    }

    private WorldObjectToggle[] GetToggles()
    {
        // Inactive toggles are included in the search.
        return FindObjectsByType<WorldObjectToggle>(FindObjectsInactive.Include, FindObjectsSortMode.None);
    }
}
