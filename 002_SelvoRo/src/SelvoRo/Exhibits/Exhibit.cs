/*
 * Builds the app's view of one exhibit, either from a short list entry, which fills only Id, Name
 * and Type, or from full info. UpdateInfo copies full info in, turns the newline-separated
 * specification strings into CharacteristicPair lists and sets UpdatedWithFullInfo. The Has
 * properties are then read from the resulting fields.
 */
using System.Collections.Generic;
using SelvoRo.Common;
using SelvoRo.Content;
using SelvoRo.Excursions;
using SelvoRo.Train;
using SelvoRo.VR;
using Zenject;
using UnityEngine;

namespace SelvoRo.Exhibits
{
	public class Exhibit
	{
		public int Id { get; private set; }
		public string Name { get; private set; }
		public string Type { get; private set; }
		public string ShortDescription { get; private set; }
		public string FullDescription { get; private set; }
		public string History { get; private set; }
		public BundleInfo ArPlane { get; private set; }
		public BundleInfo ArScenario { get; private set; }
		public List<CharacteristicPair> MainSpecification { get; private set; }
		public List<CharacteristicPair> ExtendedSpecification { get; private set; }
		public Sprite PreviewPhoto { get; private set; }
		public string ScanLandmark { get; private set; }
		public PhotoInfo[] PhotosInfos { get; private set; }
		public PhotoInfo[] BlueprintsInfos { get; private set; }
		public PhotoInfo[] HistoricalPhotosInfos { get; private set; }
		public ExhibitPOIInfo[] POIInfos { get; private set; }
		public string ImmersalMapPath { get; private set; }
		public int ImmersalMapId { get; private set; }
		public bool UpdatedWithFullInfo { get; private set; }
		public int? PositionOnMapId{ get; private set; }
		public int Position2 { get; private set; }

		public bool HasHistoricalPhotos
		{
			get
			{
				return HistoricalPhotosInfos != null && HistoricalPhotosInfos.Length > 0;
			}
		}

		public bool HasBlueprintInfos
		{
			get
			{
				return BlueprintsInfos != null && BlueprintsInfos.Length > 0;
			}
		}

		public bool Has3DModel => ArPlane!=null && !string.IsNullOrEmpty(ArPlane.GameObjectName);

		public bool HasExtendedSpecification
		{
			get
			{
				return (ExtendedSpecification != null) && (ExtendedSpecification.Count > 0);
			}
		}

		public Exhibit(ExhibitInfo exhibitInfo)
		{
			UpdateInfo(exhibitInfo);
		}

		/// <summary>
		/// Leaves UpdatedWithFullInfo false and every other field at its default until UpdateInfo
		/// runs.
		/// </summary>
		public Exhibit(ExhibitInfoShort exhibitInfoShort)
		{
			Id = exhibitInfoShort.Id;
			Name = exhibitInfoShort.Name;
			Type = exhibitInfoShort.Type;
		}

		/// <summary>
		/// Text, specification, map position and landmark fields are overwritten on every call.
		/// Photos, blueprints, historical photos, AR scenario, Immersal map and POIs are copied
		/// only on the first call, and the full-info constructor counts as that first call.
		/// </summary>
		public void UpdateInfo(ExhibitInfo exhibitInfo)
		{
			Id = exhibitInfo.Id;
			Name = exhibitInfo.Name;
			Type = exhibitInfo.Type;
			ShortDescription = exhibitInfo.ShortDescription;
			FullDescription = exhibitInfo.FullDescription;
			History = exhibitInfo.History;
			ArPlane = exhibitInfo.ArPlane;
			MainSpecification = GetCharacteristicPairs(exhibitInfo.MainSpecification);
			ExtendedSpecification = GetCharacteristicPairs(exhibitInfo.ExtendedSpecification);
			PositionOnMapId = exhibitInfo.PositionOnMapId;
			// With no explicit scan landmark, the first photo's path is used, if there is one.
			ScanLandmark = string.IsNullOrEmpty(exhibitInfo.ScanLandmark)
				? (exhibitInfo.Photos?.Length > 0 ? exhibitInfo.Photos[0].PhotoPath : null)
				: exhibitInfo.ScanLandmark;
			Position2 = exhibitInfo.Position2;
			
			if (!UpdatedWithFullInfo)
			{
				PhotosInfos = exhibitInfo.Photos;
				BlueprintsInfos = exhibitInfo.Blueprints;
				HistoricalPhotosInfos = exhibitInfo.HistoricalPhotos;
				ArScenario = exhibitInfo.ArScenario;
				ImmersalMapPath = exhibitInfo.ImmersalMapPath;
				// -1 stands for no map id when the JSON has none.
				ImmersalMapId = exhibitInfo.ImmersalMapId ?? -1;
				POIInfos = exhibitInfo.POIInfos;
			}

			UpdatedWithFullInfo = true;
		}

		/// <summary>
		/// Reads alternating name and value lines: "Length\n20 m\nWeight\n5 t" gives two pairs,
		/// (Length, 20 m) and (Weight, 5 t).
		/// </summary>
		private List<CharacteristicPair> GetCharacteristicPairs(string characteristicString)
		{
			// Null or empty input gives null, not an empty list, so HasExtendedSpecification is
			// then false.
			if (string.IsNullOrEmpty(characteristicString))
				return null;
			
			string[] array = characteristicString.Split('\n');
			// An odd line count yields null, and that includes a trailing newline, since "A\nB\n"
			// splits into three parts.
			if (array.Length % 2 == 1)
				return null;

			List<CharacteristicPair> list = new List<CharacteristicPair>();
			for (int i = 0; i < array.Length; i += 2)
				list.Add(new CharacteristicPair(array[i], array[i + 1]));

			return list;
		}
	}
}
