/*
 * Runs a weapon-choice screen. Show resets and opens it and frees the cursor. Clicking a card
 * marks that option and reveals its description, its model and the enter button. The enter button
 * gives the chosen WeaponData to the player, resets the world through the injected WorldResetter
 * and fades the panel out. ApplyWeaponByName sets the player's weapon and visible model from a
 * name without opening the menu. _selected, set only by card clicks, is what the enter step reads.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using VContainer.Unity;

public class WeaponSelectMenuUI : MonoBehaviour
{
    [System.Serializable]
    public class WeaponOption
    {
        public WeaponData weaponData;
        [TextArea] public string description;
        public GameObject weaponModelObject;

        public Button cardButton;
        public GameObject selectedHighlight;
    }

    [Header("Fade")]
    public float fadeDuration = 0.4f;

    [Header("Options")]
    public WeaponOption[] options;

    [Header("UI")]
    public Button enterButton;
    public TextMeshProUGUI descriptionText;
    public CanvasGroup canvasGroup;

    [Header("Player")]
    public PlayerBattleEntity player;

    public static bool ShowOnNewGame = false;
    private WeaponOption _selected;
    private ThirdPersonController _controller;
    private WorldResetter _worldResetter;

    /// <summary>
    /// VContainer method injection supplies the controller and the world resetter.
    /// </summary>
    [Inject]
    private void Construct(ThirdPersonController controller, WorldResetter worldResetter)
    {
        _controller = controller;
        _worldResetter = worldResetter;
    }

    private void Awake()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < options.Length; i++)
        {
            // The option is copied into a local for each loop pass, so each card's listener keeps
            // its own option.
            WeaponOption opt = options[i];
            opt.cardButton?.onClick.AddListener(() => OnWeaponSelected(opt));
            if (opt.selectedHighlight) opt.selectedHighlight.SetActive(false);
        }

        if (enterButton)
        {
            enterButton.gameObject.SetActive(false);
            enterButton.onClick.AddListener(OnEnterDungeon);
        }
        if (descriptionText) descriptionText.gameObject.SetActive(false);
    }

    public void Show(PlayerBattleEntity playerEntity)
    {
        player = playerEntity;
        _selected = null;

        foreach (var opt in options)
        {
            if (opt.selectedHighlight) opt.selectedHighlight.SetActive(false);
            opt.weaponModelObject?.SetActive(false);
        }

        if (enterButton) enterButton.gameObject.SetActive(false);
        if (descriptionText) descriptionText.gameObject.SetActive(false);

        // Player movement is turned off and the cursor is unlocked so the cards can be clicked.
        if (_controller) _controller.enabled = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        gameObject.SetActive(true);
        // The alpha is reset because an earlier enter sequence faded it to 0.
        if (canvasGroup) canvasGroup.alpha = 1f;
    }

    private void OnWeaponSelected(WeaponOption opt)
    {
        _selected = opt;

        foreach (var o in options)
            if (o.selectedHighlight) o.selectedHighlight.SetActive(o == opt);

        if (descriptionText)
        {
            descriptionText.gameObject.SetActive(true);
            descriptionText.text = opt.description;
        }

        foreach (var o in options)
            o.weaponModelObject?.SetActive(o == opt);

        if (enterButton) enterButton.gameObject.SetActive(true);
    }

    public void ApplyWeaponByName(string weaponName)
    {
        if (string.IsNullOrEmpty(weaponName)) return;

        foreach (var opt in options)
        {
            // Options are matched by the WeaponData object's name, and every model that does not
            // match is hidden. An unknown name therefore hides all models and leaves the weapon
            // unchanged. player must already be assigned.
            bool match = opt.weaponData != null && opt.weaponData.name == weaponName;
            opt.weaponModelObject?.SetActive(match);
            if (match && opt.weaponData != null)
                player.weapon = opt.weaponData;
        }
    }

    public void OnEnterDungeon()
    {
        if (_selected == null) return;
        // The button is hidden at once so the enter sequence cannot be started twice while it
        // runs.
        if (enterButton) enterButton.gameObject.SetActive(false);
        EnterSequenceAsync().Forget();
    }

    private async UniTaskVoid EnterSequenceAsync()
    {
        if (_selected.weaponData != null)
            player.weapon = _selected.weaponData;

        if (_worldResetter == null)
        {
            Debug.LogError("[WeaponSelectMenuUI] WorldResetter не найден!");
            return;
        }

        // The world is reset before the fade starts. The fade takes no cancellation token, and the
        // panel is deactivated only after the fade ends.
        _worldResetter.ResetWorld();

        if (canvasGroup != null)
            await UIAnimUtils.FadeCanvasGroup(canvasGroup, 1f, 0f, fadeDuration);

        gameObject.SetActive(false);
    }
}
