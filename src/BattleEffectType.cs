public enum BattleEffectType
{
    BonusDefence,
    DamageAmplify,
    StaminaRegenDebuff
}
