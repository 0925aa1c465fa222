/*
 * Holds one point of interest of an exhibit as deserialized from JSON, with a position, optional
 * 360 coordinates, text and photos. The extension methods classify a point only by its integer
 * Type, some against POIType values and some against literal numbers.
 */
using Newtonsoft.Json;
using SelvoRo.Common;
using SelvoRo.VR;
using UnityEngine;

namespace SelvoRo.Excursions
{
	public class ExhibitPOIInfo
	{
		[JsonProperty("id")] 
		public int Id;
		[JsonProperty("exhibit_id")] 
		public int ExhibitId;
		[JsonProperty("short_name")]
		public string ShortName;
		[JsonProperty("full_name")]
		public string FullName;
		[JsonProperty("type")] 
		public int Type;
		[JsonProperty("x")] 
		public float X;
		[JsonProperty("y")] 
		public float Y;
		[JsonProperty("z")] 
		public float Z;
		[JsonProperty("x360")] 
		public float? X360;
		[JsonProperty("y360")] 
		public float? Y360;
		[JsonProperty("z360")] 
		public float? Z360;
		[JsonProperty("description")] 
		public string Description;
		[JsonProperty("photo")] 
		public PhotoInfo[] Photos;
		
		/// <summary>
		/// Each missing 360 coordinate counts as 0, so a point with only x360 = 2 gives (2, 0, 0).
		/// </summary>
		public Vector3 Position360 => new Vector3(X360 ?? 0, Y360 ?? 0, Z360 ?? 0);
		
		[JsonProperty("dottedLineLength")]
		public int? DottedLineLenght;
	}

	public static class ExhibitPoiInfoExtensions
	{
		public static bool IsShowPhotos(this ExhibitPOIInfo exhibitPoiInfo)
		{
			// False when Photos is null or empty, even for a photo-type point.
			return exhibitPoiInfo.Type == (int)POIType.Photo && exhibitPoiInfo.Photos != null && exhibitPoiInfo.Photos.Length > 0;
		}
		
		public static bool IsArScenarioPoi(this ExhibitPOIInfo exhibitPoiInfo)
		{
			return exhibitPoiInfo.Type == (int)POIType.Arscenario;
		}

		public static bool IsContentPoi(this ExhibitPOIInfo exhibitPoiInfo)
		{
			// Types 5 and 6 are the values IsVideoPoint and IsModelPoint test, so both count as
			// content; type 7, tested by IsAdPoint, does not.
			return exhibitPoiInfo.Type == 1 || exhibitPoiInfo.Type == 2 || exhibitPoiInfo.Type == 5 || exhibitPoiInfo.Type == 6; 
		}

		public static bool IsMainPoint(this ExhibitPOIInfo exhibitPoiInfo)
		{
			return exhibitPoiInfo.Type == (int)POIType.MainPoint;
		}

		public static bool IsVideoPoint(this ExhibitPOIInfo exhibitPoiInfo)
		{
			return exhibitPoiInfo.Type == 5;
		}

		public static bool IsModelPoint(this ExhibitPOIInfo exhibitPoiInfo)
		{
			return exhibitPoiInfo.Type == 6;
		}

		public static bool IsAdPoint(this ExhibitPOIInfo exhibitPoiInfo)
		{
			return exhibitPoiInfo.Type == 7;
		}
	}
}
