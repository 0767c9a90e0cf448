/*
 * Keeps one instance alive across scenes and plays the hover and click sounds as one-shots on its
 * AudioSource.
 */
using UnityEngine;

/// <summary>
/// Звуки интерфейса (наведение и клик) для UIAudioTrigger.
/// Сохраняется между сценами через DontDestroyOnLoad, по аналогии с CurrencyStorage.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UIAudioManager : MonoBehaviour
{
    public static UIAudioManager Instance { get; private set; }

    [Header("Clips")]
    public AudioClip hoverClip;
    public AudioClip clickClip;

    private AudioSource _source;

    private void Awake()
    {
        // A later copy destroys its own object, so the first instance stays in use.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        _source = GetComponent<AudioSource>();
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a duplicate does not
        // unset it.
        if (Instance == this) Instance = null;
    }

    public void PlayHover()
    {
        // A missing clip is skipped silently; one-shots may overlap.
        if (hoverClip) _source.PlayOneShot(hoverClip);
    }

    public void PlayClick()
    {
        if (clickClip) _source.PlayOneShot(clickClip);
    }
}
