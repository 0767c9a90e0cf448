/*
 * Drives the battle rules directly on two entities, without the dungeon scene. Duel builds a
 * player and an enemy from weapon and skill assets and initializes both on one shared event bus.
 * Resolve then feeds fixed card lists through a RoundResolver that is built on first use and
 * reused afterwards. Each fact checks HP, stamina, effect lifetimes, passives or enemy planning
 * against numbers worked out in its comments. Passive events are raised either through an entity
 * or straight on the shared bus.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

// The battle rules on minimal entities (an object with an Animator child playing the battle clips, as in the scene).
public class BattleRuleTests : GameTest
{
    /// <summary>
    /// Both sides of every duel in a test share this bus, and Resolve passes it too, so raising
    /// round events on it reaches the player and the enemy alike.
    /// </summary>
    readonly BattleEventBus _bus = new();
    /// <summary>
    /// Built on the first Resolve and kept afterwards; xUnit creates a new test-class instance for
    /// each fact, so every fact starts without one.
    /// </summary>
    RoundResolver _resolver;

    (PlayerBattleEntity p, EnemyBattleEntity e) Duel(WeaponData pw, WeaponData ew, string[] pSkills = null, string[] eSkills = null)
    {
        // Skill names are turned into skills through Assets.Skill; a null list means the entity
        // has no skills.
        var p = Entity<PlayerBattleEntity>("P", pw, (pSkills ?? new string[0]).Select(Assets.Skill).ToArray());
        var e = Entity<EnemyBattleEntity>("E", ew, (eSkills ?? new string[0]).Select(Assets.Skill).ToArray());
        p.Initialize(_bus);
        e.Initialize(_bus);
        return (p, e);
    }

    /// <summary>
    /// Adds one entry of count 1 per card passed, so the five-attack weapons below hold five
    /// separate Attack entries.
    /// </summary>
    static WeaponData Weapon(int damage, params CardData[] cards)
    {
        var w = ScriptableObject.CreateInstance<WeaponData>();
        w.weaponDamage = damage;
        foreach (var c in cards) w.cardEntries.Add(new WeaponCardEntry { cardData = c, count = 1 });
        return w;
    }

    // A resolver wired as the scene's scope wires it (popups for "Устал")
    static RoundResolver Resolver()
    {
        var go = new GameObject("Resolver");
        var spawner = go.AddComponent<DamagePopupSpawner>();
        Make.Set(spawner, "popupPrefab", Assets.DamagePopupPrefab);
        var resolver = go.AddComponent<RoundResolver>();
        // Construct is non-public, so it is reached by reflection; it gets null first and the
        // spawner second, whose popup prefab the "Устал" popup needs.
        typeof(RoundResolver).GetMethod("Construct", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(resolver, new object[] { null, spawner });
        return resolver;
    }

    // Plays one round of fixed cards through the resolver
    void Resolve(PlayerBattleEntity p, EnemyBattleEntity e, CardData[] mine, CardData[] theirs)
    {
        // The player's picks are wrapped as CardInstance, while the enemy's list takes plain
        // CardData.
        p.selectedCards.Clear();
        foreach (var c in mine) p.selectedCards.Add(new CardInstance(c, 0));
        e.selectedCards.Clear();
        e.selectedCards.AddRange(theirs);
        // Polls the round's UniTask awaiter across frames with WaitUntil; GetResult then rethrows
        // any exception or cancellation from the round, so a failing round fails the test.
        var round = (_resolver ??= Resolver()).ResolveRoundAsync(p, e, _bus).GetAwaiter();
        WaitUntil(() => round.IsCompleted);
        round.GetResult();
    }

    [Fact]
    public void DamageFollowsCoefficientMultiplierDefenceArmourAmplifyAndEvasion()
    {
        var (p, e) = Duel(Assets.Sword, Assets.DragonClaws);
        p.StatsModifier.damageMult = 1.5f;
        e.StatsModifier.bonusDefence = 5;
        var strike = Assets.Skill("PowerStrike").cardData;   // Attack ×1.5
        Resolve(p, e, new[] { strike, Assets.AllIn, Assets.Attack }, new[] { Assets.Block, Assets.Attack, Assets.Attack });
        // 1: 20×1.5 → 30, ×1.5 → 45, less defence 5 and the block's 10 → 30
        // 2: all-in strikes first: 40×1.5 − 5 = 55; then the enemy's 15 hits it doubled → 30
        // 3: the block and the amplify lasted one step: 30 − 5 = 25 dealt, 15 taken
        Assert.Equal(200 - 30 - 55 - 25, e.currentHP);
        Assert.Equal(100 - 30 - 15, p.currentHP);
        // Stamina spent: 25 for the strike, 40 for all-in and 20 for the attack.
        Assert.Equal(100 - 25 - 40 - 20, p.currentStamina);

        // Only stamina is refilled; HP carries over as enemy 90 and player 55.
        p.currentStamina = e.currentStamina = 100;
        Resolve(p, e, new[] { Assets.Dodge, Assets.Parry, Assets.Feint }, new[] { Assets.Attack, Assets.Attack, Assets.Attack });
        // dodge: nothing taken; parry: nothing taken, the counter deals 20×1.5 − 5; feint: +5 armour for its step
        Assert.Equal(90 - 25, e.currentHP);
        // The feint step still takes the enemy's 15, and the +5 armour cuts it to 10.
        Assert.Equal(55 - 10, p.currentHP);
    }

    [Fact]
    public void StaminaCostIsReducedAndAShortStepIsSkippedAsTired()
    {
        // StaminaCostReduce lowers each 20-stamina attack to 15.
        var five = Weapon(20, Assets.Attack, Assets.Attack, Assets.Attack, Assets.Attack, Assets.Attack);
        var (p, e) = Duel(five, Assets.SkeletonBlade, new[] { "StaminaCostReduce" });
        p.currentStamina = 45;
        p.DrawHand();
        Assert.True(p.currentHand.Take(3).All(p.TrySelectCard));   // 3 × (20 − 5) fit in 45
        Assert.Equal(45, p.SelectedStaminaCost());

        // At 40, two attacks spend 30 and the third finds 10, so only 2 × 20 reaches the 60-HP
        // enemy.
        p.currentStamina = 40;
        Resolve(p, e, new[] { Assets.Attack, Assets.Attack, Assets.Attack }, new CardData[0]);
        Assert.Equal(10, p.currentStamina);   // 15 + 15 spent, the third found 10 < 15
        Assert.Equal(60 - 40, e.currentHP);
        Assert.Contains(Object.FindObjectsByType<TextMeshPro>(FindObjectsSortMode.None), t => t.text == "Устал");
    }

    [Fact]
    public void EffectsLiveTheirStepsOrRoundsAndSecondWindSlowsRegenForTwoRounds()
    {
        // Armour bonuses add (10 + 5) and amplifies multiply (2 × 1.5); TickStep counts down only
        // Step effects, and Tick counts down only Round effects.
        var h = new BattleEffectHandler();
        h.Add(new BattleEffect(BattleEffectType.BonusArmor, 10, 1, BattleEffectScope.Step));
        h.Add(new BattleEffect(BattleEffectType.BonusArmor, 5, 2, BattleEffectScope.Step));
        h.Add(new BattleEffect(BattleEffectType.DamageAmplify, 2, 1, BattleEffectScope.Round));
        h.Add(new BattleEffect(BattleEffectType.DamageAmplify, 1.5f, 2, BattleEffectScope.Round));
        Assert.Equal(15, h.GetBonusDefence());
        Assert.Equal(3f, h.GetDamageAmplify());
        h.TickStep();
        Assert.Equal(5, h.GetBonusDefence());
        Assert.Equal(3f, h.GetDamageAmplify());
        h.TickStep();
        // The second TickStep ends the 2-step armour; the first Tick ends the 1-round amplify,
        // leaving 1.5, and the second Tick ends that as well.
        h.Tick();
        Assert.Equal(0, h.GetBonusDefence());
        Assert.Equal(1.5f, h.GetDamageAmplify());
        h.Tick();
        Assert.False(h.HasAny());

        var w = Weapon(20, Assets.SecondWind);
        w.staminaRegen = 30;
        var (p, e) = Duel(w, Assets.SkeletonBlade);
        p.currentStamina = 10;
        Resolve(p, e, new[] { Assets.SecondWind }, new CardData[0]);
        Assert.Equal(100, p.currentStamina);
        p.currentStamina = 0;
        // Second Wind's slowdown lasts two rounds: with regen 30, the player gets 0 + 15, then 15
        // + 15, then the full 30 once the effect has ticked out.
        foreach (int expected in new[] { 15, 30, 60 })   // as the battle loop ends each round: regen, then tick
        {
            p.RegenStaminaWithBonus();
            p.Effects.Tick();
            Assert.Equal(expected, p.currentStamina);
        }
    }

    [Fact]
    public void ChoosingFewerCardsThanThreeWhenNoMoreFitGivesBonusRegen()
    {
        var five = Weapon(20, Assets.Attack, Assets.Attack, Assets.Attack, Assets.Attack, Assets.Attack);
        var (p, _) = Duel(five, Assets.SkeletonBlade);
        p.currentStamina = 100;
        p.DrawHand();
        Assert.False(p.IsReadyToConfirm());
        p.TrySelectCard(p.currentHand[0]);
        Assert.Equal(0, p.PendingBonusRegen);   // more would fit: no bonus, not ready
        Assert.False(p.IsReadyToConfirm());

        // At 45, two attacks cost 40 and a third no longer fits, so the hand may be confirmed; the
        // asserted bonus is 10 for two cards and 20 for one.
        p.currentStamina = 45;
        p.DrawHand();
        p.TrySelectCard(p.currentHand[0]);
        Assert.True(p.TrySelectCard(p.currentHand[1]));
        Assert.False(p.TrySelectCard(p.currentHand[2]));
        Assert.True(p.IsReadyToConfirm());
        Assert.Equal(10, p.PendingBonusRegen);

        p.currentStamina = 25;
        p.DrawHand();
        p.TrySelectCard(p.currentHand[0]);
        Assert.True(p.IsReadyToConfirm());
        Assert.Equal(20, p.PendingBonusRegen);
        // Regen adds the weapon's 25 plus the pending 20, then clears the bonus.
        p.RegenStaminaWithBonus();
        Assert.Equal(25 + 25 + 20, p.currentStamina);
        Assert.Equal(0, p.PendingBonusRegen);
    }

    [Fact]
    public void EnemyPlansAsManyCardsAsItsReducedStaminaAllows()
    {
        var (_, e) = Duel(Assets.Sword, Assets.SkeletonBlade, null, new[] { "StaminaCostReduce" });
        int Cost(CardData c) => e.StatsModifier.ApplyStaminaCost(c.staminaCost);
        // Each stamina level is tried with ten seeds so the random plan varies, and every cost
        // goes through the enemy's reduced cost.
        foreach (int stamina in new[] { 60, 35, 8 })
            for (int seed = 0; seed < 10; seed++)
            {
                Random.InitState(seed);
                e.currentStamina = stamina;
                e.PlanRound(3);
                var plan = e.selectedCards;
                int left = stamina - plan.Sum(Cost);
                Assert.InRange(plan.Count, 1, 3);   // at 8 only the block (10 − 5) fits
                Assert.True(left >= 0);
                var rest = e.CardPool;
                // Each planned card must come out of the pool once for every time it was planned.
                foreach (var c in plan) Assert.True(rest.Remove(c));
                // A plan shorter than three is only allowed when no remaining card fits in the
                // stamina left over.
                if (plan.Count < 3) Assert.All(rest, c => Assert.True(Cost(c) > left));
            }
    }

    [Fact]
    public void StatPassivesSetTheModifierOncePerBattle()
    {
        var (p, e) = Duel(Assets.Sword, Assets.SkeletonBlade,
            new[] { "DamageBoost", "DefenceBoost", "StaminaBoost", "HPBoost" }, new[] { "StaminaRegenBoost", "StaminaCostReduce" });
        // The same stats are checked before and after a second Initialize, so re-initializing must
        // not stack the boosts.
        for (int battle = 0; battle < 2; battle++)
        {
            // DamageBoost turns 20 into 24.
            Assert.Equal(24, p.StatsModifier.ApplyDamageDealt(20));
            Assert.Equal(5, p.EffectiveDefence);
            Assert.Equal(120, p.EffectiveMaxStamina);
            Assert.Equal(130, p.EffectiveMaxHP);
            Assert.Equal(130, p.currentHP);
            Assert.Equal(35, e.EffectiveStaminaRegen);
            Assert.Equal(15, e.StatsModifier.ApplyStaminaCost(20));
            p.Initialize(_bus);
            e.Initialize(_bus);
        }
    }

    [Fact]
    public void DamagedAndLowHpPassivesReactToHits()
    {
        var (p, e) = Duel(Assets.Sword, Assets.SkeletonBlade, new[] { "Thorns", "Vampirism" }, new[] { "Thorns" });
        p.TakeDamage(40, e);
        // 40 taken → 12 back (E 48) → healed 3 → E's thorns 4 (P 59) → 1 back (E 47) → 0: the chain ends
        Assert.Equal(59, p.currentHP);
        Assert.Equal(47, e.currentHP);

        (p, e) = Duel(Assets.Sword, Assets.SkeletonBlade, new[] { "Rage", "LastStand", "Execution" });
        p.TakeDamage(20, e);
        p.TakeDamage(0, e);
        Assert.Equal(1.1f, p.StatsModifier.damageMult, 4);   // a hit of 0 is no hit
        p.TakeDamage(55, e);   // 25 % left: low HP
        Assert.Equal(10, p.EffectiveDefence);
        p.TakeDamage(20, e);   // armour 10; the bonus is given once
        Assert.Equal(15, p.currentHP);
        Assert.Equal(10, p.EffectiveDefence);
        Assert.Equal(1.3f, p.StatsModifier.damageMult, 4);
        e.TakeDamage(50, p);
        Assert.Equal(10, e.currentHP);   // 17 %: above the 15 % line
        e.StatsModifier.bonusDefence = 5;
        e.TakeDamage(10, p);   // 5 dealt (8 %): the finishing blow of 5 is absorbed, and that ends it
        Assert.Equal(5, e.currentHP);
        e.StatsModifier.bonusDefence = 0;
        // This hit leaves 3 HP, under the 15 % line, and with no defence the finishing blow now
        // kills.
        e.TakeDamage(2, p);
        Assert.False(e.IsAlive);
    }

    [Fact]
    public void CardUsedAndRoundPassivesFollowTheirEvents()
    {
        var (p, e) = Duel(Assets.Sword, Assets.SkeletonBlade, new[] { "Momentum", "Assassin", "Adrenaline" }, new[] { "Berserk", "RegenOnRoundEnd" });
        var m = p.StatsModifier;
        p.RaiseCardUsed(Assets.Attack, 0);
        Assert.Equal(1.5f, m.damageMult, 4);   // assassin on step 0, no momentum yet
        p.RaiseCardUsed(Assets.Attack, 1);
        Assert.Equal(1.15f, m.damageMult, 4);
        p.RaiseCardUsed(Assets.Attack, 2);
        Assert.Equal(1.3f, m.damageMult, 4);
        p.currentStamina = 50;
        p.RaiseCardUsed(Assets.Dodge, 0);
        Assert.Equal(1f, m.damageMult, 4);
        Assert.Equal(50, p.currentStamina);   // full HP: no adrenaline
        p.currentHP = 20;
        // Adrenaline needs low HP: Dodge at 20 HP adds 15 stamina (50 → 65).
        p.RaiseCardUsed(Assets.Dodge, 1);
        Assert.Equal(65, p.currentStamina);
        p.RaiseCardUsed(Assets.Attack, 0);
        _bus.Raise(new RoundEndEvent { Round = 1 });
        Assert.Equal(1f, m.damageMult, 4);   // the assassin bonus ends with the round

        // Berserk on round start: at 30 of 60 HP the multiplier is 1.25, and at full HP it goes
        // back to 1.
        e.currentHP = 30;
        _bus.Raise(new RoundStartEvent { Round = 2 });
        Assert.Equal(1.25f, e.StatsModifier.damageMult, 4);
        _bus.Raise(new RoundEndEvent { Round = 2 });
        // RegenOnRoundEnd heals 5 (30 → 35); a dead enemy gets nothing, as round 3 checks.
        Assert.Equal(35, e.currentHP);
        e.currentHP = 60;
        _bus.Raise(new RoundStartEvent { Round = 3 });
        Assert.Equal(1f, e.StatsModifier.damageMult, 4);
        e.currentHP = 0;
        _bus.Raise(new RoundEndEvent { Round = 3 });
        Assert.Equal(0, e.currentHP);
    }
}
