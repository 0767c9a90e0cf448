/*
 * Shows one weapon upgrade as a clickable card, with label text taken from the upgrade, a
 * background tinted by rarity, and a selection overlay toggled by SetSelected. Setup can be called
 * again on the same card, because it resets selection and replaces the button's listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponUpgradeCardUI : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private TextMeshProUGUI statLabel;
    [SerializeField] private TextMeshProUGUI rarityLabel;
    [SerializeField] private GameObject selectedOverlay;
    [SerializeField] private Button button;

    private static readonly Color ColWhite = new(0.82f, 0.82f, 0.82f);
    private static readonly Color ColBlue  = new(0.28f, 0.6f, 1.0f);
    private static readonly Color ColGold  = new(1.0f, 0.82f, 0.1f);

    public void Setup(WeaponUpgrade upgrade, System.Action onClick)
    {
        if (statLabel)   statLabel.text   = $"{upgrade.StatDisplayName()} +{upgrade.value}";
        if (rarityLabel) rarityLabel.text = upgrade.RarityDisplayName();

        // Any rarity other than Blue and Gold falls back to the grey-white tint.
        if (background)
            background.color = upgrade.rarity switch
            {
                UpgradeRarity.Blue => ColBlue,
                UpgradeRarity.Gold => ColGold,
                _                  => ColWhite,
            };

        SetSelected(false);

        // Clearing old listeners first stops a reused card from also invoking earlier callbacks.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => onClick?.Invoke());
    }

    public void SetSelected(bool selected)
    {
        if (selectedOverlay)
            selectedOverlay.SetActive(selected);
    }
}
