/*
 * Shows one region map at a time, keeps a record of the map objects on it, and handles tap
 * selection. ShowMap hides the current map and then either reactivates a cached map by region id
 * or loads it from ResourceService. OnMapLoaded fires only for a fresh load. Map objects are kept
 * per type with unique ids, and GetObject fills this record lazily from the shown map the first
 * time a type is requested. Update turns a single, nearly still touch into a ground-plane tap and
 * then either selects CurrentMapObject or clears every selection.
 */
using System;
using DG.Tweening;
using SelvoRo.Common;
using SelvoRo.Location;
using SelvoRo.Utils;
using UnityEngine;
using Zenject;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

namespace SelvoRo.Maps
{
	public class MapsService : MonoBehaviour
	{
		/// <summary>
		/// Loaded maps by region id. They are kept and hidden rather than destroyed, so showing the
		/// same region again skips loading.
		/// </summary>
		private Dictionary<int, Map> mapsCache = new Dictionary<int, Map>();
		/// <summary>
		/// Registered objects per type. Within a type, AddObject keeps only the first object with a
		/// given id.
		/// </summary>
		private Dictionary<MapObjectType, List<MapObject>> mapObjects = new Dictionary<MapObjectType, List<MapObject>>();

		private MapCameraController mapCamera;
		private ResourceService resourceService;

		private Map map;

		public UnityEvent<MapObject> OnMapObjectFocused = new UnityEvent<MapObject>();
		public UnityEvent<MapObject> OnMapObjectSelected = new UnityEvent<MapObject>();
		public UnityEvent OnPathClear = new UnityEvent();
		public UnityEvent OnMapLoaded = new UnityEvent();

		private Vector2 selectStartPointerPosition;
		/// <summary>
		/// Only declared here. Nothing in this class reads or writes it.
		/// </summary>
		private bool is_in_action;

		public Map CurrentShownMap { get; private set; }
		public MapObject CurrentMapObject { get; set; }
		public bool IsSelectionAllowed { get; set; }

		[Inject]
		public void Construct(MapCameraController mapCamera, ResourceService resourceService)
		{
			this.mapCamera = mapCamera;
			this.resourceService = resourceService;
		}

		/// <summary>
		/// When a type has no list yet, every MapObject under the shown map, inactive ones
		/// included, is asked to register itself before the lookup is tried again. This branch
		/// needs CurrentShownMap to be set. The result is null if the type is still absent or no
		/// object has the id.
		/// </summary>
		private MapObject GetObject(int id, MapObjectType type)
		{
			if (!mapObjects.TryGetValue(type, out List<MapObject> objects))
			{
				// если отсутствует объект в списке, то он заранее не был создан
				// находим все объекты и создаем их списки
				var allMapObjects = CurrentShownMap.GetComponentsInChildren<MapObject>(true);
				foreach (var item in allMapObjects)
				{
					item.AddSelfToMapsService();
				}
				if (!mapObjects.TryGetValue(type, out objects))
					return null;
			}

			return objects.Find(x => x.MapInfo.Id == id);
		}

		public void DeselectAll()
		{
			foreach (KeyValuePair<MapObjectType, List<MapObject>> item in mapObjects)
			{
				// Calls Select with active set to false on every registered object, and then
				// announces that nothing is focused by sending null.
				item.Value.ForEach(mapObject => mapObject.Select(mapObject.MapInfo.Id, mapObject.MapInfo.Type, false));
			}

			OnMapObjectFocused.Invoke(null);
		}

		public void AddObject(MapObject mapObject)
		{
			MapObjectType type = mapObject.MapInfo.Type;

			if (!mapObjects.TryGetValue(type, out List<MapObject> objects))
			{
				objects = mapObjects[type] = new List<MapObject>();
			}

			if (objects.FirstOrDefault(_mapObject => _mapObject.MapInfo.Id == mapObject.MapInfo.Id) == null)
			{
				objects.Add(mapObject);
			}
		}

		/// <summary>
		/// Focusing clears all selections first. Then the selected-object event fires with the
		/// object found, which may be null, CurrentMapObject is set, OnPathClear fires, and the
		/// object is marked active.
		/// </summary>
		public void SelectObject(MapInfo mapInfo, bool focused)
		{
			var selectedObject = GetObject(mapInfo.Id, mapInfo.Type);
			if (focused)
			{
				DeselectAll();
				OnMapObjectFocused.Invoke(selectedObject);
			}

			OnMapObjectSelected.Invoke(selectedObject);
			CurrentMapObject = selectedObject;
			OnPathClear.Invoke();
			GetObject(mapInfo.Id, mapInfo.Type)?.Select(mapInfo.Id, mapInfo.Type, active: true);
		}

		public void ShowMap(LocationRegion region)
		{
			if (region == null)
			{
				return;
			}

			// скрываем текущую карту до полной загрузки других ресурсов
			// таким образом решается проблема пересечения объектов 2-х регионов (масштабы разные)
			HideMap();

			if (mapsCache.ContainsKey(region.Id))
			{
				CurrentShownMap = mapsCache[region.Id];
				// A cached map becomes the shown map again without raising OnMapLoaded.
				CurrentShownMap.gameObject.SetActive(true);
				return;
			}

			map = resourceService.GetResource<Map>(region.MapResource);

			CurrentShownMap = map;
			mapsCache[region.Id] = CurrentShownMap;

			OnMapLoaded.Invoke();
		}

		public void HideMap()
		{
			if (CurrentShownMap != null)
			{
				CurrentShownMap.gameObject.SetActive(false);
			}
		}

		public void MoveCamera(Vector2 pos, float duration = 0.5f)
		{
			// Tweens the camera position from its current value to pos over duration seconds, 0.5
			// by default.
			DOTween.To(() => mapCamera.Position, x => mapCamera.Position = x, pos, duration);
		}

		private void Update()
		{
			// Selection input is ignored unless IsSelectionAllowed has been set. Only gestures
			// with exactly one touch are read.
			if (!IsSelectionAllowed) { return; }

			if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
			{
				selectStartPointerPosition = Input.touches[0].position;
			}

			if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended)
			{
				Vector2 touchPosition = Input.touches[0].position;

				if (UnityUtils.IsPointerOnUI(touchPosition)) { return; }
				// A tap that ends over UI, or that moved more than 0.1 screen units since it
				// began, is not treated as a tap.
				if (Vector2.Distance(selectStartPointerPosition, touchPosition) > 0.1f) { return; }

				if (GetRaycastHit(touchPosition, out GroundPlaneView groundPlane, out Vector3 position))
				{
					// The ground plane receives the hit point's x and z as a 2D position, before
					// the object test below.
					groundPlane.TapOn(new Vector2(position.x, position.z));
				}

				bool objectHit = GetRaycastHit(touchPosition, out MapObject mapObject, out Vector3 hitPosition);

				// Only a tap on the object already stored in CurrentMapObject selects it again
				// with focus. A tap on any other object, or on empty space, clears all selections.
				if (objectHit && mapObject == CurrentMapObject)
				{
					SelectObject(mapObject.MapInfo, focused: true);
				}
				else
				{
					DeselectAll();
				}
			}
		}

		private bool GetRaycastHit<T>(Vector2 pointerPosition, out T result, out Vector3 hitPosition)
		{
			var ray = mapCamera.Camera.ScreenPointToRay(pointerPosition);

			// RaycastAll returns hits in no guaranteed order, so the hit chosen below is the first
			// match in that array, not necessarily the nearest.
			var ray_objects = Physics.RaycastAll(ray);

			var hit = ray_objects.FirstOrDefault(item => item.collider.gameObject.GetComponent<T>() != null);

			// When nothing matches, FirstOrDefault gives a default RaycastHit whose transform is
			// null.
			if (hit.transform == null)
			{
				result = default;
				hitPosition = Vector3.zero;
				return false;
			}
			else
			{
				// T is read from hit.transform, which is the attached Rigidbody's transform when
				// there is one. If that object lacks T, the method returns false even though the
				// collider matched.
				result = hit.transform.GetComponent<T>();
				hitPosition = hit.point;
				return result != null;
			}
		}
	}
}
