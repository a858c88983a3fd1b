/*
 * Returns the text of an enum member's [Description] attribute. It falls back to the member's
 * name.
 */
using System;
using System.ComponentModel;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
  internal static class EnumExtensions
  {
    public static string GetDescription(this Enum value)
    {
      // The field is looked up by the value's ToString name through reflection.
      var fieldInfo = value.GetType().GetField(value.ToString());

      var attributes =
        (DescriptionAttribute[]) fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

      return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
    }
  }
}
