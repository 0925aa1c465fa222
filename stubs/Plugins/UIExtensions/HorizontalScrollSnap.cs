// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): HorizontalScrollSnap.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Pages are the children of the ScrollRect's content, laid out left to right one page (this rect) wide; the content
    /// is sized to hold them and anchored at the view's left edge. Next/previous and a drag past the swipe thresholds
    /// change the page; the content then glides to it and only the page's pagination toggle is on.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        /// <summary>
        /// Layout runs again whenever the content's child count differs from the count last laid
        /// out. GoToScreen clamps the page and either places the content at once or sets moving.
        /// Update then eases the content toward an x of minus page times width and snaps it there
        /// once it is within 0.25 pixels. A drag too short or too slow for the thresholds settles
        /// on the page nearest the content's position.
        /// </summary>
        public GameObject Pagination;
        public float transitionSpeed = 7.5f;
        /// <summary>A drag this long (pixels) changes the page at any speed.</summary>
        public int FastSwipeThreshold = 100;
        /// <summary>A drag this fast (pixels per second) changes the page.</summary>
        public int SwipeVelocityThreshold = 200;
        /// <summary>A shorter drag never changes the page.</summary>
        public int SwipeDeltaThreshold = 5;

        int currentPage, laidOut = -1;
        bool moving;
        Vector2 dragStart;
        float dragStartTime;
        ScrollRect scroll;

        public int CurrentPage => currentPage;

        RectTransform Content => (scroll != null ? scroll : scroll = GetComponent<ScrollRect>()).content;
        float PageWidth => ((RectTransform)transform).rect.width;

        protected virtual void OnEnable() => GoToScreen(currentPage, true);

        protected virtual void Update()
        {
            var content = Content;
            if (content != null && content.childCount != laidOut) Layout();
            if (!moving) return;
            scroll.velocity = Vector2.zero;
            var target = new Vector2(-currentPage * PageWidth, content.anchoredPosition.y);
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, target, transitionSpeed * Time.deltaTime);
            if ((content.anchoredPosition - target).magnitude >= 0.25f) return;
            content.anchoredPosition = target;
            moving = false;
        }

        void Layout()
        {
            var content = Content;
            var size = ((RectTransform)transform).rect.size;
            laidOut = content.childCount;
            content.anchorMin = new Vector2(0, content.anchorMin.y);
            content.anchorMax = new Vector2(0, content.anchorMax.y);
            content.pivot = new Vector2(0, content.pivot.y);
            content.sizeDelta = new Vector2(laidOut * size.x, content.sizeDelta.y);
            for (int i = 0; i < laidOut; i++)
            {
                var page = (RectTransform)content.GetChild(i);
                page.anchorMin = page.anchorMax = new Vector2(0, 0.5f);
                page.pivot = new Vector2(0.5f, 0.5f);
                page.sizeDelta = size;
                page.anchoredPosition = new Vector2((i + 0.5f) * size.x, 0);
            }
        }

        public virtual void NextScreen()
        {
            if (currentPage < Content.childCount - 1) GoToScreen(currentPage + 1);
        }

        public virtual void PreviousScreen()
        {
            if (currentPage > 0) GoToScreen(currentPage - 1);
        }

        void GoToScreen(int page, bool instant = false)
        {
            var content = Content;
            if (content == null) return;
            if (content.childCount != laidOut) Layout();
            currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, content.childCount - 1));
            moving = !instant;
            if (instant) content.anchoredPosition = new Vector2(-currentPage * PageWidth, content.anchoredPosition.y);
            if (Pagination == null) return;
            for (int i = 0; i < Pagination.transform.childCount; i++)
            {
                var toggle = Pagination.transform.GetChild(i).GetComponent<Toggle>();
                if (toggle != null) toggle.isOn = i == currentPage;
            }
        }

        public void AddChild(GameObject page)
        {
            var content = Content;
            page.transform.SetParent(content, false);
            Layout();
        }

        public void RemoveAllChildren(out GameObject[] childrenRemoved)
        {
            var content = Content;
            childrenRemoved = new GameObject[content.childCount];
            for (int i = childrenRemoved.Length - 1; i >= 0; i--)
            {
                childrenRemoved[i] = content.GetChild(i).gameObject;
                childrenRemoved[i].transform.SetParent(null);
            }
            GoToScreen(0, true);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            moving = false;
            dragStart = eventData.position;
            dragStartTime = Time.time;
        }

        public void OnDrag(PointerEventData eventData) { }

        public void OnEndDrag(PointerEventData eventData)
        {
            float dx = eventData.position.x - dragStart.x, distance = Mathf.Abs(dx);
            float speed = distance / Mathf.Max(Time.time - dragStartTime, Time.deltaTime);
            if (distance > SwipeDeltaThreshold && (distance > FastSwipeThreshold || speed > SwipeVelocityThreshold))
            {
                if (dx < 0) NextScreen();
                else PreviousScreen();
            }
            else GoToScreen(PageWidth > 0 ? Mathf.RoundToInt(-Content.anchoredPosition.x / PageWidth) : currentPage);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
