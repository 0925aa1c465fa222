using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace SelvoRo.Utils {
	/// <summary>
	/// Utility class which holds most of utility methods
	/// </summary>
	public static class Extensions {
		/// <summary>
		/// Height at which graph vertices are placed in the scene; GetViewPosition uses it as the Y
		/// of every vertex.
		/// </summary>
		public const float GRAPH_HEIGHT_ON_GROUND = 2f;
		public const float MAP_OBJECT_MIN_HEIGHT = 5.25f;

		#region Zenject
        /// <summary>
        /// Allows us to bind object class to all the interfaces it has to.
        /// NonLazy binding means that object will be created on container initialization
        /// </summary>
        /// <typeparam name="T">Type of binding object</typeparam>
        public static void BindWithInterfaces<T>(this DiContainer container) {
			// AsSingle shares one instance across every bound interface and the concrete type;
			// NonLazy builds it when the container starts, even if nothing requests it.
			container.BindInterfacesAndSelfTo<T>().AsSingle().NonLazy();
		}
		#endregion

		#region Collections utils
		/// <summary>
		/// Destroys all game object of a component list and clears the list
		/// </summary>
		/// <typeparam name="T">Type of object in list</typeparam>
		/// <param name="list">List to process</param>
		public static void DestroyGameObjects<T> (this IList<T> list) where T : Component {
			// Iterating and destroying before clearing is safe because Destroy is deferred to the
			// end of the frame, so the items are still valid during the loop.
			foreach ( var item in list ) {
				UnityEngine.Object.Destroy( item.gameObject );
			}

			// The list is emptied even though the objects survive until frame end, so callers must
			// not reuse these references afterwards.
			list.Clear();
		}

		/// <summary>
		/// Sets activity of all objects in enumerable container. Alternative cause of enumerable.Actions doesn't work
		/// </summary>
		/// <typeparam name="T">Type of object in container</typeparam>
		/// <param name="enumerable">Collection of objects</param>
		/// <param name="isActive">New activity state</param>
		public static void SetActiveGameObjects<T> (this IEnumerable<T> enumerable, bool isActive) where T : Component {
			foreach ( var item in enumerable ) {
				item.gameObject.SetActive( isActive );
			}
		} 
		#endregion
		
		#region Graph utils

		/// <summary>
		/// Check whether edge is correct or not. Correct edge cannot connect the vertice with it'self
		/// </summary>
		/// <param name="graph">Graph object, that holds edge</param>
		/// <param name="edge">Edge to check</param>
		/// <returns>'True', if edge is connecting two different vertices at least; returns 'false' otherwise</returns>
		public static bool IsEdgeCorrect (this Graph graph, GraphEdge edge) => edge.Vertice0 != edge.Vertice1;

		/// <summary>
		/// Returns correct in-game position of the vertice
		/// </summary>
		/// <param name="graphVertice">Graph node</param>
		/// <returns>Position of a graph node</returns>
		public static Vector3 GetViewPosition (this GraphVertice graphVertice) =>
			new Vector3( graphVertice.X, GRAPH_HEIGHT_ON_GROUND, graphVertice.Z );

		#endregion

		#region UI utils

		/// <summary>
		/// Forces complete layout of RectTransform, child RectTransforms and all nested children
		/// </summary>
		/// <param name="obj">Root element from which layout rebuilds</param>
		public static void RebuildLayoutDeep (this GameObject obj) {
			// GetComponentsInChildren includes the root and inactive children are skipped, so each
			// active RectTransform is rebuilt once, parent before children.
			var layouts = obj.GetComponentsInChildren<RectTransform>();
			foreach ( var layout in layouts ) {
				LayoutRebuilder.ForceRebuildLayoutImmediate( layout );
			}
		}

		/// <summary>
		/// Converts query part of url into name-value collection
		/// </summary>
		/// <param name="sourceString">url query string</param>
		/// <param name="separator">Separator string. Default = "&amp;amp;"</param>
		/// <returns>Structured url query</returns>
		public static System.Collections.Specialized.NameValueCollection ParseUrlQuery (this string sourceString, string separator = "&amp;") {
			var nameValueCollection = new System.Collections.Specialized.NameValueCollection();
			// Empty entries, as from an empty query or a trailing separator, are skipped.
			foreach ( var item in sourceString.Split( new string[] { separator }, StringSplitOptions.RemoveEmptyEntries ) ) {
				// An item without '=' is a name with an empty value.
				var splittedValue = item.Split( '=' );
				// NameValueCollection.Add appends on duplicate keys, so repeated names keep all
				// values joined under one key.
				nameValueCollection.Add( splittedValue[0], splittedValue.Length > 1 ? splittedValue[1] : "" );
			}

			return nameValueCollection;
		}
		#endregion

		#region Image utils

		/// <summary>
		/// Forces RawImage to size itself according to parent GameObject, which he attached to
		/// </summary>
		/// <param name="image">RawImage to change size to parent</param>
		public static Vector2 SizeToParent (this RawImage image) {
			// Returns the current size unchanged when there is no RectTransform parent.
			var parent = image.transform.parent as RectTransform;
			var rect = image.transform as RectTransform;
			if ( !parent ) {
				return rect.sizeDelta;
			}
			float width = 0;
			float height = 0;
			// Requires image.texture to be set; a zero height gives an infinite ratio.
			float ratio = (float) image.texture.width / (float)image.texture.height;
			Rect bounds = new Rect(0, 0, parent.rect.width, parent.rect.height);
			// Fit to parent height first, then shrink to width if too wide. Example: parent
			// 400x300, texture 1600x900 gives ratio 1.78, width 533 exceeds 400, so the result is
			// 400x225.
			height = bounds.height;
			width = height * ratio;
			if ( width > bounds.width ) {
				width = bounds.width;
				height = width / ratio;
			}

			rect.sizeDelta = new Vector2( width, height );
			return rect.sizeDelta;
		}

		/// <summary>
		/// Creates a sprite from texture
		/// </summary>
		/// <param name="texture">Texture to use for sprite</param>
		/// <returns>Sprite object</returns>
		public static Sprite ToSprite (this Texture2D texture) {
			// A null texture falls back to the built-in white texture so a sprite is always
			// produced.
			var rect = texture == null
				? new Rect( 0, 0, Texture2D.whiteTexture.width, Texture2D.whiteTexture.height )
				: new Rect( 0, 0, texture.width, texture.height );
			var pivot = new Vector2( 0.5f, 0.5f );
			return Sprite.Create( texture == null ? Texture2D.whiteTexture : texture, rect, pivot );
		}

		/// <summary>
		/// Resize a texture
		/// </summary>
		/// <param name="sourceTexture">Texture to resize</param>
		/// <param name="newWidth">New width</param>
		/// <param name="newHeight">New height</param>
		/// <returns>Resized texture</returns>
		public static Texture2D Resize (this Texture2D sourceTexture, int newWidth, int newHeight) {
			// Point filtering on both source and target avoids blurring when scaling; note this
			// changes the source texture's filterMode permanently.
			sourceTexture.filterMode = FilterMode.Point;
			var renderTexture = RenderTexture.GetTemporary( newWidth, newHeight );
			renderTexture.filterMode = FilterMode.Point;
			// ReadPixels reads from the active RenderTexture, so the blit target must be active
			// before the read.
			RenderTexture.active = renderTexture;
			Graphics.Blit( sourceTexture, renderTexture );
			var newTexture = new Texture2D( newWidth, newHeight );
			newTexture.ReadPixels( new Rect( 0, 0, newWidth, newHeight ), 0, 0 );
			newTexture.Apply();
			// Clearing the active target before releasing keeps no reference to a texture returned
			// to the pool.
			RenderTexture.active = null;
			RenderTexture.ReleaseTemporary( renderTexture );

			return newTexture;
		}

		/// <summary>
		/// Resizes texture proportionally safe in both horizontal and vertical axis
		/// </summary>
		/// <param name="sourceTexture">Texture to resize</param>
		/// <param name="newWidth">New width</param>
		/// <param name="newHeight">New height</param>
		/// <returns>Resized texture</returns>
		public static Texture2D ResizeTexureProportionSafe (this Texture2D sourceTexture, int newWidth, int newHeight) {
			// Ratios are height over width, so a larger value means a taller shape.
			var targetRatio = (float) newHeight / newWidth;
			var sourceRatio = (float) sourceTexture.height / sourceTexture.width;
			Vector2Int newDimensions;
			// Source taller than target: height is pinned and width scaled. Example: 1000x2000
			// into 500x500 gives ratio 0.25 and result 250x500.
			if ( targetRatio < sourceRatio ) {
				float ratio = (float) newHeight / sourceTexture.height;
				newDimensions = new Vector2Int( (int) ( sourceTexture.width * ratio ), newHeight );
			} else {
				float ratio = (float) newWidth / sourceTexture.width;
				newDimensions = new Vector2Int( newWidth, (int) ( sourceTexture.height * ratio ) );
			}

			return Resize( sourceTexture, newDimensions.x, newDimensions.y );
		}

		#endregion
	}

	/// <summary>
	/// Common math utils.
	/// </summary>
	public static class MathUtils {
		/// <summary>
		/// Finds the points where the two circles intersect
		/// </summary>
		/// <param name="center0">Center of first circle</param>
		/// <param name="radius0">Radius of first circle</param>
		/// <param name="center1">Center of second circle</param>
		/// <param name="radius1">Radius of second circle</param>
		/// <returns>Points where the two circles intersect or an empty array if there are no intersection points</returns>
		public static Vector2[] Intersect2Circles (Vector2 center0, float radius0, Vector2 center1, float radius1) {
			// Calculate the distance between the centers.
			var centerDistance = Vector2.Distance( center0, center1 );

			// See how many solutions there are.
			if ( centerDistance > radius0 + radius1 ) {
				// No solutions, the circles are too far apart.
				return new Vector2[0];
			} else if ( centerDistance < Mathf.Abs( radius0 - radius1 ) ) {
				// No solutions, one circle contains the other.
				return new Vector2[0];
			}

			// Find a and h.
			var a = ( Mathf.Pow( radius0, 2f ) -
			          Mathf.Pow( radius1, 2f ) +
			          Mathf.Pow( centerDistance, 2f)) / (2 * centerDistance);

			// Point on the line between centers at distance a from center0; the two intersections
			// lie perpendicular to this line through it.
			var cx2 = center0.x + ( center1.x - center0.x ) * a / centerDistance;
			var cy2 = center0.y + ( center1.y - center0.y ) * a / centerDistance;

			// Find h, distance from (cx2, cy2) to either solution.
			var h = Mathf.Sqrt( Mathf.Pow( radius0, 2f ) - Mathf.Pow( a, 2f ) ) / centerDistance;

			// Find the solutions.
			var intersection0 = new Vector2( cx2 + h * ( center1.y - center0.y ), cy2 - h * ( center1.x - center0.x ) );
			
			// Mirror of intersection0 across the center line; when the circles touch, h is 0 and
			// both points coincide.
			var intersection1 = new Vector2( cx2 - h * ( center1.y - center0.y ), cy2 + h * ( center1.x - center0.x ) );
			// Coincident centers (centerDistance = 0) pass both guards when radii are equal, and the
			// divisions by centerDistance then produce NaN.
			return new[]{ intersection0, intersection1 };
		}

		/// <summary>
		/// Calculates intersection point of two lines defined by two points each
		/// </summary>
		/// <param name="l1p1">First point for first line</param>
		/// <param name="l1p2">Second point for first line</param>
		/// <param name="l2p1">First point for second line</param>
		/// <param name="l2p2">Second point for second line</param>
		/// <returns>Intersection point or null if lines doesn't intersect</returns>
		public static Vector2? IntersectLines (Vector2 l1p1, Vector2 l1p2, Vector2 l2p1, Vector2 l2p2) {
			// D is the cross determinant of the two direction vectors; it is zero for parallel or
			// coincident lines.
			var D = ( l1p1.x - l1p2.x ) * ( l2p1.y - l2p2.y ) - ( l1p1.y - l1p2.y ) * ( l2p1.x - l2p2.x );

			// Avoid divison by zero
			if ( Mathf.Abs( D ) <= 0.0001f) {
				Debug.LogError( $"Lines are not intersect. {l1p1} - {l1p2}; {l2p1} - {l2p2}" );
				return null;
			}

			// Lines are treated as infinite, so the returned point may lie outside both segments.
			var l1 = l1p1.x * l1p2.y - l1p1.y * l1p2.x;
			var l2 = l2p1.x * l2p2.y - l2p1.y * l2p2.x;

			var x = ( l1 * ( l2p1.x - l2p2.x ) - l2 * ( l1p1.x - l1p2.x ) ) / D;
			var y = ( l1 * ( l2p1.y - l2p2.y ) - l2 * ( l1p1.y - l1p2.y ) ) / D;

			return new Vector2( x, y );
		}

		/// <summary>
		/// Gets distance projection on x-z plane in 3D space. Without the height of viewer.
		/// Maybe will be usefull to get distance from station without real height of a viewer
		/// </summary>
		/// <param name="distance">Distance to consider for projection creation</param>
		/// <param name="height">LENGTH of projection (calculates through points of height).
		/// ACTUALLY = height of viewer</param>
		/// <returns>Actual distance on real plane, where subtracted real height</returns>
		public static float GetDistanceProjection (float distance, float height) {
			// A distance not exceeding the height would give a negative or zero radicand, so it is
			// clamped to 0.
			if ( distance <= height ) {
				return 0f;
			}

			return Mathf.Sqrt( Mathf.Pow( distance, 2f ) - Mathf.Pow( height, 2f ) );
		}

		/// <summary>
		/// Gets point of line section that is nearest to required point
		/// </summary>
		/// <param name="point">Required point to find nearest point of line section for</param>
		/// <param name="sectionPoint0">First line section ending point</param>
		/// <param name="sectionPoint1">Second line section ending point</param>
		/// <returns></returns>
		public static Vector2 GetNearestPointOnSection (Vector2 point, Vector2 sectionPoint0, Vector2 sectionPoint1) {
			// An obtuse or right angle at an endpoint means the projection falls outside the
			// segment, so that endpoint is nearest.
			if ( Vector2.Angle( point - sectionPoint0, sectionPoint1 - sectionPoint0 ) >= 90f ) {
				return sectionPoint0;
			}

			if ( Vector2.Angle( point - sectionPoint1, sectionPoint0 - sectionPoint1 ) >= 90f ) {
				return sectionPoint1;
			}

			var n = ( sectionPoint0 - sectionPoint1 ).normalized;
			// Projection onto the segment direction measured from sectionPoint1.
			return sectionPoint1 + n  * Vector2.Dot( n, point - sectionPoint1 );
		}

		/// <summary>
		/// Maps any from range into another range
		/// </summary>
		/// <param name="x">Number to map</param>
		/// <param name="inMin">Start of source range</param>
		/// <param name="inMax">End of source range</param>
		/// <param name="outMin">Start of target range</param>
		/// <param name="outMax">End of target range</param>
		/// <returns>Mapped number</returns>
		public static float Map (float x, float inMin, float inMax, float outMin, float outMax) {
			// Not clamped: x outside the input range maps outside the output range, and inMin ==
			// inMax divides by zero.
			return ( x - inMin ) * ( outMax - outMin ) / ( inMax - inMin ) + outMin;
		}

		#region Curve smoothing
		
		/// <summary>
		/// Calculates sets of points on the existing segments to get smooth curve
		/// </summary>
		/// <param name="points">All the points to process</param>
		/// <param name="cuttingDist">Proportion between the current point and target point: 0=current, 1=target</param>
		/// <returns></returns>
		public static List<Vector3> GetSmootherChaikin (List<Vector3> points, float cuttingDist) {
			// Endpoints are kept, and each segment adds two cut points, so n points become
			// 2(n-1)+2 = 2n points.
			var smoothed = new List<Vector3> { points[0] };
			for ( var i = 0; i <= points.Count - 2; i++ ) {
				// Point cuttingDist of the way from points[i] toward points[i+1]; newPoint1 is the
				// mirrored cut near points[i+1].
				var newPoint0 = ( 1 - cuttingDist ) * points[i] + cuttingDist * points[i + 1];
				var newPoint1 = cuttingDist * points[i] + ( 1 - cuttingDist ) * points[i + 1];
				smoothed.Add( newPoint0 );
				smoothed.Add( newPoint1 );
			}

			smoothed.Add( points[points.Count - 1] );
			return smoothed;
		}

		/// <summary>
		/// Calculates curve smoothing, using Chaikin's Algorithm
		/// </summary>
		/// <param name="points">Points to which apply smoothing</param>
		/// <param name="tension">Main smoothing param: 0..1, default 0.5</param>
		/// <param name="nrOfIterations">Number of smoothing iterations: 1..10</param>
		/// <returns>Smoothed polyline</returns>
		public static List<Vector3> GetCurveSmoothingChaikin (List<Vector3> points, float tension, int nrOfIterations) {
			if ( points == null )               { return new List<Vector3>( 0 ); }
			// Fewer than 3 points return the same list instance, not a copy.
			if ( points.Count < 3 )             { return points; }
			if ( nrOfIterations < 1 )           { nrOfIterations = 1; }
			else if ( nrOfIterations > 10 )     { nrOfIterations = 10; }
			if ( tension < 0 )                  { tension = 0; }
			else if ( tension > 1 )             { tension = 1; }

			// Tension 0..1 maps to a cut distance of 0.05..0.45. Example: 0.5 gives 0.25, the
			// classic Chaikin quarter cut.
			var cuttingDistance = 0.05f + tension * ( 0.45f - 0.05f );
			// A copy so the caller's list is not modified.
			var smoothedList = new List<Vector3>();
			for ( var i = 0; i <= points.Count - 1; i++ ) {
				smoothedList.Add( points[i] );
			}

			// Each pass doubles the point count, so 10 iterations on 10 points give 10240 points.
			for ( var i = 1; i <= nrOfIterations; i++ ) {
				smoothedList = GetSmootherChaikin( smoothedList, cuttingDistance );
			}

			return smoothedList;
		}

		#endregion
	}

	/// <summary>
	/// Collection of UI operation utils
	/// </summary>
	public static class UIUtils {
		/// <summary>
		/// Scrolls list to its start (left or top).
		/// </summary>
		/// <param name="scrollRect">Scrollable component</param>
		/// <param name="isSmoothly">Should item describe resize smoothly</param>
		/// <param name="duration">Animation duration (if smoothly)</param>
		public static void ScrollListToStart (this ScrollRect scrollRect, bool isSmoothly = false, float duration = 1f) {
			// Layout is forced first so normalized positions refer to the final content size.
			UpdateContent( scrollRect.content );
			if ( isSmoothly ) {
				scrollRect.DONormalizedPos( new Vector2( 0f, 1f ), duration );
			} else {
				scrollRect.normalizedPosition = new Vector2( 0, 1 );
			}
		}
		
		/// <summary>
		/// Scrolls list to its end (right or bottom).
		/// </summary>
		/// <param name="scrollRect">Scrollable component</param>
		/// <param name="isSmoothly">Should item describe resize smoothly</param>
		/// <param name="duration">Animation duration (if smoothly)</param>
		public static void ScrollListToEnd (ScrollRect scrollRect, bool isSmoothly = false, float duration = 1f) {
			UpdateContent( scrollRect.content );
			if ( isSmoothly ) {
				scrollRect.DONormalizedPos( new Vector2( 1f, 0f ), duration );
			} else {
				scrollRect.normalizedPosition = new Vector2( 1, 0 );
			}
		}
		
		/// <summary>
		/// Scrolls list to its center, so required object will be in center.
		/// </summary>
		/// <param name="scrollRect">Scrollable component</param>
		/// <param name="element">Element to be in center</param>
		/// <param name="isSmoothly">Should item describe resize smoothly</param>
		/// <param name="duration">Animation duration (if smoothly)</param>
		public static void ScrollListToSpecificElement (ScrollRect scrollRect, RectTransform element,
			bool isSmoothly = false, float duration = 1f) {
			UpdateContent( scrollRect.content );
			// The element's centre in the content's rect, less half the viewport, over the content's
			// scrollable size: 0..1 on each axis puts the element in the middle of the view.
			var viewportSize = ( scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform ).rect.size;
			var elementPos = (Vector2)scrollRect.content.InverseTransformPoint( element.TransformPoint( element.rect.center ) ) - scrollRect.content.rect.min;
			var normalizedPos = ( elementPos - viewportSize / 2 ) / ( scrollRect.content.rect.size - viewportSize );
			
			if ( isSmoothly ) {
				scrollRect.DONormalizedPos( normalizedPos, duration );
			} else {
				scrollRect.normalizedPosition = normalizedPos;
			}
		}
		
		/// <summary>
		/// Get color with alpha level specified
		/// </summary>
		/// <param name="target">Color to change alpha</param>
		/// <param name="alpha">Alpha range value: 0..1</param>
		/// <returns>New color</returns>
		public static Color GetNewAlpha (Color target, float alpha) => new Color( target.r, target.g, target.b, alpha );
		
		private static void UpdateContent (RectTransform content) {
			// Canvases are updated before the rebuild so the content's size is current.
			Canvas.ForceUpdateCanvases();
			LayoutRebuilder.ForceRebuildLayoutImmediate( content );
		}
	}

	/// <summary>
	/// Utils to interact with unity itself
	/// </summary>
	public static class UnityUtils {
		/// <summary>
		/// Checks pointer is over UI element or not (exactly Game Object's UI)
		/// </summary>
		/// <returns></returns>
		public static bool IsPointerOnUI () => EventSystem.current.IsPointerOverGameObject();

		/// <summary>
		/// Checks whether pointer is over UI element or not. Pointer can be mouse or touch;
		/// Also allows to check whether pointer is on UI element of the specified layer
		/// </summary>
		/// <param name="target_layer">Layer to check pointer on. Default = -1 (check on any UI element)</param>
		/// <returns>Is pointer on UI of specified layer</returns>
		public static bool IsPointerOnUIProper (int target_layer = -1) {
			if ( Input.touchCount > 0 ) {
				// With any touch active the mouse position is ignored; true if any touch is over
				// UI.
				return Input.touches.Any( t => IsPointerOnUI( t.position, target_layer ) );
			} else {
				return IsPointerOnUI( Input.mousePosition, target_layer );
			}
		}

		/// <summary>
		/// Checks whether element of specific position is on UI 
		/// </summary>
		/// <param name="pointerPosition">Position to check on UI</param>
		/// <param name="target_layer">UI layer to check collision (should be -1 to check for any to work properly)</param>
		/// <returns>Is some UI on position especified</returns>
		public static bool IsPointerOnUI (Vector2 pointerPosition, int target_layer = -1) {
			var pointerData = new PointerEventData( EventSystem.current ) {
				position = pointerPosition
			};

			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll( pointerData, results );
			
			// -1 means any layer; otherwise only hits on objects in target_layer count.
			if (target_layer != -1) {
				return results.Any(r => r.gameObject.layer == target_layer);
			}
			
			return results.Count > 0;
		}

		/// <summary>
		/// Checks whether pointer is on GUI specified layer or not
		/// </summary>
		/// <param name="pointerPosition"></param>
		/// <returns></returns>
		public static bool IsPointerOverUILayer (Vector2 pointerPosition) {
			var pointerData = new PointerEventData( EventSystem.current ) {
				position = pointerPosition
			};

			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll( pointerData, results );
			foreach ( var result in results ) {
				// The layer named "UI" is looked up on every hit; NameToLayer returns -1 if it is
				// not defined, and then nothing matches.
				if ( result.gameObject.layer == LayerMask.NameToLayer( "UI" ) ) {
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Capture image from camera
		/// </summary>
		/// <param name="camera">Required camera</param>
		/// <returns>Texture of camera's screenshot</returns>
		public static Texture2D CaptureCameraImage (Camera camera) {
			// Sized to the screen with a 24-bit depth buffer; 4x MSAA is resolved when pixels are
			// read.
			var renderTexture = new RenderTexture( Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32 ){
				antiAliasing = 4,
			};
			camera.targetTexture = renderTexture;
			// The previous active target is saved so it can be restored after reading.
			var previousForActive = RenderTexture.active;
			RenderTexture.active = camera.targetTexture;
			camera.Render();

			var camImage = camera.targetTexture;
			var newScreenShoot = new Texture2D( camImage.width, camImage.height );
			newScreenShoot.ReadPixels( new Rect( 0, 0, camImage.width, camImage.height ), 0, 0 );
			newScreenShoot.Apply();

			RenderTexture.active = previousForActive;
			// The camera is returned to rendering to the screen, and the RenderTexture created here
			// is freed.
			camera.targetTexture = null;
			UnityEngine.Object.Destroy( renderTexture );
 
			return newScreenShoot;
		}
	}
}
