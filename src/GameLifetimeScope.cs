/*
 * Builds the VContainer scope for the battle scene so that other classes can receive these objects
 * by injection. Global singletons reached through their static Instance are registered only when
 * that instance exists. Every serialized scene component is then registered as the instance
 * assigned in the Inspector.
 */
using UnityEngine;
using VContainer;
using VContainer.Unity;
using UnityEngine.SceneManagement;

// Единый LifetimeScope для боевой сцены.
// Регистрирует системы боя и синглтоны хранилищ через RegisterComponent().
public class GameLifetimeScope : LifetimeScope
{
    [Header("Scene Services")]
    [SerializeField] BattleManager battleManager;
    [SerializeField] RoundResolver roundResolver;
    [SerializeField] BattleCamera battleCamera;
    [SerializeField] BattleUI battleUI;
    [SerializeField] BattleInventoryPanel battleInventoryPanel;
    [SerializeField] PlayerBattleEntity playerEntity;
    [SerializeField] ThirdPersonController thirdPersonController;
    [SerializeField] WeaponUpgradePanel weaponUpgradePanel;
    [SerializeField] ChestUI chestUI;
    [SerializeField] InheritanceMenuUI inheritanceMenuUI;
    [SerializeField] WeaponSelectMenuUI weaponSelectMenuUI;
    [SerializeField] HealShopUI healShopUI;
    [SerializeField] WorldResetter worldResetter;
    [SerializeField] GameSaveManager gameSaveManager;
    [SerializeField] SkillManager skillManager;
    [SerializeField] CameraShaker cameraShaker;
    [SerializeField] DamagePopupSpawner damagePopupSpawner;
    [SerializeField] BattleLogger battleLogger;

    /// <summary>
    /// VContainer calls this when the scope is built, before it injects anything, so every
    /// registration must be made here.
    /// </summary>
    protected override void Configure(IContainerBuilder builder)
    {
        // A null Instance is skipped rather than registered. The container then has no entry for
        // that type, and a class that depends on it cannot be resolved.
        if (CurrencyStorage.Instance != null)
            builder.RegisterComponent(CurrencyStorage.Instance);

        if (InheritanceStorage.Instance != null)
            builder.RegisterComponent(InheritanceStorage.Instance);

        if (WeaponUpgradeTracker.Instance != null)
            builder.RegisterComponent(WeaponUpgradeTracker.Instance);

        if (UIAudioManager.Instance != null)
            builder.RegisterComponent(UIAudioManager.Instance);

        // These scene components are registered without a null check, so each serialized field
        // above needs an object assigned in the Inspector.
        builder.RegisterComponent(battleManager);
        builder.RegisterComponent(roundResolver);
        builder.RegisterComponent(battleCamera);
        builder.RegisterComponent(battleUI);
        builder.RegisterComponent(battleInventoryPanel);
        builder.RegisterComponent(playerEntity);
        builder.RegisterComponent(thirdPersonController);
        builder.RegisterComponent(weaponUpgradePanel);
        builder.RegisterComponent(chestUI);
        builder.RegisterComponent(inheritanceMenuUI);
        builder.RegisterComponent(weaponSelectMenuUI);
        builder.RegisterComponent(healShopUI);
        builder.RegisterComponent(worldResetter);
        builder.RegisterComponent(gameSaveManager);
        builder.RegisterComponent(skillManager);
        builder.RegisterComponent(cameraShaker);
        builder.RegisterComponent(damagePopupSpawner);
        builder.RegisterComponent(battleLogger);
    }
}
