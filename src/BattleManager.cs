/*
 * Runs a turn-based duel between the player and a zone's enemy. StartBattle disables free
 * movement, moves both fighters to the zone's anchors and swaps the player's animator. It then
 * creates a new event bus, attaches the listeners and both entities to it, and starts the round
 * loop. Each round waits in a selection phase until OnPlayerConfirmed releases it, then lets the
 * round resolver play the round, repeating until one side dies. On a win the reward is paid and
 * weapon upgrades are offered before EndBattle; on death skills are collected and the inheritance
 * menu is scheduled. EndBattle cancels the shared token source, which makes the loop exit through
 * OperationCanceledException.
 */
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Threading;
using VContainer;

public class BattleManager : MonoBehaviour
{
    [Header("Animators")]
    public RuntimeAnimatorController defaultPlayerAnimator;
    public RuntimeAnimatorController battlePlayerAnimator;

    [Header("Death")]
    [Tooltip("Задержка перед показом меню наследования после смерти игрока (сек)")]
    [SerializeField] private float deathScreenDelay = 2f;

    private BattleCamera            _battleCamera;
    private ThirdPersonController   _thirdPersonController;
    private Animator                _playerAnimator;
    private RoundResolver           _roundResolver;
    private BattleUI                _ui;
    private BattleZone              _activeBattleZone;
    private BattleEventBus          _bus;
    private BattleLogger            _logger;
    private InheritanceMenuUI _inheritanceMenu;
    
    private DamagePopupSpawner _popupSpawner;
    private WeaponUpgradePanel _weaponUpgradePanel;

    /// <summary>
    /// Non-null and not cancelled only while a battle runs; IsBattleActive reads this state, and
    /// EndBattle cancels, disposes and clears it.
    /// </summary>
    private CancellationTokenSource _battleCts;

    [Header("Entities")]
    public PlayerBattleEntity playerEntity;
    public GameObject        battleUIRoot;

    /// <summary>
    /// Set in Awake, so a later instance replaces an earlier one; OnDestroy clears it only if it
    /// still points to this object.
    /// </summary>
    public static BattleManager Instance { get; private set; }

    [Inject]
    private void Construct(
        BattleCamera battleCamera, 
        ThirdPersonController thirdPersonController,
        RoundResolver roundResolver,
        BattleUI ui,
        InheritanceMenuUI inheritanceMenu,
        WeaponUpgradePanel weaponUpgradePanel,
        BattleLogger logger,
        DamagePopupSpawner popupSpawner)
    {
        _battleCamera = battleCamera;
        _thirdPersonController = thirdPersonController;
        // The animator is found once here; StartBattle, EndBattle and the death flow later swap
        // its controller.
        _playerAnimator = _thirdPersonController.GetComponentInChildren<Animator>();
        _roundResolver = roundResolver;
        _ui = ui;
        _inheritanceMenu = inheritanceMenu;
        _weaponUpgradePanel = weaponUpgradePanel;
        _logger = logger;
        _popupSpawner = popupSpawner;
    }
    
    private void Awake()
    {
        Instance = this;
        // The battle UI root stays hidden until StartBattle turns it on.
        if (battleUIRoot) battleUIRoot.SetActive(false);
    }
    
    private void Start()
    {
        _ui?.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
        // Cancelling here stops a loop that is still running when the object is destroyed
        // mid-battle.
        _battleCts?.Cancel();
        _battleCts?.Dispose();
    }

    // ── Public API ─────────────────────────────────────────────────────────

    public bool IsBattleActive => _battleCts != null && !_battleCts.IsCancellationRequested;

    public void StartBattle(BattleZone battleZone)
    {
        _activeBattleZone = battleZone;
        
        // Turning the controller off keeps player input from moving the character while it is
        // placed at the zone anchor and during the battle.
        _thirdPersonController.enabled = false;
        _thirdPersonController.transform.SetPositionAndRotation(
            battleZone.playerTransform.position,
            battleZone.playerTransform.rotation);
        _playerAnimator.SetBool("hasInput", false);
        _playerAnimator.SetFloat("moveX", 0f);
        _playerAnimator.SetFloat("moveY", 0f);
        _playerAnimator.runtimeAnimatorController = battlePlayerAnimator;

        battleZone.enemy.transform.SetPositionAndRotation(
            battleZone.enemyTransform.position,
            battleZone.enemyTransform.rotation);
        
        _battleCamera.StartTransition(battleZone.cameraTransform);

        // UI включается только здесь
        battleUIRoot.SetActive(true);
        _ui?.gameObject.SetActive(true);
        _ui?.ResetForNewBattle();
        _ui?.BindPlayer(playerEntity);

        // A new bus is made for every battle, so listeners attached to an earlier battle's bus get
        // none of this battle's events; it must exist before the StartListening and Initialize
        // calls below.
        _bus = new BattleEventBus();
        _logger?.StartListening(_bus);
        _popupSpawner?.StartListening(_bus);

        playerEntity.GetComponent<HitReactionHandler>()?.StartListening(_bus);
        battleZone.enemy.GetComponent<HitReactionHandler>()?.StartListening(_bus);
        
        // Stat modifiers are reset so changes from a previous battle don't carry into this one.
        playerEntity.StatsModifier.Reset();
        battleZone.enemy.StatsModifier.Reset();

        playerEntity.SetBattleUI(_ui);
        battleZone.enemy.SetBattleUI(_ui);

        playerEntity.Initialize(_bus);
        battleZone.enemy.Initialize(_bus);
        battleZone.enemy.EnterBattle();
        
        // ── Запускаем цикл боя ───────────────────────────────────────────
        _battleCts = new CancellationTokenSource();
        BattleLoopAsync(battleZone.enemy, _battleCts.Token).Forget();
    }

    [ContextMenu("EndBattle")]
    public void EndBattle() => EndBattle(true);

    /// <summary>
    /// Завершает бой.
    /// </summary>
    /// <param name="enableController">true — вернуть управление игроком (обычный конец боя);<br/>
    ///                                 false — оставить контроллер выключенным (переход в другую зону)</param>
    /// <param name="switchAnimator">Восстановить дефолтный аниматор игрока. False — оставить боевой (смерть).</param>
    public void EndBattle(bool enableController, bool switchAnimator = true)
    {
        // The source is cancelled, disposed and set to null, so IsBattleActive reports false
        // afterwards and the running loop stops at its next awaited step.
        _battleCts?.Cancel();
        _battleCts?.Dispose();
        _battleCts = null;
        
        // The cursor is locked for third-person control; on death it is unlocked again when the
        // inheritance menu opens.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        
        _logger?.StopListening();
        _popupSpawner?.StopListening();

        playerEntity.GetComponent<HitReactionHandler>()?.StopListening();
        _activeBattleZone?.enemy.GetComponent<HitReactionHandler>()?.StopListening();
        playerEntity.Cleanup();
        _activeBattleZone?.enemy.Cleanup();

        _ui?.gameObject.SetActive(false);
        battleUIRoot.SetActive(false);

        // On death this is false, so the battle animator keeps playing until the delayed
        // inheritance step restores the default one.
        if (switchAnimator) _playerAnimator.runtimeAnimatorController = defaultPlayerAnimator;
        // Turning off the zone's GameObject also disables its trigger, so the same zone can't
        // start this battle again.
        _activeBattleZone?.gameObject.SetActive(false);

        if (enableController)
            _thirdPersonController.enabled = true;
    }
    
    // ── Основной цикл раунда ───────────────────────────────────────────────

    private async UniTaskVoid BattleLoopAsync(EnemyBattleEntity enemy, CancellationToken token)
    {
        try
        {
            int round = 0;

            // Both fighters are checked only between rounds, so a death during resolution ends the
            // battle after that round's regen and effect ticks.
            while (playerEntity.IsAlive && enemy.IsAlive)
            {
                round++;
                _ui?.ShowRoundNumber(round);
                _bus.Raise(new RoundStartEvent { Round = round });

                playerEntity.DrawHand();
                // The enemy plans as many steps as the resolver plays per round.
                enemy.PlanRound(RoundResolver.StepsPerRound);

                // ── ФАЗА 1: выбор карт (ждём Confirm) ──
                Cursor.visible   = true;
                Cursor.lockState = CursorLockMode.None;
                _ui?.SetPhase(BattlePhase.PlayerSelection);

                // The flag is polled on every Update until OnPlayerConfirmed clears it; the token
                // lets EndBattle end the wait early.
                _waitingForConfirm = true;
                await UniTask.WaitUntil(() => !_waitingForConfirm, PlayerLoopTiming.Update, token);

                Cursor.visible   = false;
                Cursor.lockState = CursorLockMode.Locked;

                // ── ФАЗА 2: разрешение раунда ──────────
                _ui?.SetPhase(BattlePhase.Resolution);

                await _roundResolver.ResolveRoundAsync(playerEntity, enemy, _bus, token);

                // Only a fighter that survived regains stamina, while effects tick for both.
                if (playerEntity.IsAlive) playerEntity.RegenStaminaWithBonus();
                if (enemy.IsAlive)  enemy.RegenStamina();

                playerEntity.Effects.Tick();
                enemy.Effects.Tick();

                _bus.Raise(new RoundEndEvent { Round = round });

                // Небольшая пауза между раундами
                await UniTask.Delay(500, cancellationToken: token);
            }

            // ── Победа / поражение ─────────────────

            if (!playerEntity.IsAlive)
            {
                // Skills are collected before EndBattle runs the entity cleanup.
                InheritanceStorage.Instance?.CollectSkillsFromPlayer(playerEntity);
                // This task takes no token, so EndBattle's cancellation on the next line does not
                // stop it.
                if (_inheritanceMenu != null && InheritanceStorage.Instance != null)
                    ShowInheritanceAfterDeathAsync().Forget();
                // The controller stays disabled and the battle animator is kept; return skips the
                // victory steps.
                EndBattle(enableController: false, switchAnimator: false);
                return;
            }

            // The reward is paid only when zone, enemy and weapon all exist and the value is above
            // zero; a reward of 0 pays nothing.
            if (_activeBattleZone?.enemy?.weapon?.currencyReward is int reward && reward > 0)
                CurrencyStorage.Instance?.Add(reward);

            _ui?.ShowResult(true);
            await UniTask.Delay(800, cancellationToken: token);

            // The battle only ends once the player closes the upgrade panel.
            await ShowWeaponUpgradesAsync(token);
            EndBattle();
        }
        catch (OperationCanceledException)
        {
            // нормальный выход при EndBattle()
        }
    }

    private async UniTask ShowWeaponUpgradesAsync(CancellationToken token)
    {
        // With no panel assigned, the wait is skipped and the battle ends right after the result
        // delay.
        if (_weaponUpgradePanel == null) return;

        var tracker = WeaponUpgradeTracker.Instance;
        // These are the counters and chances passed to the generator; with no tracker it gets 0
        // and 0 with chances of 0.10 for gold and 0.25 for blue.
        var upgrades = WeaponUpgradeGenerator.Generate(
            tracker?.BattlesWithoutBlue ?? 0,
            tracker?.BattlesWithoutGold ?? 0,
            tracker?.goldChance ?? 0.10f,
            tracker?.blueChance ?? 0.25f);

        bool hasBlue = false, hasGold = false;
        foreach (var u in upgrades)
        {
            // Any rarity at or above Blue counts as Blue, so one Gold upgrade sets both flags.
            if (u.rarity >= UpgradeRarity.Blue) hasBlue = true;
            if (u.rarity == UpgradeRarity.Gold)  hasGold = true;
        }
        // The tracker is told whether this battle's offer held a Blue or a Gold upgrade.
        tracker?.RecordBattle(hasBlue, hasGold);

        Cursor.visible   = true;
        Cursor.lockState = CursorLockMode.None;

        // The panel's callback completes this source, and TrySetResult makes any repeated call do
        // nothing; the attached token lets EndBattle abort the wait.
        var tcs = new UniTaskCompletionSource();
        _weaponUpgradePanel.Show(upgrades, playerEntity, () => tcs.TrySetResult());
        await tcs.Task.AttachExternalCancellation(token);
    }

    // ── Наследование и смерть ──────────────────────────────────────────────

    private async UniTaskVoid ShowInheritanceAfterDeathAsync()
    {
        await UniTask.Delay((int)(deathScreenDelay * 1000));

        // This restores the default animator that EndBattle left in place on death.
        _playerAnimator.runtimeAnimatorController = defaultPlayerAnimator;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        _inheritanceMenu.Show(playerEntity);
    }

    // ── Вход из UI ────────────────────────────────────────────────────────

    /// <summary>Вызывается кнопкой Confirm в BattleUI.</summary>
    public void OnPlayerConfirmed()
    {
        // The confirm is ignored until the player entity reports that it is ready, so the loop
        // keeps waiting.
        if (!playerEntity.IsReadyToConfirm()) return;
        _waitingForConfirm = false;
    }

    private bool _waitingForConfirm;
}
