using System.Linq;
using SelvoRo.Location;
using UnityEngine;
using Zenject;

namespace SelvoRo.Maps
{
	/// <summary>
	/// The map's ground: a tap on it routes from the user marker to the graph vertex nearest the tap.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class GroundPlaneView : MonoBehaviour
	{
		private AppMapController appMapController;
		private Graph graph;

		[Inject]
		public async void Construct(AppMapController appMapController, LocationService locationService)
		{
			this.appMapController = appMapController;
			// Region 0, the region AppMapController shows.
			graph = (await locationService.GetLocationRegionDetails(0))?.LocationGraph;
		}

		public void TapOn(Vector2 position)
		{
			var nearest = graph?.Vertices.OrderBy(v => Vector2.Distance(new Vector2(v.X, v.Z), position)).FirstOrDefault();
			if (nearest == null || appMapController.PathView == null) return;
			appMapController.ShowEndPathMarker(position);
			appMapController.PathView.GetPathFromUserToPoint(nearest.Number);
		}
	}
}
