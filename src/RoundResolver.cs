/*
 * Plays out one round as up to three steps. Each step takes both sides' card at that index,
 * highlights it, announces the used cards, runs both actions, ticks both entities' effects, then
 * pauses 100 ms. The round stops once either side is dead. Each action checks stamina, builds a
 * StepContext, runs the card's effect and waits for animations.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;

public class RoundResolver : MonoBehaviour
{
    public const int StepsPerRound = 3;

    private BattleUI _ui;
    private DamagePopupSpawner _popupSpawner;

    /// <summary>
    /// Filled by VContainer injection; both references are null-checked before use.
    /// </summary>
    [Inject]
    private void Construct(BattleUI ui, DamagePopupSpawner popupSpawner)
    {
        _ui = ui;
        _popupSpawner = popupSpawner;
    }

    public async UniTask ResolveRoundAsync(
        PlayerBattleEntity player,
        EnemyBattleEntity enemy,
        BattleEventBus bus,
        CancellationToken token = default)
    {
        int step = 0;
        while (step < StepsPerRound)
        {
            if (!player.IsAlive || !enemy.IsAlive) return;

            var playerCard = player.GetCardForStep(step);
            var enemyCard = enemy.GetCardForStep(step);

            _ui?.HighlightStep(step);
            _ui?.PlayStepCard(step);

            string pName = playerCard != null ? playerCard.cardName : "—";
            string eName = enemyCard != null ? enemyCard.cardName : "—";
            Debug.Log($"  Шаг {step + 1}: Игрок [{pName}] → Враг [{eName}]");

            // Особый случай: игрок с картой уклонения/all-in vs враг с картой атаки.
            // Действие игрока разрешается раньше атаки врага.
            bool playerIsEvade = playerCard != null &&
                (playerCard.cardType == CardType.Dodge || playerCard.cardType == CardType.AllIn);
            bool enemyIsAttack = enemyCard != null && enemyCard.cardType == CardType.Attack;

            // Here the player's whole action, including its animation wait, finishes before the
            // enemy acts. If the enemy dies, its attack never runs.
            if (playerIsEvade && enemyIsAttack)
            {
                if (playerCard != null) player.RaiseCardUsed(playerCard, step);
                await ExecuteActionAsync(player, enemy, playerCard, enemyCard, true, token);
                if (!player.IsAlive || !enemy.IsAlive) return;

                if (enemyCard != null) enemy.RaiseCardUsed(enemyCard, step);
                await ExecuteActionAsync(enemy, player, enemyCard, playerCard, false, token);
            }
            else
            {
                if (playerCard != null) player.RaiseCardUsed(playerCard, step);
                if (enemyCard != null) enemy.RaiseCardUsed(enemyCard, step);

                // Both actions start together and the death check runs only after both finish, so
                // both can land in the same step.
                await UniTask.WhenAll(
                    ExecuteActionAsync(player, enemy, playerCard, enemyCard, true, token),
                    ExecuteActionAsync(enemy, player, enemyCard, playerCard, false, token)
                );
                if (!player.IsAlive || !enemy.IsAlive) return;
            }

            // Runs once per completed step; an early return for a death skips it.
            player.Effects.TickStep();
            enemy.Effects.TickStep();

            Debug.Log($"  После шага {step + 1}: " +
                      $"Игрок {player.currentHP}/{player.EffectiveMaxHP} HP  {player.currentStamina} ст. | " +
                      $"Враг {enemy.currentHP}/{enemy.EffectiveMaxHP} HP  {enemy.currentStamina} ст.");

            // The delay observes the token, so cancelling ends the round with an
            // OperationCanceledException.
            await UniTask.Delay(100, cancellationToken: token);
            step++;
        }
    }

    private async UniTask ExecuteActionAsync(
        BattleEntity self,
        BattleEntity opponent,
        CardData selfCard,
        CardData opponentCard,
        bool isPlayer,
        CancellationToken token = default)
    {
        if (selfCard == null) return;

        // Too little stamina skips the action; only the player gets the "Устал" label.
        int staminaCost = self.StatsModifier.ApplyStaminaCost(selfCard.staminaCost);
        if (self.currentStamina < staminaCost)
        {
            if (isPlayer) _popupSpawner?.SpawnLabel(self, "Устал");
            return;
        }

        // Weapon damage is captured at execution time, so earlier effects in the round are
        // reflected.
        var ctx = new StepContext
        {
            self = self,
            opponent = opponent,
            selfCard = selfCard,
            opponentCard = opponentCard,
            weaponDamage = self.EffectiveWeaponDamage
        };

        var effect = CardEffectFactory.Create(selfCard.cardType);
        await effect.ExecuteAsync(ctx, token);

        // Waits for the self signal first, then the opponent's; a side with no signal is skipped.
        var selfSignal = self.GetAnimationSignal();
        var opponentSignal = opponent.GetAnimationSignal();
        if (selfSignal != null)
        {
            await selfSignal.WaitUntilIdleAsync(5f, token);
        }
        if (opponentSignal != null)
        {
            await opponentSignal.WaitUntilIdleAsync(5f, token);
        }
    }
}
