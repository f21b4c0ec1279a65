/*
 * Checks the OnlineDB geometry with hand-worked cases near 47°N 8°E: COORD parsing, haversine
 * metres, per-level polygons, segment projection, rect resizing, the local metre plane and
 * map-view text.
 */
using Ixvirel.NET.OnlineDB;

namespace Ixvirel.Tests;

public class OnlineDBTests
{
    [Fact]
    public void OnlinePos_ReadsCoordTextAndMeasuresGreatCircleMetres()
    {
        var pos = new OnlinePos("(47.378123|8.540456|-2)");

        // Exact equality holds because the parsed text and the literal give the same nearest
        // double.
        Assert.Equal(47.378123, pos.Latitude);
        Assert.Equal(8.540456, pos.Longitude);
        Assert.Equal(-2, pos.Level);
        // One thousandth of a degree of latitude is about 111 m.
        Assert.Equal(111.2, new OnlinePos(47, 8, 0).DistanceInMeters(new OnlinePos(47.001, 8, 0)), 1);
    }

    [Theory]
    [InlineData(47.0005, 8.0005, 0, true)]
    [InlineData(47.0015, 8.0005, 0, false)]
    [InlineData(47.0005, 8.0005, 1, false)]
    public void OnlinePosCollection_IsInsideThePolygonOnItsLevel(double lat, double lon, int level, bool inside)
    {
        // The area is a 0.001° square on level 0. The cases are its centre, a point 0.0005° north
        // of it, and its centre on level 1, which fails the first-vertex level check.
        var area = new OnlinePosCollection("(47|8|0);(47.001|8|0);(47.001|8.001|0);(47|8.001|0)");

        Assert.Equal(inside, area.IsInside(lat, lon, level));
        Assert.Equal(inside, area.IsInside(new OnlinePos(lat, lon, level)));
    }

    [Fact]
    public void OnlineLine_ProjectsOntoTheSegmentAndCollectionMeasuresToTheNearest()
    {
        var line = new OnlineLine(new OnlinePos(47, 8, 0), new OnlinePos(47.001, 8, 0));

        // A point 0.0001° east of the midpoint projects to 47.0005, 8 and takes the level passed
        // in, 1.
        var onSegment = line.ProjectToLine(47.0005, 8.0001, 1);
        Assert.Equal(47.0005, onSegment.Latitude, 6);
        Assert.Equal(8, onSegment.Longitude, 6);
        Assert.Equal(1, onSegment.Level);

        var pastTheEnd = line.ProjectToLine(47.002, 8, 0);
        Assert.Equal(47.001, pastTheEnd.Latitude, 6);

        var far = new OnlineLine(new OnlinePos(47.01, 8, 0), new OnlinePos(47.011, 8, 0));
        var lines = new OnlineLineCollection { far, line };
        var pos = new OnlinePos(47.0005, 8.0001, 0);
        Assert.Same(line, lines.ClosestLine(pos));
        // The expected distance is 0.0001° × 111195 m × cos 47° (0.682), about 7.58 m. The far
        // segment lies about 1 km north.
        Assert.Equal(7.6, lines.DistanceInMeters(pos), 1);
    }

    [Fact]
    public void OnlineRect_ScalesAndWidensAboutItsCentre()
    {
        var rect = new OnlineRect(new OnlinePosCollection("(47.0002|8.0006|-1);(47|8.0002|-1)"));
        // The corners come swapped. Min and max put the south-west corner in Lat1/Lon1, and the
        // level comes from the first position.
        Assert.Equal((47.0, 8.0002, 47.0002, 8.0006, -1), (rect.Lat1, rect.Lon1, rect.Lat2, rect.Lon2, rect.Level));

        // DesktopView's numbers: a 0.0004 degree span becomes 0.00054, then 0.001.
        var scaled = rect.Scale(1.35);
        Assert.Equal(0.00054, scaled.Lon2 - scaled.Lon1, 9);
        Assert.Equal(8.0004, (scaled.Lon1 + scaled.Lon2) / 2, 9);

        // The lat span of 0.00027 and the lon span of 0.00054 both rise to 0.001, and the centre
        // stays at 47.0001, 8.0004.
        var widened = scaled.EnsureMinSize(0.001, 0.001);
        Assert.Equal(0.001, widened.Lon2 - widened.Lon1, 9);
        Assert.Equal(0.001, widened.Lat2 - widened.Lat1, 9);
        Assert.Equal(47.0001, (widened.Lat1 + widened.Lat2) / 2, 9);
        Assert.Equal(-1, widened.Level);
    }

    [Fact]
    public void OnlineTileSystem_GivesMetresEastAndSouthAndRoundTrips()
    {
        var point = OnlineTileSystem.LatLongToPixelPos(46.999, 8.001, 47, 8);
        // X is 0.001° × 111195 m × cos 47°, about 75.8. Y is +111.2 because south counts positive.
        Assert.Equal(75.8, point.X, 1);
        Assert.Equal(111.2, point.Y, 1);

        var back = OnlineTileSystem.PixelPosToLatLong(47, 8, point.X, point.Y);
        Assert.Equal(46.999, back.Latitude, 9);
        Assert.Equal(8.001, back.Longitude, 9);
    }

    [Fact]
    public void OnlineMapZoom_ReadsItsText()
    {
        var zoom = new OnlineMapZoom("(47.1|8.2|-1|18.5|160|45)");

        Assert.Equal((47.1, 8.2, -1), (zoom.Coord.Latitude, zoom.Coord.Longitude, zoom.Coord.Level));
        Assert.Equal((18.5, 160.0, 45.0), (zoom.LevelOfDetails, zoom.Bearing, zoom.Pitch));
    }
}
