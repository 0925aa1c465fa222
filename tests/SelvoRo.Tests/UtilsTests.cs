/*
 * Checks the geometry helpers in MathUtils and the URL query parser with small worked cases. Near
 * compares vectors within 1e-4. Cases include two circles crossing, infinite lines meeting,
 * projection and clamping onto a segment, linear mapping, and Chaikin smoothing with its point
 * counts.
 */
using System.Collections.Generic;
using SelvoRo.Utils;
using UnityEngine;
using Xunit;

public class UtilsTests
{
	private static void Near(Vector2 expected, Vector2 actual) =>
		Assert.True(Vector2.Distance(expected, actual) < 1e-4f, $"expected {expected}, got {actual}");

	[Fact]
	public void CirclesIntersectInTwoPointsOrNone()
	{
		// Radius 5 with centres 8 apart: halfway at x 4, height sqrt(25-16)=3, and the lower point
		// comes first.
		var points = MathUtils.Intersect2Circles(Vector2.zero, 5, new Vector2(8, 0), 5);
		Near(new Vector2(4, -3), points[0]);
		Near(new Vector2(4, 3), points[1]);
		// Centres 8 apart with radii summing to 2 cannot meet.
		Assert.Empty(MathUtils.Intersect2Circles(Vector2.zero, 1, new Vector2(8, 0), 1));
		// A circle lying wholly inside the other, centres 1 apart with radii 10 and 1, gives no
		// points either.
		Assert.Empty(MathUtils.Intersect2Circles(Vector2.zero, 10, new Vector2(1, 0), 1));
	}

	[Fact]
	public void LinesIntersectUnlessParallel()
	{
		Near(new Vector2(1, 1), MathUtils.IntersectLines(Vector2.zero, new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)).Value);
		// The meeting point (3,3) lies beyond both given pairs of points, so the lines count as
		// endless.
		Near(new Vector2(3, 3), MathUtils.IntersectLines(Vector2.zero, Vector2.one, new Vector2(3, 0), new Vector2(3, 1)).Value);
		// Parallel lines give null rather than a point.
		Assert.Null(MathUtils.IntersectLines(Vector2.zero, Vector2.one, new Vector2(0, 1), new Vector2(1, 2)));
	}

	[Fact]
	public void DistanceProjectionNearestPointAndMap()
	{
		// Five and three give sqrt(25-9)=4; when the second value is greater the result is 0.
		Assert.Equal(4f, MathUtils.GetDistanceProjection(5, 3), 4);
		Assert.Equal(0f, MathUtils.GetDistanceProjection(2, 3));
		Near(new Vector2(5, 0), MathUtils.GetNearestPointOnSection(new Vector2(5, 5), Vector2.zero, new Vector2(10, 0)));
		// Points past either end clamp to that end of the segment.
		Near(Vector2.zero, MathUtils.GetNearestPointOnSection(new Vector2(-3, 1), Vector2.zero, new Vector2(10, 0)));
		Near(new Vector2(10, 0), MathUtils.GetNearestPointOnSection(new Vector2(12, 1), Vector2.zero, new Vector2(10, 0)));
		Assert.Equal(150f, MathUtils.Map(5, 0, 10, 100, 200), 4);
		// Map extrapolates: 15 on 0..10 goes past 200 to 250.
		Assert.Equal(250f, MathUtils.Map(15, 0, 10, 100, 200), 4);
	}

	[Fact]
	public void ChaikinSmoothingKeepsEndsAndDoublesPoints()
	{
		var points = new List<Vector3> { Vector3.zero, new Vector3(4, 0, 0), new Vector3(4, 0, 4) };
		var once = MathUtils.GetCurveSmoothingChaikin(points, 0.5f, 1);
		// One pass turns 3 points into 6, keeping both ends and cutting each segment twice.
		Assert.Equal(6, once.Count);
		Assert.Equal(points[0], once[0]);
		Assert.Equal(points[2], once[5]);
		// The first cut lies a quarter of the way along the first segment.
		Assert.True(Vector3.Distance(new Vector3(1, 0, 0), once[1]) < 1e-4f);
		// The input list keeps its 3 points, so smoothing builds a new list.
		Assert.Equal(3, points.Count);
		// Asking for 20 passes gives 3·1024 points, ten doublings.
		Assert.Equal(3 * 1024, MathUtils.GetCurveSmoothingChaikin(points, 0.5f, 20).Count);
		var two = new List<Vector3> { Vector3.zero, Vector3.one };
		// A two-point list is returned as the same instance, unchanged.
		Assert.Same(two, MathUtils.GetCurveSmoothingChaikin(two, 0.5f, 3));
	}

	[Fact]
	public void UrlQueryParsesPairsAndJoinsRepeatedNames()
	{
		// Values of a repeated name are joined with a comma in the order they appear.
		var query = "a=1&b=2&a=3".ParseUrlQuery("&");
		Assert.Equal("1,3", query["a"]);
		Assert.Equal("2", query["b"]);
	}
}
