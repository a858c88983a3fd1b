/*
 * Editor and runtime font preview. Every TMP_Text under a container is switched to whichever font
 * asset the dropdown selects. OnValidate fills the dropdown from the font list in the same order,
 * so a dropdown index is also a list index.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public class FontTester : MonoBehaviour
    {
        [SerializeField] private List<TMP_FontAsset> fontAssets;
        [SerializeField] private RectTransform container;
        [SerializeField] private TMP_Dropdown dropdown;

        private List<TMP_Text> _texts = new();

        private void OnEnable()
        {
            // Texts are gathered once per enable, so texts added later are not restyled until the
            // next enable.
            _texts = container.GetComponentsInChildren<TMP_Text>().ToList();
            dropdown.onValueChanged.AddListener(OnDropdownSelected);
            // Applies the first font straight away so the preview matches the dropdown's initial
            // entry.
            OnDropdownSelected(0);
        }

        private void OnDisable()
        {
            dropdown.onValueChanged.RemoveListener(OnDropdownSelected);
        }

        private void OnDropdownSelected(int selected)
        {
            foreach (var text in _texts)
            {
                text.font = fontAssets[selected];
            }
        }

        /// <summary>
        /// Runs in the editor when the inspector changes, and rebuilds the options from asset
        /// names.
        /// </summary>
        private void OnValidate()
        {
            var options = new List<TMP_Dropdown.OptionData>();
            
            foreach (var asset in fontAssets)
            {
                options.Add(new TMP_Dropdown.OptionData() { text = asset.name });
            }

            dropdown.options = options;
        }
    }
}
