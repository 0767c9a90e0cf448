/*
 * Builds every card, weapon, skill, animation controller, sound and prefab in code on the first
 * Load and keeps them in static fields, so later loads reuse the same instances. Load picks what
 * to build by checking one sentinel field per group: Attack for the game data, Hover for sounds
 * and controllers, and each prefab field on its own. MakeData must create the cards before the
 * weapons and skills that hold them. Card names each card's animation trigger after its CardType,
 * so every type used appears among the Moves clip names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

// The project's assets: cards, weapons, skills, animation controllers, sounds, prefabs.
// Made once, on first use, and shared by every scene load, as asset files would be.
public static class Assets
{
    /// <summary>
    /// MakeData fills all of these together, and Load checks only Attack for the whole group, so
    /// these fields are meant to be set as one set and never cleared one by one.
    /// </summary>
    public static CardData Attack, Dodge, Parry, Block, Feint, AllIn, SecondWind;
    public static WeaponData Sword, Axe, SkeletonBlade, DragonClaws;
    /// <summary>
    /// Holds 18 skills in this order: PowerStrike and IronSkin, then one per passive tuple in
    /// MakeData, in tuple order.
    /// </summary>
    public static SkillDatabase SkillDatabase;
    /// <summary>
    /// PlayerDefault and EnemyDefault hold no clips. Hero holds only the 2 s EasterEgg clip. The
    /// three battle controllers hold the ten Moves clips.
    /// </summary>
    public static RuntimeAnimatorController PlayerDefault, PlayerBattle, EnemyDefault, EnemyBattle, DragonBattle, Hero;
    /// <summary>
    /// Each clip comes from Sound and is 44100 mono samples at 44100 Hz, one second long.
    /// </summary>
    public static AudioClip Hover, Click, Ambient, DragonIdle, DragonFire, DragonAttack, DragonHit, DragonDeath;
    public static AudioMixer Mixer;
    public static GameObject CardPrefab, DamagePopupPrefab;

    // Battle animation triggers: one 0.5 s clip each (card triggers, Counter, Hit, Death).
    static readonly string[] Moves = { "Attack", "Dodge", "Parry", "Counter", "Block", "Feint", "AllIn", "SecondWind", "Hit", "Death" };

    /// <summary>
    /// SkillDatabase stays null until Load has run MakeData, so calling this earlier throws
    /// NullReferenceException. Scenes passes names such as "PowerStrike" and "Vampirism", which are
    /// the SkillData asset names made here.
    /// </summary>
    public static SkillData Skill(string name) => SkillDatabase.Find(name);

    /// <summary>
    /// Each scene builder that needs assets calls this first. A repeat call rebuilds only the
    /// groups whose sentinel field is still null.
    /// </summary>
    public static void Load()
    {
        if (Attack == null) MakeData();
        // Hover stands for every sound, the mixer and all controllers built by
        // MakeAnimationAndAudio.
        if (Hover == null) MakeAnimationAndAudio();
        // Prefabs are objects: made again if a host reset destroyed them
        if (CardPrefab == null) CardPrefab = Host.AsPrefab(MakeCard());
        // The popup prefab is a bare object with only a DamagePopup component.
        if (DamagePopupPrefab == null)
        {
            var popup = new GameObject("DamagePopup");
            popup.AddComponent<DamagePopup>();
            DamagePopupPrefab = Host.AsPrefab(popup);
        }
    }

    /// <summary>
    /// This is the single factory for every ScriptableObject here. The name it sets becomes the
    /// asset's name, for example "Vampirism" for a passive's SkillData.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject
    {
        T a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    /// <summary>
    /// coef is read differently by card type. Attack cards use it as a damage multiplier
    /// (PowerStrikeCard 1.5). The Block comment below reads it as an armour bonus.
    /// </summary>
    static CardData Card(string name, string cardName, CardType type, int cost, float coef, string counter = null)
    {
        CardData c = Asset<CardData>(name);
        c.cardName = cardName;
        c.cardType = type;
        c.staminaCost = cost;
        c.damageCoefficient = coef;
        // The trigger follows the type, not the asset name, so PowerStrikeCard plays "Attack" and
        // IronSkinCard plays "Block".
        c.animationTrigger = type.ToString();
        // Only Parry passes a counter trigger ("Counter"), which is also one of the Moves clips.
        // Every other card leaves it null.
        c.counterAnimationTrigger = counter;
        return c;
    }

    /// <summary>
    /// Deck sizes are the sums of the counts. Sword has 3+1+1+1+1+1+1 = 9 cards, Axe has
    /// 3+1+1+2+1+1 = 9, SkeletonBlade has 2+1+1 = 4, and DragonClaws has 3+1+1 = 5.
    /// </summary>
    static WeaponData Weapon(string name, string title, int hp, int dmg, int stamina, int reward, params (CardData card, int count)[] cards)
    {
        WeaponData w = Asset<WeaponData>(name);
        w.weaponName = title;
        w.maxHP = hp;
        w.weaponDamage = dmg;
        w.maxStamina = stamina;
        w.currencyReward = reward;
        // Entries are appended in argument order to a freshly created asset. A card listed twice
        // would give two separate entries.
        foreach (var (card, count) in cards)
            w.cardEntries.Add(new WeaponCardEntry { cardData = card, count = count });
        return w;
    }

    /// <summary>
    /// Cards come first because Weapon and Active store references to these exact CardData
    /// instances.
    /// </summary>
    static void MakeData()
    {
        Attack = Card("Attack", "Удар", CardType.Attack, 20, 1f);
        Dodge = Card("Dodge", "Уклонение", CardType.Dodge, 15, 1f);
        Parry = Card("Parry", "Парирование", CardType.Parry, 20, 1f, "Counter");
        Block = Card("Block", "Блок", CardType.Block, 10, 10f);      // coef = бонус брони
        Feint = Card("Feint", "Финт", CardType.Feint, 10, 5f);
        AllIn = Card("AllIn", "Ва-банк", CardType.AllIn, 40, 2f);
        SecondWind = Card("SecondWind", "Второе дыхание", CardType.SecondWind, 0, 2f);

        // The two player weapons give no currency reward. Only the enemy weapons below give one:
        // 50 for the skeleton and 200 for the dragon.
        Sword = Weapon("Sword", "Меч", 100, 20, 100, 0,
            (Attack, 3), (Dodge, 1), (Parry, 1), (Block, 1), (Feint, 1), (AllIn, 1), (SecondWind, 1));
        Axe = Weapon("Axe", "Топор", 120, 25, 90, 0,
            (Attack, 3), (Dodge, 1), (Parry, 1), (Block, 2), (AllIn, 1), (SecondWind, 1));
        SkeletonBlade = Weapon("SkeletonBlade", "Клинок скелета", 60, 10, 60, 50, (Attack, 2), (Block, 1), (Dodge, 1));
        DragonClaws = Weapon("DragonClaws", "Когти дракона", 200, 15, 100, 200, (Attack, 3), (Block, 1), (AllIn, 1));

        // Each active skill carries its own new CardData, separate from the seven base cards.
        // PowerStrike costs 25 stamina at coefficient 1.5, and IronSkin costs 10 with 20 armour.
        var skills = new List<SkillData>
        {
            Active("PowerStrike", "Мощный удар", "Удар оружием ×1.5.", Card("PowerStrikeCard", "Мощный удар", CardType.Attack, 25, 1.5f)),
            Active("IronSkin", "Железная кожа", "Блок: +20 к броне на шаг.", Card("IronSkinCard", "Железная кожа", CardType.Block, 10, 20f)),
        };
        // Один пассивный навык на каждый PassiveEffectType
        (PassiveEffectType type, PassiveTrigger trigger, float value, string title, string text)[] passives =
        {
            (PassiveEffectType.DamageBoost, PassiveTrigger.Constant, 20, "Сила", "Урон +20%."),
            (PassiveEffectType.DefenceBoost, PassiveTrigger.Constant, 5, "Стойкость", "Защита +5."),
            (PassiveEffectType.StaminaBoost, PassiveTrigger.Constant, 20, "Выносливость", "Макс. стамина +20."),
            (PassiveEffectType.StaminaRegenBoost, PassiveTrigger.Constant, 10, "Второе дыхание", "Реген стамины +10."),
            (PassiveEffectType.HPBoost, PassiveTrigger.Constant, 30, "Живучесть", "Макс. HP +30."),
            (PassiveEffectType.StaminaCostReduce, PassiveTrigger.Constant, 5, "Экономия сил", "Карты дешевле на 5 стамины."),
            (PassiveEffectType.Thorns, PassiveTrigger.OnDamaged, 30, "Шипы", "Возвращает 30% полученного урона."),
            (PassiveEffectType.Vampirism, PassiveTrigger.OnDamaged, 25, "Вампиризм", "Лечит 25% нанесённого урона."),
            (PassiveEffectType.Rage, PassiveTrigger.OnDamaged, 10, "Ярость", "Каждый пропущенный удар: урон +10% до конца боя."),
            (PassiveEffectType.LastStand, PassiveTrigger.OnLowHP, 10, "Последний рубеж", "При низком HP: защита +10."),
            (PassiveEffectType.Momentum, PassiveTrigger.OnCardUsed, 15, "Натиск", "Удар подряд: урон +15% за каждый."),
            (PassiveEffectType.RegenOnRoundEnd, PassiveTrigger.OnRoundEnd, 5, "Регенерация", "Конец раунда: +5 HP."),
            (PassiveEffectType.Berserk, PassiveTrigger.OnRoundStart, 50, "Берсерк", "Урон растёт с потерянным HP."),
            (PassiveEffectType.Assassin, PassiveTrigger.OnCardUsed, 50, "Убийца", "Удар первым шагом: урон +50%."),
            (PassiveEffectType.Execution, PassiveTrigger.OnDamaged, 15, "Казнь", "Добивает врага ниже 15% HP."),
            (PassiveEffectType.Adrenaline, PassiveTrigger.OnCardUsed, 30, "Адреналин", "Уклонение при HP ниже 30% возвращает стамину."),
        };
        // Each tuple produces two assets: a PassiveSkillData holding the trigger and number, and a
        // SkillData wrapper of category Passive that points to it.
        foreach (var p in passives)
        {
            // The "Passive" suffix keeps this name apart from the wrapper, which takes the bare
            // enum name, for example "ThornsPassive" versus "Thorns".
            PassiveSkillData data = Asset<PassiveSkillData>(p.type + "Passive");
            data.skillName = p.title;
            data.description = p.text;
            data.trigger = p.trigger;
            // The unit of value depends on the effect. AssassinPassive, for example, adds
            // value/100 to damageMult, so 50 becomes +0.5 on its first-step attack.
            data.value = p.value;
            data.effectType = p.type;
            SkillData s = Asset<SkillData>(p.type.ToString());
            s.skillName = p.title;
            s.description = p.text;
            s.category = SkillCategory.Passive;
            s.passiveData = data;
            skills.Add(s);
        }
        // Final contents: 2 actives plus 16 passives = 18 entries.
        SkillDatabase = Asset<SkillDatabase>("SkillDatabase");
        SkillDatabase.allSkills = skills.ToArray();
    }

    static SkillData Active(string name, string title, string text, CardData card)
    {
        SkillData s = Asset<SkillData>(name);
        s.skillName = title;
        s.description = text;
        s.category = SkillCategory.Active;
        s.cardData = card;
        return s;
    }

    /// <summary>
    /// Sounds and the mixer come first, then the controllers. The battle controllers depend on the
    /// Moves list matching every card trigger and the Parry counter.
    /// </summary>
    static void MakeAnimationAndAudio()
    {
        Hover = Sound("ui_hover");
        Click = Sound("ui_click");
        Ambient = Sound("dungeon_ambient");
        DragonIdle = Sound("dragon_idle");
        DragonFire = Sound("dragon_fire");
        DragonAttack = Sound("dragon_attack");
        DragonHit = Sound("dragon_hit");
        DragonDeath = Sound("dragon_death");
        Mixer = Asset<AudioMixer>("MainMixer");

        PlayerDefault = Controller("PlayerDefault");
        EnemyDefault = Controller("EnemyDefault");
        // The hero controller has no animation events, unlike every battle clip below.
        Hero = Controller("HeroMenu", Clip("EasterEgg", 2f));
        var shared = new List<AnimationClip>();
        // Each of the ten clips is 0.5 s long and calls OnAnimationComplete at 0.5 s, its very
        // last moment.
        foreach (string m in Moves) shared.Add(Clip(m, 0.5f, ("OnAnimationComplete", 0.5f)));
        // The player and enemy controllers get separate arrays that hold the same clip objects, so
        // editing one of these clips changes both.
        PlayerBattle = Controller("PlayerBattle", shared.ToArray());
        EnemyBattle = Controller("EnemyBattle", shared.ToArray());
        // Клипы дракона дополнительно зовут DragonEffectsEmitter
        DragonBattle = Controller("DragonBattle", System.Array.ConvertAll(Moves, m => m switch
        {
            "Attack" => Clip(m, 0.5f, ("OnAttack", 0.1f), ("OnAnimationComplete", 0.5f)),
            "AllIn" => Clip(m, 0.5f, ("OnFire", 0.1f), ("OnFireEnd", 0.4f), ("OnAnimationComplete", 0.5f)),
            "Hit" => Clip(m, 0.5f, ("OnHit", 0f), ("OnAnimationComplete", 0.5f)),
            "Death" => Clip(m, 0.5f, ("OnDeath", 0f), ("OnAnimationComplete", 0.5f)),
            _ => Clip(m, 0.5f, ("OnAnimationComplete", 0.5f)),
        }));
    }

    /// <summary>
    /// The arguments are 44100 samples, 1 channel, 44100 Hz and no streaming, which gives 44100 /
    /// 44100 = 1 s of audio.
    /// </summary>
    static AudioClip Sound(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// Events are added in argument order with times in seconds. Every call here keeps them within
    /// the clip length, the latest being 0.5 s on a 0.5 s clip.
    /// </summary>
    static AnimationClip Clip(string name, float length, params (string function, float time)[] events)
    {
        var clip = new AnimationClip { name = name };
        clip.length = length;
        foreach (var (function, time) in events)
            clip.AddEvent(new AnimationEvent { functionName = function, time = time });
        return clip;
    }

    /// <summary>
    /// A call with no clips, as for the two default controllers, leaves an empty clips array.
    /// </summary>
    static RuntimeAnimatorController Controller(string name, params AnimationClip[] clips)
    {
        var c = new RuntimeAnimatorController { name = name };
        c.animationClips = clips;
        return c;
    }

    // Карта руки: кнопка с именем и ценой (CardHandView делает копию на каждую карту)
    static GameObject MakeCard()
    {
        GameObject go = Make.NewImage("Card", null);
        CardView v = go.AddComponent<CardView>();
        // The root image doubles as the card icon. The name and cost texts start empty, to be
        // filled for each copy.
        v.icon = go.GetComponent<Image>();
        v.button = go.AddComponent<Button>();
        v.nameText = Make.NewText("CardName", go.transform, "");
        v.costText = Make.NewText("CardCost", go.transform, "");
        return go;
    }
}
