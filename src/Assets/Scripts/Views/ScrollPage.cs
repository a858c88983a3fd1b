/*
 * Supplies the RectTransform whose anchored position the paged scroll view snaps to.
 */
using UnityEngine;

namespace BraviLor.Scripts.Views
{
    public class ScrollPage : MonoBehaviour
    {
        public RectTransform rectTransform;
    }
}
