/*
 * Builds a card for each skill held in InheritanceStorage and shows the menu. The next-life button
 * hides the menu and opens weapon selection for the player remembered by the latest Show call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

/// <summary>
/// Меню наследования после смерти: показывает навыки, которые перейдут в следующую жизнь,
/// и кнопку начала новой жизни (открывает выбор оружия).
/// </summary>
public class InheritanceMenuUI : MonoBehaviour
{
    [Header("Skill Cards")]
    [Tooltip("Контейнер для карточек наследуемых навыков")]
    public Transform skillContainer;
    [Tooltip("Префаб карточки с InventorySkillCardView")]
    public GameObject skillCardPrefab;

    [Header("UI")]
    [Tooltip("Кнопка 'Новая жизнь'")]
    public Button nextLifeButton;

    private WeaponSelectMenuUI _weaponSelectMenu;
    private PlayerBattleEntity _player;
    private readonly List<GameObject> _skillCards = new();

    /// <summary>
    /// Called by VContainer injection to supply the weapon selection menu that OnNextLife opens.
    /// </summary>
    [Inject]
    private void Construct(WeaponSelectMenuUI weaponSelectMenu)
    {
        _weaponSelectMenu = weaponSelectMenu;
    }

    private void Awake()
    {
        // Starts hidden, so the menu appears only through Show; the button listener is attached
        // once here.
        gameObject.SetActive(false);
        if (nextLifeButton) nextLifeButton.onClick.AddListener(OnNextLife);
    }

    public void Show(PlayerBattleEntity player)
    {
        _player = player;

        // Убираем старые карточки
        foreach (var c in _skillCards) Destroy(c);
        // Clearing after destroying lets repeated Show calls rebuild the list instead of stacking
        // old cards.
        _skillCards.Clear();

        foreach (var skill in InheritanceStorage.Instance.AliveSkillList)
        {
            var go = Instantiate(skillCardPrefab, skillContainer);
            var view = go.GetComponent<InventorySkillCardView>();
            // The card is kept and tracked even without an InventorySkillCardView, just left
            // unfilled.
            view?.Initialize(skill);
            _skillCards.Add(go);
        }

        gameObject.SetActive(true);
    }

    private void OnNextLife()
    {
        gameObject.SetActive(false);
        // Сброс мира выполнит WeaponSelectMenuUI по кнопке входа
        _weaponSelectMenu.Show(_player);
    }
}
