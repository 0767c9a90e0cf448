/*
 * Shows a set of upgrade cards, lets the player pick one and applies it through
 * WeaponUpgradeTracker. The first click selects a card, and a second click on the same card
 * confirms it. Confirming fades the panel out, hides it and then calls the callback given to Show.
 * Both fades share one CancellationTokenSource field, so starting a new fade cancels the one in
 * progress.
 */
using System.Threading;
using UnityEngine;
using Cysharp.Threading.Tasks;
using UnityEngine.Timeline;

public class WeaponUpgradePanel : MonoBehaviour
{
    [SerializeField] private WeaponUpgradeCardUI[] cards = new WeaponUpgradeCardUI[3];

    [Header("Fade")]
    [SerializeField] private float fadeInDuration  = 0.4f;
    [SerializeField] private float fadeOutDuration = 0.25f;

    private CanvasGroup _canvasGroup;
    private PlayerBattleEntity _player;
    private System.Action _onConfirmed;
    private WeaponUpgrade[] _upgrades;
    private int _selectedIndex = -1;
    private CancellationTokenSource _fadeCts;

    private void Awake()
    {
        // An existing CanvasGroup is reused, or one is added, because both fades depend on it.
        _canvasGroup = TryGetComponent(out CanvasGroup group)
            ? group : gameObject.AddComponent<CanvasGroup>();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _fadeCts?.Cancel();
        _fadeCts?.Dispose();
    }

    public void Show(WeaponUpgrade[] upgrades, PlayerBattleEntity player, System.Action onConfirmed)
    {
        _player      = player;
        _onConfirmed = onConfirmed;
        _upgrades    = upgrades;
        _selectedIndex = -1;

        // upgrades must hold at least cards.Length entries, which is three by default. Each card
        // receives the upgrade at its own index.
        for (int i = 0; i < cards.Length; i++)
        {
            int idx = i;
            cards[i].Setup(upgrades[i], () => OnCardClicked(idx));
        }

        gameObject.SetActive(true);
        // The running fade is cancelled first so that only the newest fade finishes its closing
        // steps.
        _fadeCts?.Cancel();
        _fadeCts?.Dispose();
        _fadeCts = new CancellationTokenSource();
        FadeInAsync(_fadeCts.Token).Forget();
    }

    private void OnCardClicked(int index)
    {
        if (_selectedIndex == index)
        {
            Confirm(index);
            return;
        }

        // The previous card is unmarked so only one card is highlighted at a time.
        if (_selectedIndex >= 0)
            cards[_selectedIndex].SetSelected(false);

        _selectedIndex = index;
        cards[index].SetSelected(true);
    }

    private void Confirm(int index)
    {
        WeaponUpgradeTracker.Instance?.ApplyUpgrade(_upgrades[index], _player);
        _fadeCts?.Cancel();
        _fadeCts?.Dispose();
        _fadeCts = new CancellationTokenSource();
        FadeOutAsync(_onConfirmed, _fadeCts.Token).Forget();
    }

    private async UniTaskVoid FadeInAsync(CancellationToken token)
    {
        _canvasGroup.interactable    = false;
        _canvasGroup.blocksRaycasts  = false;
        await UIAnimUtils.FadeCanvasGroup(_canvasGroup, 0f, 1f, fadeInDuration, token);
        // Input is turned on only if the fade-in ended without cancellation. A cancelled fade
        // leaves the panel to the newer fade.
        if (!token.IsCancellationRequested)
        {
            _canvasGroup.interactable   = true;
            _canvasGroup.blocksRaycasts = true;
        }
    }

    private async UniTaskVoid FadeOutAsync(System.Action onComplete, CancellationToken token)
    {
        // Input is blocked at once so no card can be clicked or confirmed again while the panel
        // fades out.
        _canvasGroup.interactable   = false;
        _canvasGroup.blocksRaycasts = false;
        await UIAnimUtils.FadeCanvasGroup(_canvasGroup, 1f, 0f, fadeOutDuration, token);
        if (!token.IsCancellationRequested)
        {
            gameObject.SetActive(false);
            onComplete?.Invoke();
        }
    }
}
