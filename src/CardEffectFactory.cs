/*
 * Maps each CardType to a newly created effect object, so no effect instance is shared between
 * calls; an unlisted value throws ArgumentOutOfRangeException.
 */
using System;

public static class CardEffectFactory
{
    public static ICardEffect Create(CardType type) => type switch
    {
        CardType.Attack     => new AttackEffect(),
        CardType.Dodge      => new DodgeEffect(),
        CardType.Parry      => new ParryEffect(),
        CardType.Block      => new BlockEffect(),
        CardType.Feint      => new FeintEffect(),
        CardType.AllIn      => new AllInEffect(),
        CardType.SecondWind => new SecondWindEffect(),
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
