using UnityEngine;

public class DragonBattleEntity : EnemyBattleEntity
{
    // Дракон живёт между боями: держим HP с прошлого раунда.
    public override void Initialize(BattleEventBus bus)
    {
        int restoredHP = currentHP;
        base.Initialize(bus);
        if (restoredHP > 0 && restoredHP < EffectiveMaxHP)
        {
            currentHP = Mathf.Min(restoredHP, EffectiveMaxHP);
            NotifyHealthChanged();
        }
    }
}
