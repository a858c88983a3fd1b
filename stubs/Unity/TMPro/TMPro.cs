// Stand-in for TextMesh Pro (namespace TMPro; stubs/Unity): texts keep their text, colour, font and margin; the style sheet holds
// a non-public m_StyleList and TMP_Style a non-public (name, opening, closing) constructor, as ThemeUtility reaches them by reflection.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public virtual Vector4 margin { get; set; }
        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_FontAsset : ScriptableObject { }

    [System.Serializable]
    public class TMP_Style
    {
        [SerializeField] private string m_Name;
        [SerializeField] private int m_HashCode;
        [SerializeField] private string m_OpeningDefinition;
        [SerializeField] private string m_ClosingDefinition;

        internal TMP_Style(string styleName, string styleOpeningDefinition, string styleClosingDefinition)
        {
            m_Name = styleName;
            m_OpeningDefinition = styleOpeningDefinition;
            m_ClosingDefinition = styleClosingDefinition;
            RefreshStyle();
        }

        public string name => m_Name;
        public int hashCode => m_HashCode;
        public string styleOpeningDefinition => m_OpeningDefinition;
        public string styleClosingDefinition => m_ClosingDefinition;

        public void RefreshStyle() => m_HashCode = GetHashCode(m_Name);

        internal static int GetHashCode(string s)
        {
            var hash = 0;
            foreach (var c in s ?? "") hash = ((hash << 5) + hash) ^ char.ToUpperInvariant(c);
            return hash;
        }
    }

    public class TMP_StyleSheet : ScriptableObject
    {
        [SerializeField] private List<TMP_Style> m_StyleList = new List<TMP_Style>(1);

        public TMP_Style GetStyle(int hashCode) => m_StyleList.Find(s => s.hashCode == hashCode);
        public TMP_Style GetStyle(string name) => GetStyle(TMP_Style.GetHashCode(name));
        public void RefreshStyles() { foreach (var s in m_StyleList) s.RefreshStyle(); }
    }

    public static class TMP_Settings
    {
        static TMP_StyleSheet s_StyleSheet;
        public static TMP_StyleSheet defaultStyleSheet => GetStyleSheet();
        public static TMP_StyleSheet GetStyleSheet() => s_StyleSheet ??= ScriptableObject.CreateInstance<TMP_StyleSheet>();
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
