// Stand-in for Unity's UnityEngine.UI widgets: Graphic, Image, Text, Selectable, Button, Slider and a simple layout group.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Graphic : UIBehaviour
{
    [field: SerializeField] public Color color { get; set; } = Color.white;
    /// <summary>
    /// Unity's getter falls back to the default material when none is set; this stub returns null
    /// then.
    /// </summary>
    [field: SerializeField] public Material material { get; set; }
}

public class MaskableGraphic : Graphic { }

public class Image : MaskableGraphic
{
    [field: SerializeField] public Sprite sprite { get; set; }
}

public class Text : MaskableGraphic
{
    [SerializeField] string _text = "";
    public virtual string text { get => _text; set => _text = value ?? ""; }
    [field: SerializeField] public int fontSize { get; set; } = 14;
}

public class Selectable : UIBehaviour
{
    [field: SerializeField] public bool interactable { get; set; } = true;
    [field: SerializeField] public Graphic targetGraphic { get; set; }
    public virtual bool IsInteractable() => interactable && !GetComponentsInParent<CanvasGroup>(true).Any(g => g.enabled && !g.interactable);
}

public class Button : Selectable, IPointerClickHandler
{
    [Serializable] public class ButtonClickedEvent : UnityEvent { }
    [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
    }
}

public class Slider : Selectable
{
    [Serializable] public class SliderEvent : UnityEvent<float> { }
    [SerializeField] float _min, _max = 1f, _value;
    [field: SerializeField] public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    public float minValue { get => _min; set { _min = value; Set(_value, true); } }
    public float maxValue { get => _max; set { _max = value; Set(_value, true); } }
    public float value { get => _value; set => Set(value, true); }
    public void SetValueWithoutNotify(float input) => Set(input, false);
    void Set(float v, bool notify)
    {
        v = Mathf.Clamp(v, _min, _max);
        if (_value == v) return;
        _value = v;
        if (notify) onValueChanged.Invoke(v);
    }
}

// While enabled, places its active children at the end of each frame: anchoredPosition.x = i * spacing.
[RequireComponent(typeof(RectTransform))]
public abstract class LayoutGroup : UIBehaviour
{
    internal static void LayoutAll()
    {
        foreach (var l in World.behaviours.OfType<HorizontalOrVerticalLayoutGroup>().ToArray())
        {
            if (!l.isActiveAndEnabled) continue;
            int i = 0;
            foreach (var r in l.transform.kids.Where(k => k.go.activeSelf).OfType<RectTransform>().ToArray())
            {
                var p = r.anchoredPosition;
                // Unity also adds padding and each earlier child's width and may resize children;
                // here x steps by spacing alone, and y and sizes stay as they are.
                p.x = i++ * l.spacing;
                r.anchoredPosition = p;
            }
        }
    }
}

public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
{
    [field: SerializeField] public float spacing { get; set; }
}
public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
