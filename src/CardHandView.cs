using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Рука игрока в бою: карты из префаба, выбор кликом через PlayerBattleEntity,
/// после подтверждения карты уходят из руки по шагам раунда.
/// </summary>
public class CardHandView : MonoBehaviour
{
    [Header("Cards")]
    [Tooltip("Префаб карты с CardView")]
    public GameObject cardPrefab;
    [Tooltip("Контейнер карт (с HorizontalLayoutGroup и HotbarAnimator)")]
    public Transform cardContainer;
    public HotbarAnimator hotbarAnimator;

    [Header("Selection")]
    [Tooltip("На сколько поднимается выбранная карта (px)")]
    public float selectedRaise = 30f;

    private readonly List<CardInstance> _hand = new List<CardInstance>();
    private readonly List<CardView> _views = new List<CardView>();
    private readonly List<CardInstance> _confirmed = new List<CardInstance>();

    public void ShowHand(List<CardInstance> hand)
    {
        foreach (var view in _views)
        {
            // Выключаем сразу: Destroy отложен до конца кадра, а лайаут не должен их учитывать
            view.gameObject.SetActive(false);
            Destroy(view.gameObject);
        }
        _views.Clear();
        _hand.Clear();
        _confirmed.Clear();

        foreach (var card in hand)
        {
            var view = Instantiate(cardPrefab, cardContainer).GetComponent<CardView>();
            view.Setup(card.Data, selectedRaise);
            view.button.onClick.AddListener(() => OnCardClicked(card));
            _hand.Add(card);
            _views.Add(view);
        }

        hotbarAnimator.PlayDealAnimation(new List<CardView>(_views));
    }

    public void SetInteractable(bool interactable)
    {
        foreach (var view in _views)
            view.button.interactable = interactable;
    }

    /// <summary>Запоминает порядок подтверждённых карт: шаг i — карта i.</summary>
    public void PlayConfirmAnimation(List<CardInstance> selected)
    {
        _confirmed.Clear();
        _confirmed.AddRange(selected);
    }

    /// <summary>Карта шага разыграна — убираем её из руки.</summary>
    public void PlayStepCard(int step)
    {
        if (step >= _confirmed.Count) return;

        int i = _hand.IndexOf(_confirmed[step]);
        if (i < 0) return;

        Destroy(_views[i].gameObject);
        _views.RemoveAt(i);
        _hand.RemoveAt(i);
    }

    private void OnCardClicked(CardInstance card)
    {
        var player = PlayerBattleEntity.Instance;
        if (player == null) return;

        if (player.selectedCards.Contains(card)) player.DeselectCard(card);
        else                                     player.TrySelectCard(card);

        // Показываем выбор: выбранные карты подняты
        for (int i = 0; i < _hand.Count; i++)
            _views[i].SetSelected(player.selectedCards.Contains(_hand[i]));
    }
}
