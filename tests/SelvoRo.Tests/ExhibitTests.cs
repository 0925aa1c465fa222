/*
 * Unit tests of Exhibit and ExhibitPOIInfo. They cover splitting the main specification into
 * pairs, the scan-landmark fallback, merging full info into a short entry, and the POI type
 * predicates.
 */
using SelvoRo.Common;
using SelvoRo.Excursions;
using SelvoRo.Exhibits;
using Xunit;

public class ExhibitTests
{
	/// <summary>
	/// Builds an ExhibitInfo with Id 7. Each photo path becomes a PhotoInfo, and passing no paths
	/// gives an empty array.
	/// </summary>
	private static ExhibitInfo Info(string main = null, string landmark = null, params string[] photos) => new ExhibitInfo
	{
		Id = 7, Name = "Паровоз", MainSpecification = main, ScanLandmark = landmark,
		Photos = System.Array.ConvertAll(photos, p => new PhotoInfo { PhotoPath = p })
	};

	[Fact]
	public void CharacteristicsAreNameValueLinePairs()
	{
		// The lines alternate name and value, so four lines give two pairs.
		var pairs = new Exhibit(Info("Скорость\n80 км/ч\nВес\n90 т")).MainSpecification;
		Assert.Equal(new[] { "Скорость", "80 км/ч", "Вес", "90 т" },
			new[] { pairs[0].Characteristic, pairs[0].Value, pairs[1].Characteristic, pairs[1].Value });
		// An odd line count gives null rather than a partial list, and so does an empty string.
		Assert.Null(new Exhibit(Info("Скорость\n80 км/ч\nВес")).MainSpecification);
		Assert.Null(new Exhibit(Info("")).MainSpecification);
	}

	[Fact]
	public void ScanLandmarkFallsBackToFirstPhoto()
	{
		// With no landmark the first photo is used; a set landmark wins; with neither the result
		// is null.
		Assert.Equal("a.jpg", new Exhibit(Info(null, null, "a.jpg", "b.jpg")).ScanLandmark);
		Assert.Equal("mark.jpg", new Exhibit(Info(null, "mark.jpg", "a.jpg")).ScanLandmark);
		Assert.Null(new Exhibit(Info()).ScanLandmark);
	}

	[Fact]
	public void FullInfoMergesOnceIntoShortEntry()
	{
		var exhibit = new Exhibit(new ExhibitInfoShort { Id = 7, Name = "short", Type = "t" });
		Assert.False(exhibit.UpdatedWithFullInfo);
		Assert.Null(exhibit.PhotosInfos);

		exhibit.UpdateInfo(Info(null, null, "first.jpg"));
		var second = Info(null, null, "second.jpg");
		second.Name = "renamed";
		exhibit.UpdateInfo(second);

		Assert.True(exhibit.UpdatedWithFullInfo);
		Assert.Equal("renamed", exhibit.Name);
		// After two updates the name comes from the second info, but the photos are still those of
		// the first.
		Assert.Equal("first.jpg", exhibit.PhotosInfos[0].PhotoPath);
	}

	[Fact]
	public void PoiTypeRules()
	{
		ExhibitPOIInfo Poi(int type, int photos = 0) => new ExhibitPOIInfo { Type = type, Photos = new PhotoInfo[photos] };
		// Photos show only for type 2 with at least one photo.
		Assert.True(Poi(2, 1).IsShowPhotos());
		Assert.False(Poi(2).IsShowPhotos());
		Assert.False(Poi(1, 1).IsShowPhotos());
		// Of the types 0 to 7, only 1, 2, 5 and 6 count as content POIs.
		Assert.Equal(new[] { 1, 2, 5, 6 }, System.Linq.Enumerable.Where(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, t => Poi(t).IsContentPoi()));
		Assert.True(Poi(3).IsArScenarioPoi() && Poi(4).IsMainPoint() && Poi(5).IsVideoPoint() && Poi(6).IsModelPoint() && Poi(7).IsAdPoint());
		Assert.False(Poi(4).IsContentPoi() || Poi(3).IsMainPoint() || Poi(6).IsVideoPoint());
	}
}
