// Stand-in for TextMesh Pro (TMPro): TMP_Text with text, colour, size and SetText("{0}") number formatting.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public abstract class TMP_Text : MaskableGraphic
{
    [SerializeField] string _text = "";
    public virtual string text { get => _text; set => _text = value ?? ""; }
    [field: SerializeField] public float fontSize { get; set; } = 36f;
    public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

    public void SetText(string sourceText, float arg0) => SetText(sourceText, arg0, 0, 0);

    // "{0}" prints the number rounded to a whole one; "{0:2}" with that many decimals, as TMP does.
    public void SetText(string sourceText, float arg0, float arg1, float arg2)
    {
        float[] args = { arg0, arg1, arg2 };
        text = Regex.Replace(sourceText ?? "", @"\{([0-2])(?::(\d))?\}", m =>
        {
            int dec = m.Groups[2].Success ? m.Groups[2].Value[0] - '0' : 0;
            return System.Math.Round(args[m.Groups[1].Value[0] - '0'], dec, System.MidpointRounding.AwayFromZero).ToString("F" + dec, CultureInfo.InvariantCulture);
        });
    }
}

public class TextMeshProUGUI : TMP_Text { }
public class TextMeshPro : TMP_Text { }
