/*
 * Restores the scene for a new life. Awake fills any empty zone, chest or door array by searching
 * the scene, inactive objects included. ResetWorld then reactivates each zone and restores its
 * enemy, resets chests, doors and toggles flagged for reset, clears upgrades and skills, applies
 * stored inheritance stats, refills the player and moves them to the spawn point. The player and
 * controller fields must be assigned before ResetWorld runs.
 */
using UnityEngine;

public class WorldResetter : MonoBehaviour
{
    [Header("Player")]
    public Transform spawnPoint;
    public PlayerBattleEntity player;
    public ThirdPersonController controller;

    [Header("Battle Zones")]
    [Tooltip("Все BattleZone в сцене — заполни вручную или через FindObjectsOfType")]
    public BattleZone[] battleZones;

    [Header("Chests")]
    [Tooltip("Все ChestInteractable в сцене — заполни вручную или через FindObjectsOfType")]
    public ChestInteractable[] chests;

    [Header("Doors")]
    [Tooltip("Все DoorInteractable в сцене — заполни вручную или через FindObjectsOfType")]
    public DoorInteractable[] doors;

    void Awake()
    {
        // Only a null or empty array triggers the search. Passing true includes inactive objects,
        // so zones, chests and doors that start disabled are still found.
        if (battleZones == null || battleZones.Length == 0)
            battleZones = FindObjectsOfType<BattleZone>(true);

        if (chests == null || chests.Length == 0)
            chests = FindObjectsOfType<ChestInteractable>(true);

        if (doors == null || doors.Length == 0)
            doors = FindObjectsOfType<DoorInteractable>(true);
    }

    public void ResetWorld()
    {
        // ─── 1. Сбросить все BattleZone + врагов ────────────────────────────
        foreach (BattleZone zone in battleZones)
        {
            // Destroyed or unassigned entries are skipped, and so are zones without an enemy.
            if (zone == null) continue;

            // BattleZone мог быть деактивирован — включаем обратно
            zone.gameObject.SetActive(true);

            EnemyBattleEntity enemy = zone.enemy;
            if (enemy == null) continue;

            // A dragon keeps the HP it has unless it was brought to zero or below. For example, a
            // dragon left at 300 stays at 300, while one at 0 gets EffectiveMaxHP. Every other
            // enemy is always refilled.
            if (enemy is DragonBattleEntity)
            {
                // Дракон воскрешается только если добили:
                // если HP <= 0 — возрождаем с полным HP
                if (enemy.currentHP <= 0)
                    enemy.currentHP = enemy.EffectiveMaxHP;
            }
            else
            {
                enemy.currentHP = enemy.EffectiveMaxHP;
            }

            // Stamina is refilled for every enemy, dragons included.
            enemy.currentStamina = enemy.EffectiveMaxStamina;
            enemy.gameObject.SetActive(true);

            // Выйти из боя и вернуть на точку спавна
            enemy.ExitBattle();
            enemy.transform.SetPositionAndRotation(
                zone.enemyTransform.position,
                zone.enemyTransform.rotation);
        }

        // ─── 2. Сбросить сундуки ─────────────────────────────────────────────
        foreach (ChestInteractable chest in chests)
            if (chest != null) chest.ResetChest();

        // ─── 3. Сбросить двери ───────────────────────────────────────────────
        foreach (DoorInteractable door in doors)
            if (door != null) door.ResetDoor();

        // ─── 3b. Сбросить WorldObjectToggle с resetOnDeath ──────────────────
        foreach (WorldObjectToggle toggle in FindObjectsByType<WorldObjectToggle>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            if (toggle != null && toggle.ShouldResetOnDeath) toggle.ResetToggle();

        // ─── 4. Сбросить апгрейды ────────────────────────────────────────────
        WeaponUpgradeTracker.Instance?.ResetForNewLife();

        // There is no null check here, so the player and its skillLoadout must be assigned.
        player.skillLoadout.ClearAll();

        // ─── 5. Применить сохранённые статы наследства ───────────────────────
        InheritanceStorage.Instance?.ApplyToPlayer(player);

        // ─── 6. Восстановить игрока ──────────────────────────────────────────
        player.currentHP = player.EffectiveMaxHP;
        // HP and stamina are refilled after ApplyToPlayer, so the maxima read here are the values
        // left after it runs.
        player.currentStamina = player.EffectiveMaxStamina;

        // Телепортируем игрока на spawn
        if (spawnPoint != null)
        {
            var cc = player.GetComponent<CharacterController>();
            // The CharacterController is switched off around the teleport; while enabled, it can
            // override a direct change to the transform's position.
            if (cc != null) cc.enabled = false;
            player.transform.SetPositionAndRotation(spawnPoint.position, spawnPoint.rotation);
            if (cc != null) cc.enabled = true;
        }

        // Re-enables player input and locks the hidden cursor for camera control.
        controller.enabled = true;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
