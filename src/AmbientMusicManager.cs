/*
 * Fades a looping AudioSource in and out for as long as the object exists. Awake prepares the
 * source to be silent and looping. Start begins playback and launches a background loop that
 * cycles through a fade-in, a random audible hold, a fade-out and a random silence. The clip keeps
 * playing underneath, and only the volume changes, so after a silence the track resumes mid-way
 * instead of restarting. OnDestroy cancels the shared token, which ends whichever wait or fade is
 * running.
 */
using System.Threading;
using UnityEngine;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(AudioSource))]
public class AmbientMusicManager : MonoBehaviour
{
    [Header("Трек")]
    [Tooltip("Ambient-клип. Если не задан — AudioSource должен иметь clip в инспекторе.")]
    public AudioClip clip;

    [Header("Время затухания")]
    [Tooltip("Длительность плавного появления / затухания, сек.")]
    public float fadeDuration = 3f;

    [Header("Время звучания до затухания")]
    [Tooltip("Минимальное время (сек) непрерывного звучания перед следующим затуханием.")]
    public float audibleDurationMin = 20f;
    [Tooltip("Максимальное время (сек) непрерывного звучания перед следующим затуханием.")]
    public float audibleDurationMax = 40f;

    [Header("Тишина между появлениями")]
    [Tooltip("Минимальное время (сек) тишины.")]
    public float silentDurationMin = 5f;
    [Tooltip("Максимальное время (сек) тишины.")]
    public float silentDurationMax = 15f;

    private AudioSource _source;
    private CancellationTokenSource _cts;

    private void Awake()
    {
        _source            = GetComponent<AudioSource>();
        // Volume starts at 0 so the first fade-in rises from silence, and looping keeps the clip
        // running through every silent phase.
        _source.loop       = true;
        _source.playOnAwake = false;
        _source.volume     = 0f;

        if (clip != null)
            _source.clip = clip;
    }

    private void Start()
    {
        _source.Play();
        _cts = new CancellationTokenSource();
        AmbientLoopAsync(_cts.Token).Forget();
    }

    private void OnDestroy()
    {
        _cts?.Cancel();
        _cts?.Dispose();
    }

    private async UniTaskVoid AmbientLoopAsync(CancellationToken token)
    {
        try
        {
            // Первое появление
            await FadeSourceAsync(0f, 1f, fadeDuration, token);

            while (!token.IsCancellationRequested)
            {
                // Звучим долго (случайно 20–40 сек)
                float audible = Random.Range(audibleDurationMin, audibleDurationMax);
                // Random.Range on floats can return either bound. The seconds are truncated to
                // whole milliseconds, so 27.3456 s becomes a 27345 ms delay. Cancelling the token
                // throws OperationCanceledException, which the catch below swallows.
                await UniTask.Delay((int)(audible * 1000), cancellationToken: token);

                // Затухаем
                await FadeSourceAsync(1f, 0f, fadeDuration, token);

                // Тишина
                float silent = Random.Range(silentDurationMin, silentDurationMax);
                await UniTask.Delay((int)(silent * 1000), cancellationToken: token);

                // Появляемся снова
                await FadeSourceAsync(0f, 1f, fadeDuration, token);
            }
        }
        catch (System.OperationCanceledException) { }
    }

    private async UniTask FadeSourceAsync(float from, float to, float duration, CancellationToken token)
    {
        float elapsed    = 0f;
        _source.volume   = from;

        // If duration is 0 or less, the loop never runs and the volume jumps straight to the
        // target. Lerp clamps its factor, so an overshoot on the last frame (elapsed 3.01 of 3)
        // still gives exactly the target volume.
        while (elapsed < duration && !token.IsCancellationRequested)
        {
            elapsed          += Time.deltaTime;
            _source.volume    = Mathf.Lerp(from, to, elapsed / duration);
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }

        if (!token.IsCancellationRequested)
            _source.volume = to;
    }
}
