using UnityEngine;
using R3;

/// <summary>
/// Компонент, обрабатывающий реакции на события урона и смерти.
/// Добавляйте к GameObject с BattleEntity, чтобы модель воспроизводила анимации при получении урона и смерти.
/// </summary>
public class HitReactionHandler : MonoBehaviour
{
    [Tooltip("Trigger в Animator для анимации получения урона")]
    public string hitAnimationTrigger = "Hit";
    [Tooltip("Trigger для анимации смерти")]
    public string deathAnimationTrigger = "Death";

    private BattleEntity _owner;
    private SubscriptionBag _cd;

    private void Awake()
    {
        _owner = GetComponent<BattleEntity>();
    }

    /// <summary>
    /// Подписывается на события шины боя.
    /// </summary>
    public void StartListening(BattleEventBus bus)
    {
        _cd = new SubscriptionBag();

        // Подписка на урон
        bus.Damaged
            .Where(e => e.Target == _owner)
            .Subscribe(_ =>
            {
                _owner.PlayReactiveAnimation(hitAnimationTrigger);
            })
            .AddTo(_cd);

        // Подписка на смерть
        bus.Kill
            .Where(e => e.Victim == _owner)
            .Subscribe(_ =>
            {
                _owner.PlayReactiveAnimation(deathAnimationTrigger);
            })
            .AddTo(_cd);
    }

    public void StopListening()
    {
        _cd?.Dispose();
        _cd = null;
    }
}
