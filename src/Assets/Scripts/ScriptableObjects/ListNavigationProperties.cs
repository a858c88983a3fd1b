/*
 * Editor-created asset holding layout and animation values for a list navigation: button size,
 * content spacing, and per-item delay, DOTween easing, size, spacing and text margin.
 */
using DG.Tweening;
using UnityEngine;

namespace BraviLor.Scripts.ScriptableObjects
{
    [CreateAssetMenu]
    public class ListNavigationProperties : ScriptableObject
    {
        public NavigationItemProperties ItemProperties;
        public Vector2 mainButtonSize = new Vector2(64, 64);
        public float contentSpacing = 30;
        
        [System.Serializable]
        public class NavigationItemProperties
        {
            public float animationDelay = 0.1f;
            public Ease animationEase = Ease.InOutBack;
            public Vector2 itemSize = new Vector2(400, 60);
            public float itemSpacing = 2;
            public Vector4 textMargin = Vector4.zero;
        }
        
    }
}
