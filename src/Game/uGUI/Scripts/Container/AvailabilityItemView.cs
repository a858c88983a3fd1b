/*
 * Shows one plot as a row of text columns inside an enhanced scroller. SetListingSetting must run
 * first: it takes column objects from a pool created on first use and keys them by property type,
 * or by custom field id for custom fields. SetData then writes the plot's values into whichever
 * columns exist, and the two size methods set widths on those same columns. Clicking the row
 * raises OnSelected with the plot from the last SetData call. The Is…Set flags record which setup
 * steps have run on this cell.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using DG.Tweening;
using BraviLor.Scripts.Models.App;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Views;
using BraviLor.Scripts.Views.Navigation;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Pool;
using UnityEngine.UI;

public class AvailabilityItemView : EnhancedScrollerCellView, IPointerClickHandler
{
    [SerializeField] 
    private TextMeshProUGUI prefab;

    [SerializeField] 
    private Image background;
    
    public bool IsSizeSet { get; private set; }
    public bool IsSettingSet { get; private set; }
    public bool IsCustomSizeSet { get; private set; }
    /// <summary>
    /// Receives the plot from the last SetData call, or null if SetData has not run yet.
    /// </summary>
    public Action<Plot> OnSelected;


    private IObjectPool<TextMeshProUGUI> _columnPool;
    /// <summary>
    /// Standard columns, at most one per property type; a CustomPlotField key never appears here.
    /// </summary>
    private readonly Dictionary<PlotListingPropertyType, TextMeshProUGUI> _columns = new Dictionary<PlotListingPropertyType, TextMeshProUGUI>();
    /// <summary>
    /// Custom field columns keyed by custom field id.
    /// </summary>
    private readonly Dictionary<int, TextMeshProUGUI> _customs = new Dictionary<int, TextMeshProUGUI>();
    
    private Plot _plot;
    
    
    public void SetData(Plot plot)
    {
        _plot = plot;
        
        SetColumnText(PlotListingPropertyType.PlotNumber, plot.Number);
        SetColumnText(PlotListingPropertyType.Name, plot.Name);
        SetColumnText(PlotListingPropertyType.PlotTypeDescription, plot.Type.Description);
        SetColumnText(PlotListingPropertyType.Price, plot.PriceText);
        SetColumnText(PlotListingPropertyType.Floor, plot.StoreyCount.ToString());
        SetColumnText(PlotListingPropertyType.Area, plot.Type.Area);
        SetColumnText(PlotListingPropertyType.Location, plot.Location);

        // Custom columns are blanked first because the cell is reused; a plot that lacks a field
        // would otherwise show the previous plot's value.
        foreach (var column in _customs.Values) column.text = "";
        foreach (var field in plot.CustomFields)
        {
            // The int overload ignores ids that have no column.
            SetColumnText(field.CustomFieldId, field.FieldValue);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSelected?.Invoke(_plot);
    }

    public void SetListingSetting(List<PlotListingSettings> listingSettings)
    {
        _columnPool ??= new ObjectPool<TextMeshProUGUI>
        (
            CreateColumn,
            OnGetColumn,
            OnReleaseColumn,
            OnDestroyColumn
        );
        
        foreach (var columnSetting in listingSettings)
        {
            // Only standard types can match here, so repeating a list adds no standard columns,
            // but a repeated custom id reaches _customs.Add and throws.
            if (_columns.ContainsKey(columnSetting.PropertyType))
            { continue; }
            
            if (columnSetting.PropertyType == PlotListingPropertyType.CustomPlotField)
            {
                var column = _columnPool.Get();
                // Percentage becomes the layout's flexible width, and Order becomes the sibling
                // index, which sets the column's place in the row.
                column.gameObject.GetComponent<LayoutElement>().flexibleWidth = columnSetting.Percentage;
                column.transform.SetSiblingIndex(columnSetting.Order);
                // Until SetData fills it, the header shows the id number.
                column.text = columnSetting.CustomFieldId.ToString();
                
                // A null custom field id is stored under 0.
                _customs.Add(columnSetting.CustomFieldId.GetValueOrDefault(), column);
            }
            else
            {
                var column = _columnPool.Get();
                column.gameObject.GetComponent<LayoutElement>().flexibleWidth = columnSetting.Percentage;
                column.transform.SetSiblingIndex(columnSetting.Order);
                column.text = columnSetting.DisplayName;
                
                _columns.Add(columnSetting.PropertyType, column);
            }
        }
        
        IsSettingSet = true;
    }

    public void SetPropertySize(Dictionary<PlotListingPropertyType, float> propertySize)
    {
        foreach (var (key, value) in propertySize)
        {
            // Custom field widths are set through SetCustomPropertySize instead.
            if (key == PlotListingPropertyType.CustomPlotField) continue;
            // Throws KeyNotFoundException for a type with no column, so listing settings must
            // already cover every key passed in.
            var column = GetColumn(key);
            column.rectTransform.sizeDelta = new Vector2(value, column.rectTransform.sizeDelta.y);
        }
        IsSizeSet = true;
    }

    public void SetCustomPropertySize(Dictionary<int, float> propertySize)
    {
        foreach (var (id, width) in propertySize)
        {
            // Indexer throws for an id that SetListingSetting did not create.
            var column = _customs[id];
            column.rectTransform.sizeDelta = new Vector2(width, column.rectTransform.sizeDelta.y);
        }
        IsCustomSizeSet = true;
    }

    public void ToggleBackground(bool state)
    {
        background.enabled = state;
    }

    private TextMeshProUGUI GetColumn(PlotListingPropertyType type)
    {
        return _columns[type];
    }

    private static void OnDestroyColumn(TextMeshProUGUI column)
    {
        Destroy(column.gameObject);
    }

    private static void OnReleaseColumn(TextMeshProUGUI column)
    {
        column.gameObject.SetActive(false);
    }

    private static void OnGetColumn(TextMeshProUGUI column)
    {
        column.gameObject.SetActive(true);
    }

    private TextMeshProUGUI CreateColumn()
    {
        // New columns are parented under this cell, so the cell's layout arranges them.
        return Instantiate(prefab, transform);
    }

    private void SetColumnText(PlotListingPropertyType type, string value)
    {
        // Plots may carry values for properties that are not configured as columns; those values
        // are dropped.
        if (_columns.TryGetValue(type, out var column))
        {
            column.text = value;
        }
    }
    
    private void SetColumnText(int id, string value)
    {
        if (_customs.TryGetValue(id, out var column))
        {
            column.text = value;
        }
    }
}
