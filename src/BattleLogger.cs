/*
 * Writes the course of a battle to the Unity console. StartListening subscribes one handler to
 * each event subject of a bus and collects the subscriptions in a bag. StopListening disposes that
 * bag, which ends all of them. The handlers only read event data and entity fields to build
 * rich-text lines.
 */
using R3;
using UnityEngine;

/// <summary>
/// Дебаг-логгер: подписывается на шину событий и выводит весь ход боя в консоль.
/// </summary>
public class BattleLogger : MonoBehaviour
{
    private SubscriptionBag _cd;

    public void StartListening(BattleEventBus bus)
    {
        // Each call creates a new bag and replaces the field, so StopListening reaches only the
        // subscriptions from the latest call.
        _cd = new SubscriptionBag();
        bus.RoundStart.Subscribe(OnRoundStart).AddTo(_cd);
        bus.RoundEnd  .Subscribe(OnRoundEnd)  .AddTo(_cd);
        bus.CardUsed  .Subscribe(OnCardUsed)  .AddTo(_cd);
        bus.Damaged   .Subscribe(OnDamaged)   .AddTo(_cd);
        bus.LowHP     .Subscribe(OnLowHP)     .AddTo(_cd);
        bus.Kill      .Subscribe(OnKill)      .AddTo(_cd);
    }

    public void StopListening()
    {
        _cd?.Dispose();
        _cd = null;
    }

    // ─── Обработчики ────────────────────────────────────────────────────────

    private void OnRoundStart(RoundStartEvent e)
    {
        Debug.Log($"<b>━━━ РАУНД {e.Round} ━━━</b>");
    }

    private void OnRoundEnd(RoundEndEvent e)
    {
        Debug.Log($"<b>━━━ РАУНД {e.Round} ЗАВЕРШЁН ━━━</b>");
    }

    private void OnCardUsed(CardUsedEvent e)
    {
        string user = Name(e.User);
        string card = e.Card.cardName;
        string type = e.Card.cardType.ToString();
        int sta     = e.User.currentStamina;
        // Steps are zero-based in the event and printed one-based, so Step 0 shows as [1].
        Debug.Log($"  [{e.Step + 1}] {user} → <color=cyan>{card}</color> ({type}) | стамина: {sta}");
    }

    private void OnDamaged(DamagedEvent e)
    {
        string target = Name(e.Target);
        string source = e.Source != null ? Name(e.Source) : "?";
        int hp        = e.Target.currentHP;
        int maxHp     = e.Target.EffectiveMaxHP;
        Debug.Log($"       <color=red>-{e.Amount} HP</color> → {target} ({hp}/{maxHp} HP) от {source}");
    }

    private void OnLowHP(LowHPEvent e)
    {
        // HPPercent is a fraction: 0.234 rounds to 23%.
        int pct = Mathf.RoundToInt(e.HPPercent * 100f);
        Debug.LogWarning($"  ⚠ {Name(e.Entity)} критически ранен! HP: {pct}%");
    }

    private void OnKill(KillEvent e)
    {
        Debug.Log($"  <color=yellow>☠ {Name(e.Victim)} повержен! (от {Name(e.Killer)})</color>");
    }

    // ─── Вспомогательное ────────────────────────────────────────────────────

    private static string Name(BattleEntity e)
    {
        if (e == null) return "?";
        // A null entity prints as a question mark. The player gets a fixed label, and every other
        // entity gets its GameObject name.
        return e is PlayerBattleEntity ? "Игрок" : e.gameObject.name;
    }

}
