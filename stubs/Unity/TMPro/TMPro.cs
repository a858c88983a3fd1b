// Stand-in for TextMesh Pro (namespace TMPro; stubs/Unity): texts keep their text, colour, font and margin; the style sheet holds
// a non-public m_StyleList and TMP_Style a non-public (name, opening, closing) constructor, as ThemeUtility reaches them by reflection.
// A dropdown's click shows its options (a clone of its template, one item an option); an item's click sets value and hides the list;
// its caption shows the chosen option.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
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
        /// <summary>
        /// Gives an empty style sheet made on the first call, where TextMesh Pro returns the
        /// default style sheet named in its TMP Settings asset.
        /// </summary>
        public static TMP_StyleSheet GetStyleSheet() => s_StyleSheet ??= ScriptableObject.CreateInstance<TMP_StyleSheet>();
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        // the template's item (the Toggle in Unity's); its click selects its option
        protected internal class DropdownItem : MonoBehaviour, IPointerClickHandler
        {
            public TMP_Text text;
            public TMP_Dropdown dropdown;
            public int index;
            public void OnPointerClick(PointerEventData eventData) => dropdown.OnSelectItem(index);
        }

        [SerializeField] private int m_Value;
        private GameObject m_Dropdown;
        public TMP_Text captionText;
        public RectTransform template;
        public TMP_Text itemText;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null && options.Count > 0) captionText.text = options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public void Show()
        {
            // No blocker is made behind the list, so it closes only through an item's click or a
            // call to Hide; TMP_Dropdown adds a blocker that hides the list on a click anywhere
            // else.
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            var item = itemText.transform.parent.gameObject;
            if (item.GetComponent<DropdownItem>() == null) item.AddComponent<DropdownItem>().text = itemText;
            m_Dropdown = Instantiate(template.gameObject, transform);
            m_Dropdown.name = "Dropdown List";
            var itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>(true);
            var height = ((RectTransform)itemTemplate.transform).rect.height;
            for (var i = 0; i < options.Count; i++)
            {
                var clone = Instantiate(itemTemplate, itemTemplate.transform.parent);
                clone.text.text = options[i].text;
                clone.dropdown = this;
                clone.index = i;
                ((RectTransform)clone.transform).anchoredPosition -= new Vector2(0, height * i);
            }
            itemTemplate.gameObject.SetActive(false);
            m_Dropdown.SetActive(true);
        }

        public void Hide()
        {
            // Destroys the list at once, where TMP_Dropdown fades it out first and destroys it
            // after the fade.
            if (m_Dropdown != null) Destroy(m_Dropdown);
            m_Dropdown = null;
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }
    }
}
