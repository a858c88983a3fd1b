/*
 * A dimension table row with key, value and background that raises OnClick on any pointer click;
 * the container uses this to switch dimension units.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailDimensionRow : MonoBehaviour, IPointerClickHandler
    {
        public TMP_Text key;
        public TMP_Text value;
        public Image background;
        
        public Action OnClick;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick?.Invoke();
        }
    }
}
