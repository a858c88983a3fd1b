using System;
using System.Collections.Generic;
using BraviLor.Scripts.Models.App;
using BraviLor.Scripts.Models.ApiModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header row of column labels. Clicking a label raises OnSelected for a built-in property, or
/// OnCustomSelected with the custom field id.
/// </summary>
public class AvailabilityHeaderView : MonoBehaviour
{
    public static Action<PlotListingPropertyType> OnSelected;
    public static Action<int> OnCustomSelected;

    [SerializeField] 
    private TextMeshProUGUI prefab;
    
    /// <summary>
    /// Each call appends columns. The maps are keyed by property type or custom id, so a key
    /// repeated across calls or settings makes Add throw.
    /// </summary>
    public void SetListingSetting(List<PlotListingSettings> listingSettings)
    {
        foreach (var columnSetting in listingSettings)
        {
            var column = CreateHeaderColumn();
            // flexibleWidth shares space relative to sibling columns, so Percentage values act as
            // weights rather than absolute widths.
            column.gameObject.GetComponent<LayoutElement>().flexibleWidth = columnSetting.Percentage;
            // Order is applied as each column is created, so placing a later column can shift ones
            // placed earlier.
            column.transform.SetSiblingIndex(columnSetting.Order);
            column.text = columnSetting.DisplayName;

            if (columnSetting.PropertyType == PlotListingPropertyType.CustomPlotField)
            {
                column.GetComponent<Button>().onClick.AddListener
                (
                    delegate
                    {
                        // The foreach variable is fresh per iteration, so each button reports its
                        // own setting.
                        OnCustomSelected?.Invoke(columnSetting.CustomFieldId.GetValueOrDefault());
                    }
                );
                
                // A missing CustomFieldId becomes 0 both here and in the click event.
                _custom.Add(columnSetting.CustomFieldId.GetValueOrDefault(), column);
            }
            else
            {
                column.GetComponent<Button>().onClick.AddListener
                (
                    delegate
                    {
                        OnSelected?.Invoke(columnSetting.PropertyType);
                    }
                );
                
                _columns.Add(columnSetting.PropertyType, column);
            }
        }
    }

    public Dictionary<PlotListingPropertyType, float> GetPropertySize()
    {
        Dictionary<PlotListingPropertyType, float> propertySize = new Dictionary<PlotListingPropertyType, float>();
        
        foreach (var column in _columns)
        {
            // Widths come from the laid-out rect, so they are only meaningful after layout has
            // run.
            propertySize.Add(column.Key, column.Value.rectTransform.sizeDelta.x);
        }

        return propertySize;
    }

    public Dictionary<int, float> CustomPropertySize()
    {
        Dictionary<int, float> propertySize = new Dictionary<int, float>();
        
        foreach (var column in _custom)
        {
            propertySize.Add(column.Key, column.Value.rectTransform.sizeDelta.x);
        }
    
        return propertySize;
    }
    
    private TextMeshProUGUI CreateHeaderColumn()
    {
        return Instantiate(prefab, transform);
    }

    private readonly Dictionary<PlotListingPropertyType, TextMeshProUGUI> _columns = new Dictionary<PlotListingPropertyType, TextMeshProUGUI>();
    private readonly Dictionary<int, TextMeshProUGUI> _custom = new Dictionary<int, TextMeshProUGUI>();
}
