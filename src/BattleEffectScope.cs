public enum BattleEffectScope
{
    Round,
    Step
}
