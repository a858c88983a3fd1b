// Stand-in for EnhancedScroller (namespace EnhancedUI.EnhancedScroller; stubs/Unity): when its Delegate is set or ReloadData runs it asks
// the delegate for every cell (size and view) and lays the cells out in a row or column in the ScrollRect's content; cell views are recycled.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }
        public ScrollDirectionEnum scrollDirection;
        public float spacing;

        private IEnhancedScrollerDelegate _delegate;
        private readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set { _delegate = value; ReloadData(); }
        }

        public ScrollRect ScrollRect => GetComponent<ScrollRect>();

        RectTransform Container
        {
            get
            {
                var scrollRect = ScrollRect;
                return scrollRect != null && scrollRect.content != null ? scrollRect.content : (RectTransform)transform;
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cellView = _recycledCellViews.Find(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cellView != null)
            {
                _recycledCellViews.Remove(cellView);
                cellView.transform.SetParent(Container, false);
            }
            else cellView = Instantiate(cellPrefab, Container);
            cellView.gameObject.SetActive(true);
            return cellView;
        }

        /// <summary>
        /// scrollPositionFactor is ignored in this stub, whereas EnhancedScroller uses it to set
        /// the scroll position after reloading.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            foreach (var c in _activeCellViews)
            {
                if (c == null) continue;
                c.gameObject.SetActive(false);
                _recycledCellViews.Add(c);
            }
            _activeCellViews.Clear();
            if (_delegate == null) return;

            var vertical = scrollDirection == ScrollDirectionEnum.Vertical;
            var scrollRect = ScrollRect;
            if (scrollRect != null) { scrollRect.vertical = vertical; scrollRect.horizontal = !vertical; }
            var container = Container;
            var count = _delegate.GetNumberOfCells(this);
            float pos = 0;
            for (var i = 0; i < count; i++)
            {
                var size = _delegate.GetCellViewSize(this, i);
                var cellView = _delegate.GetCellView(this, i, i);
                var rt = (RectTransform)cellView.transform;
                if (vertical)
                {
                    rt.anchorMin = new Vector2(0, 1);
                    rt.anchorMax = new Vector2(1, 1);
                    rt.sizeDelta = new Vector2(0, size);
                    rt.anchoredPosition = new Vector2(0, -pos - size * (1 - rt.pivot.y));
                }
                else
                {
                    rt.anchorMin = new Vector2(0, 0);
                    rt.anchorMax = new Vector2(0, 1);
                    rt.sizeDelta = new Vector2(size, 0);
                    rt.anchoredPosition = new Vector2(pos + size * rt.pivot.x, 0);
                }
                _activeCellViews.Add(cellView);
                pos += size + spacing;
            }
            var total = pos - (count > 0 ? spacing : 0);
            container.SetSizeWithCurrentAnchors(vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, total);
        }
    }
}
