/*
 * Gives the Image on this object its own material built from the "UI/Outline" shader and drives
 * that material's outline color and width. OnEnable creates the material, and OnDisable destroys
 * it and puts back the Image's earlier material, so these two calls must stay paired. Update
 * combines a base color and width with an optional sine pulse and a decaying burst started by
 * TriggerBurst. It passes the result to ApplyOutline, which writes to the material only when a
 * value has changed. OnValidate clamps inspector values and refreshes the material while editing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class UIOutline : MonoBehaviour
{
    /// <summary>
    /// Property IDs are looked up once, so each apply avoids a string lookup.
    /// </summary>
    private static readonly int OutlineColorId = Shader.PropertyToID("_OutlineColor");
    private static readonly int OutlineWidthId = Shader.PropertyToID("_OutlineWidth");

    [Header("Base")]
    [Tooltip("Базовый цвет обводки")]
    public Color outlineColor = Color.white;
    [Tooltip("Базовая толщина обводки")]
    [Range(0f, 10f)]
    public float outlineWidth = 1f;

    [Header("Pulse")]
    [Tooltip("Включить пульсацию обводки")]
    public bool pulseEnabled = true;
    [Tooltip("Скорость пульсации")]
    [Range(0.1f, 20f)]
    public float pulseSpeed = 2f;
    [Tooltip("Добавочная толщина в пике пульса")]
    [Range(0f, 10f)]
    public float pulseWidthAmplitude = 1f;
    [Tooltip("Цвет, к которому уходит пульс")]
    public Color pulseColor = new Color(0.5f, 1f, 1f, 1f);
    [Tooltip("Сила смешивания цвета в пульсе")]
    [Range(0f, 1f)]
    public float pulseColorBlend = 0.35f;

    [Header("Burst")]
    [Tooltip("Дополнительная толщина для краткого всплеска")]
    [Range(0f, 20f)]
    public float burstExtraWidth = 2.5f;
    [Tooltip("Длительность всплеска (сек)")]
    [Range(0.01f, 1f)]
    public float burstDuration = 0.2f;

    [Tooltip("Показывать анимацию в редакторе")]
    public bool previewInEditMode;

    private Image _image;
    /// <summary>
    /// This material belongs to this component. CreateMaterial and OnDisable destroy it before
    /// dropping the reference, and they use DestroyImmediate outside Play mode, where Destroy
    /// cannot be used.
    /// </summary>
    private Material _instantiatedMaterial;
    /// <summary>
    /// This is the material the Image used before this component replaced it. OnDisable restores
    /// it.
    /// </summary>
    private Material _previousMaterial;
    private float _burstTimer;
    /// <summary>
    /// These start at -1 so the first comparison in ApplyOutline does not match the real values.
    /// </summary>
    private Color _lastAppliedColor = new Color(-1f, -1f, -1f, -1f);
    private float _lastAppliedWidth = -1f;

    private void OnEnable()
    {
        _image = GetComponent<Image>();
        _previousMaterial = _image != null ? _image.material : null;
        CreateMaterial();
    }

    private void OnDisable()
    {
        if (_instantiatedMaterial != null)
        {
            if (Application.isPlaying)
            {
                Destroy(_instantiatedMaterial);
            }
            else
            {
                DestroyImmediate(_instantiatedMaterial);
            }

            _instantiatedMaterial = null;
        }

        if (_image != null)
        {
            _image.material = _previousMaterial;
        }

        _previousMaterial = null;
    }

    private void OnValidate()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        outlineWidth = Mathf.Max(0f, outlineWidth);
        pulseSpeed = Mathf.Max(0.1f, pulseSpeed);
        pulseWidthAmplitude = Mathf.Max(0f, pulseWidthAmplitude);
        pulseColorBlend = Mathf.Clamp01(pulseColorBlend);
        burstExtraWidth = Mathf.Max(0f, burstExtraWidth);
        burstDuration = Mathf.Max(0.01f, burstDuration);

        if (_instantiatedMaterial != null)
        {
            ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), false);
        }
        else if (Application.isEditor && _image != null && _image.material != null && _image.material.shader.name == "UI/Outline"
                 && _image.material.hideFlags == HideFlags.HideAndDontSave)
        {
            // This component holds no material reference here, but the Image already carries a
            // hidden UI/Outline material. That material is adopted instead of building another
            // one.
            _instantiatedMaterial = _image.material;
            ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), false);
        }
    }

    private void Update()
    {
        if (_instantiatedMaterial == null)
        {
            return;
        }

        // Outside Play mode with preview off, only the static base values are shown, and the burst
        // timer is not advanced.
        if (!Application.isPlaying && !previewInEditMode)
        {
            ApplyOutline(outlineColor, outlineWidth, false);
            return;
        }

        if (_burstTimer > 0f)
        {
            _burstTimer -= GetDeltaTime();
        }

        ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), false);
    }

    private void CreateMaterial()
    {
        if (_image == null)
        {
            return;
        }

        Shader shader = Shader.Find("UI/Outline");
        if (shader == null)
        {
            Debug.LogWarning("Shader 'UI/Outline' not found. Make sure the shader is included in the project.");
            return;
        }

        // A material from an earlier call is destroyed before it is replaced, so repeated calls do
        // not pile up hidden materials that nothing references.
        if (_instantiatedMaterial != null)
        {
            if (Application.isPlaying)
            {
                Destroy(_instantiatedMaterial);
            }
            else
            {
                DestroyImmediate(_instantiatedMaterial);
            }
        }

        _instantiatedMaterial = new Material(shader);
        // HideAndDontSave keeps the generated material out of the hierarchy and out of saved scene
        // data.
        _instantiatedMaterial.hideFlags = HideFlags.HideAndDontSave;
        _image.material = _instantiatedMaterial;
        ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), true);
    }

    private float GetDeltaTime()
    {
        // In Play mode, unscaled time is used, so the pulse and burst keep running when
        // Time.timeScale is 0.
        return Application.isPlaying ? Time.unscaledDeltaTime : Time.deltaTime;
    }

    private float GetTimeValue()
    {
        return Application.isPlaying ? Time.unscaledTime : Time.realtimeSinceStartup;
    }

    private Color ComputeCurrentColor()
    {
        if (!pulseEnabled)
        {
            return outlineColor;
        }

        // This maps the sine into the range 0..1. For example, sin = 0 gives 0.5, and with
        // pulseColorBlend 0.35 the color moves 0.175 of the way toward pulseColor.
        float pulse = (Mathf.Sin(GetTimeValue() * pulseSpeed) + 1f) * 0.5f;
        return Color.Lerp(outlineColor, pulseColor, pulse * pulseColorBlend);
    }

    private float ComputeCurrentWidth()
    {
        float width = outlineWidth;

        if (pulseEnabled)
        {
            // With the default values, the width swings between 1 and 2, and a pulse of 0.5 adds
            // 0.5.
            float pulse = (Mathf.Sin(GetTimeValue() * pulseSpeed) + 1f) * 0.5f;
            width += pulse * pulseWidthAmplitude;
        }

        if (_burstTimer > 0f)
        {
            // The burst width decays linearly with the time left. Right after TriggerBurst with
            // duration 0.2 it adds the full 2.5, and with 0.1 left it adds 1.25.
            float t = Mathf.Clamp01(_burstTimer / burstDuration);
            width += burstExtraWidth * t;
        }

        return Mathf.Max(0f, width);
    }

    private void ApplyOutline(Color color, float width, bool force = false)
    {
        if (_instantiatedMaterial == null)
        {
            return;
        }

        // The color is compared exactly and the width within 0.0001. The force flag bypasses this
        // check, so the public setters always write.
        if (!force &&
            _lastAppliedColor.Equals(color) &&
            Mathf.Abs(_lastAppliedWidth - width) < 0.0001f)
        {
            return;
        }

        _instantiatedMaterial.SetColor(OutlineColorId, color);
        _instantiatedMaterial.SetFloat(OutlineWidthId, width);
        _lastAppliedColor = color;
        _lastAppliedWidth = width;
    }

    public void SetOutline(Color color, float width)
    {
        outlineColor = color;
        outlineWidth = Mathf.Max(0f, width);
        // The value is applied with force right away instead of waiting for the next Update.
        ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), true);
    }

    public void SetPulseEnabled(bool isEnabled)
    {
        pulseEnabled = isEnabled;
        ApplyOutline(ComputeCurrentColor(), ComputeCurrentWidth(), true);
    }

    public void TriggerBurst()
    {
        // Because of Max, a new burst never shortens one already running. It restarts the burst at
        // full duration.
        _burstTimer = Mathf.Max(_burstTimer, burstDuration);
    }
}
