/*
 * Abstract scroll page for plot gallery media: it defines the background colour, the click
 * callback carrying the asset, the horizontal alignment and asynchronous loading.
 */
using System;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Views
{
    public abstract class PlotDetailMedia : ScrollPage, IPointerClickHandler
    {
        public abstract Color mediaBackgroundColour { set; }
        public abstract Action<CachedAsset> OnClick { get; set; }
        public abstract float HorizontalAlignment { get; set; }

        public abstract UniTask LoadMedia(CachedAsset asset);

        public abstract void OnPointerClick(PointerEventData eventData);
    }
}
