/*
 * Shows a long vertical list with a small pool of row views. Init sizes the scroll content for
 * every data row, creates enough views to fill the viewport plus spare rows above and below, and
 * places them on the first rows. As the ScrollRect moves, OnScroll works out the first data row to
 * show and treats itemViews as a ring buffer, so views that leave one end take the rows entering
 * the other. UpdateChild fills a view through getItemByIdx and sets its y position.
 */
using SelvoRo.Common;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI {
	[RequireComponent(typeof(ScrollRect))]
	public class DynamicScrollList : MonoBehaviour {
		/// <summary>
		/// Gap under each row; it is part of the row height used for both placement and scroll
		/// maths.
		/// </summary>
		[SerializeField] private float verticalPadding;
		[SerializeField] private float bottomContent;
		// Allows to customize scrolling tolerance
		private int itemsAboveBelow = 1; 

		private PrefabCreator prefabFactory;
		private ScrollRect scrollRect;
		private IDynamicListViewItem viewItemPrefab;
		private int dataItemsCount;
		private IDynamicListViewItem[] itemViews;
		
		// The index of the item that is in locl position.y = height
		protected int childBufferStart; 
		// The index of the first item in the data source that gets mapped to the first item of childBufferStart
		private int sourceDataRowStart;
		/// <summary>
		/// Supplies the data for a row index; if it is null, UpdateChild only logs and leaves the
		/// view as it was.
		/// </summary>
		private Func<int, object> getItemByIdx;

		[Inject]
		public void Construct (PrefabCreator prefabFactory) {
			this.prefabFactory = prefabFactory;
			scrollRect = GetComponent<ScrollRect>();
			// The listener is added at injection, before any Init, so OnScroll returns early until
			// a pool exists.
			scrollRect.onValueChanged.AddListener( OnScroll );
		}

		public void Init (int itemsCount, IDynamicListViewItem viewPrefab,
			Action<IDynamicListViewItem> onItemCreate = null,
			Func<int, object> getItemByIdx = null) {
			Clear();
			dataItemsCount = itemsCount;
			viewItemPrefab = viewPrefab;
			sourceDataRowStart = 0;
			childBufferStart = 0;
			this.getItemByIdx = getItemByIdx;

			float viewportHeight = scrollRect.viewport.rect.height;
			// Viewport 450 and row height 100 give RoundToInt(0.5 + 4.5) = 5 rows, plus 2 spare
			// rows, so 7 views.
			int numRows = Mathf.RoundToInt(0.5f + viewportHeight / GetRowHeight());
			numRows += itemsAboveBelow * 2;
			itemViews = new IDynamicListViewItem[numRows];
			for (int i = 0; i < numRows; ++i) {
				itemViews[i] = prefabFactory.Create<IDynamicListViewItem>( viewItemPrefab.GameObject, scrollRect.content.transform );
				var item = itemViews[i];
 				item.GameObject.SetActive(true);
				Canvas.ForceUpdateCanvases();
				LayoutRebuilder.ForceRebuildLayoutImmediate(item.RectTransform);
				onItemCreate?.Invoke( item );
			}

			UpdateContentHeight();
			for ( int i = 0; i < itemViews.Length; i++ ) {
				UpdateChild( itemViews[i], i );
			}
		}

		public void Clear () {
			if ( itemViews != null ) {
				foreach ( var item in itemViews ) {
					if ( !item.Equals( null ) ) {
						Destroy( item.GameObject );
					}
				}
				itemViews = null;
			}
		}

		private void OnScroll (Vector2 normalizedPos) {
			if ( itemViews == null || itemViews.Length == 0 || viewItemPrefab == null ) {
				return;
			}
			
			// The content's y grows as the list scrolls down, so y divided by the row height is
			// the top visible row, less the spare rows kept above.
			var curDataRowStart = (int)( scrollRect.content.localPosition.y / GetRowHeight() ) - itemsAboveBelow;
			var diff = curDataRowStart - sourceDataRowStart;
			// A jump at least as long as the pool shares no rows with the old window, so every
			// view is refilled from the new start.
			if ( Mathf.Abs(diff) >= itemViews.Length) {
				sourceDataRowStart = curDataRowStart;
				childBufferStart = 0;

				int currIdx = curDataRowStart;
				foreach ( var child in itemViews ) {
					UpdateChild( child, currIdx++ );
				}
				return;
			}

			if ( diff == 0 ) {
				return;
			}

			int newChildBufferStart = ( childBufferStart + diff ) % itemViews.Length;
			if ( diff < 0 ) {
				for ( int i = 1; i <= -diff; ++i ) {
					int childIdx = WrapChildIndex( childBufferStart - i );
					int dataIdx = sourceDataRowStart - i;
					UpdateChild( itemViews[childIdx], dataIdx );
				}
			} else {
				// With 7 views, start 0, first row 0 and diff 2, views 0 and 1 take rows 7 and 8,
				// and the ring then starts at view 2.
				int curChildStart = childBufferStart + itemViews.Length - 1;
				int curDataStart = sourceDataRowStart + itemViews.Length - 1;
				for ( int i = 1; i <= diff; ++i ) {
					int childIdx = WrapChildIndex( curChildStart + i );
					int dataIdx = curDataStart + i;
					UpdateChild( itemViews[childIdx], dataIdx );
				}
			}

			sourceDataRowStart = curDataRowStart;
			childBufferStart = newChildBufferStart;
		}

		private float GetRowHeight (IDynamicListViewItem item = null) =>
			(item ?? viewItemPrefab).RectTransform.rect.height + verticalPadding;

		private void UpdateChild (IDynamicListViewItem child, int rowIdx) {
			if ( rowIdx < 0 || rowIdx >= dataItemsCount ) {
				child.GameObject.SetActive( false );
				return;
			}

			if ( getItemByIdx == null ) {
				Debug.Log("DynamicScrollList is missing an getItemByIdx func", this);
				return;
			}
			
			child.UpdateInfo( getItemByIdx( rowIdx ) );
			child.GameObject.SetActive( true );
			
			var rect = viewItemPrefab.RectTransform.rect;
			var pivot = viewItemPrefab.RectTransform.pivot;
			// A row height of 100, a rect height of 90 and pivot y 0.5 put row 3 at 300 + 45 =
			// 345, which becomes anchored y -345.
			var posY = GetRowHeight(child) * rowIdx + (1f - pivot.y) * rect.height;
			child.RectTransform.anchoredPosition = new Vector2(child.RectTransform.anchoredPosition.x, -posY);
		}

		private int WrapChildIndex (int idx) {
			// Adds the pool length until the index is not negative, so offsets before the ring
			// start wrap to its end.
			while ( idx < 0 ) { idx += itemViews.Length; }
			return idx % itemViews.Length;
		}

		private void UpdateContentHeight () {
			// Ten rows of height 90 with padding 10 and bottomContent 20 give 900 + 90 + 20 =
			// 1010.
			float height = viewItemPrefab.RectTransform.rect.height * dataItemsCount +
			               (dataItemsCount - 1) * verticalPadding +
			               bottomContent;
			var sizeDelta = scrollRect.content.sizeDelta;
			scrollRect.content.sizeDelta = new Vector2( sizeDelta.x, height );
			Canvas.ForceUpdateCanvases();
			LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content); 
		}
	}
}
