using System.Collections;
using TMPro;
using UnityEngine;

// Попап урона (world-space, без Canvas).
// Всплывает вверх над мишенью и плавно исчезает (прозрачность).
// На префабе: 3D Object → Text - TextMeshPro.
[RequireComponent(typeof(TextMeshPro))]
public class DamagePopup : MonoBehaviour
{
    [Header("Animation")]
    [SerializeField] private float duration   = 1f;    // длительность анимации, сек
    [SerializeField] private float riseHeight = 1.5f;  // высота подъёма, м
    [SerializeField] private float riseSpeed  = 1.2f;  // кривая подъёма: 1 = линейно, >1 начинает быстрее и замедляется

    [Header("Style")]
    [SerializeField] private Color damageColor = Color.red;
    [SerializeField] private float fontSize = 5f;

    private TextMeshPro _tmp;
    private Camera      _camera;
    private void Awake()
    {
        _tmp    = GetComponent<TextMeshPro>();
        _camera = Camera.main;
    }

    // Запустить анимацию со значением урона
    public void Play(int amount)
    {
        _tmp.text     = amount.ToString();
        _tmp.color    = damageColor;
        _tmp.fontSize = fontSize;

        StartCoroutine(Animate());
    }

    // Универсальный попап-плашка (например, "Blocked").
    public void PlayLabel(string text, Color color)
    {
        _tmp.text     = text;
        _tmp.color    = color;
        _tmp.fontSize = fontSize * 0.7f;  // чуть меньше, чем обычные попапы с цифрами урона

        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        Vector3 startPos = transform.position;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            // Подъём: быстро вверх в начале, замедляется к концу
            float riseT = 1f - Mathf.Pow(1f - t, riseSpeed);
            transform.position = startPos + Vector3.up * riseT * riseHeight;

            // Всегда смотрит в сторону камеры
            if (_camera != null)
                transform.forward = _camera.transform.forward;

            // Прозрачность: удерживаем первые 50%, затем плавно угасаем
            float alpha = t < 0.5f ? 1f : 1f - (t - 0.5f) * 2f;
            Color c = _tmp.color;
            c.a = alpha;
            _tmp.color = c;

            yield return null;
        }

        Destroy(gameObject);
    }
}
