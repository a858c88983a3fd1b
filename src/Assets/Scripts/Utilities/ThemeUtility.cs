/*
 * Replaces or adds a TextMeshPro style in the default style sheet at runtime. It uses reflection
 * to reach the sheet's private style list and TMP_Style's non-public constructor. UpdateTextColour
 * turns a Color into an RGBA color tag pair and passes it on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class ThemeUtility
    {
        public const string ContainerHeaderTextStyle = "ContainerHeaderText";
        public const string ContainerBodyTextStyle = "ContainerBodyText";
        
        public static void UpdateTextColour(string styleName, Color color)
        {
            var textColor = "#" + ColorUtility.ToHtmlStringRGBA(color);
            UpdateTextStyle(styleName, $"<color={textColor}>", "</color>");
        }

        public static void UpdateTextStyle(string styleName, string openingTag, string closingTag)
        {
            // If the private field or the constructor cannot be found, the method throws before
            // any style is changed.
            var valuesField = typeof(TMP_StyleSheet).GetField("m_StyleList",  
                BindingFlags.NonPublic | BindingFlags.Instance);

            if (valuesField == null)
            {
                throw new NullReferenceException();
            }

            var constructor = typeof(TMP_Style).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(string), typeof(string), typeof(string) }, null);
            
            if (constructor == null)
            {
                throw new NullReferenceException();
            }
            
            var newStyle = (TMP_Style) constructor.Invoke(new object[] { styleName, openingTag, closingTag });
            // Refreshing computes the hash code that is compared below to find an existing entry
            // to replace.
            newStyle.RefreshStyle();
            
            var values = (List<TMP_Style>)valuesField.GetValue(TMP_Settings.GetStyleSheet());
            // At most one matching entry is removed before the new style is appended, and the
            // sheet is then asked to refresh its styles.
            for (var i = 0; i < values.Count; i++)
            {
                if (values[i].hashCode != newStyle.hashCode)
                {
                    continue;
                }
                    
                values.RemoveAt(i);
                break;
            }
                
            values.Add(newStyle);
            var styleSheet = TMP_Settings.GetStyleSheet();
            styleSheet.RefreshStyles();
        }
    }
}
