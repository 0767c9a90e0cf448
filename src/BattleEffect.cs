public enum BattleEffectType
{
    BonusArmor,         // bonus к defence значение + на раунд (например: +25 (значение) на 1 раунд)
    DamageAmplify,      // умножитель урона входящего значение (например: 1.5 (значение) на 1 раунд)
    StaminaRegenDebuff, // делитель regen стамины на раунд(например /2 (значение) на 1 раунд)
}

public enum BattleEffectScope
{
    Round, // живёт N раундов
    Step,  // живёт N шагов внутри раунда (сбрасывается в конце раунда даже если roundsLeft = 0)
}

public class BattleEffect
{
    public BattleEffectType Type        { get; }
    public BattleEffectScope Scope      { get; }
    public float Value                  { get; }
    public int RoundsLeft               { get; private set; }

    public BattleEffect(BattleEffectType type, float value, int rounds, BattleEffectScope scope = BattleEffectScope.Round)
    {
        Type        = type;
        Value       = value;
        RoundsLeft  = rounds;
        Scope       = scope;
    }

    public bool Tick()
    {
        RoundsLeft--;
        return RoundsLeft > 0;
    }
}
