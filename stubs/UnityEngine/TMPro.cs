// Stand-in for the Unity engine (not the real engine): TextMesh Pro text components and their enums.
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    /// <summary>Horizontal part: Left 1, Center 2, Right 4, Justified 8, Flush 16, GeoAligned 32; vertical: Top 256, Middle 512, Bottom 1024, Baseline 2048, Midline 4096, Capline 8192.</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, TopGeoAligned = 288
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
