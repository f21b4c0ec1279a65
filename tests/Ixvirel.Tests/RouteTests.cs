/*
 * Tests route handling on one JSON route of three steps: north on level 0, a level change, then
 * east on level 1. LocRoute parses it and is checked for step chaining, snapping positions onto
 * the route, bounding a level and finding the nearest step. Two further tests cover a map view
 * projection round trip and choosing a way context for a start and end position. The context test
 * first writes the WayContexts list of a shared Location instance, which GetContext then reads.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Routes;
using Ixvirel.Renlania.Map.Pages.Map.Data;

namespace Ixvirel.Tests;

public class RouteTests
{
    /// <summary>
    /// North along lon 8 on level 0, stairs up at (47.001|8), then east on level 1.
    /// </summary>
    private const string RouteJson = @"[{""UID"":""r1"",""Valid"":true,""StartLocation"":{""Latitude"":47,""Longitude"":8,""Level"":0},""Steps"":[
        {""Direction"":5,""StartLocation"":{""Latitude"":47,""Longitude"":8,""Level"":0},""Polyline"":[{""Latitude"":47,""Longitude"":8,""Level"":0},{""Latitude"":47.001,""Longitude"":8,""Level"":0}]},
        {""Direction"":1,""StartLocation"":{""Latitude"":47.001,""Longitude"":8,""Level"":0},""Polyline"":[{""Latitude"":47.001,""Longitude"":8,""Level"":0},{""Latitude"":47.001,""Longitude"":8,""Level"":1}]},
        {""Direction"":5,""StartLocation"":{""Latitude"":47.001,""Longitude"":8,""Level"":1},""Polyline"":[{""Latitude"":47.001,""Longitude"":8,""Level"":1},{""Latitude"":47.001,""Longitude"":8.002,""Level"":1}]}]}]";

    [Fact]
    public void LocRoute_ChainsItsSteps()
    {
        var steps = new LocRoute(RouteJson).Data.Steps;

        // Step indices follow the JSON order, and Prev and Next link the steps into a chain whose
        // two ends hold null.
        Assert.Equal(new[] { 0, 1, 2 }, steps.Select(s => s.StepInd));
        Assert.Null(steps[0].Prev);
        Assert.Same(steps[1], steps[0].Next);
        Assert.Same(steps[1], steps[2].Prev);
        Assert.Null(steps[2].Next);
    }

    [Theory]
    [InlineData(8.0001, 0, 47.0005, 8.0)]      // 7.6 m off the first step: snapped onto it
    [InlineData(8.001, 0, 47.0005, 8.001)]     // 76 m off: too far, unchanged
    [InlineData(8.0001, 2, 47.0005, 8.0001)]   // no step on level 2: unchanged
    public void LocRoute_ProjectsOntoTheRouteOnlyWhenNearOnTheSameLevel(double lon, int level, double expectedLat, double expectedLon)
    {
        // At latitude 47, 0.0001 degrees of longitude is about 111320 × cos 47° × 0.0001 ≈ 7.6 m.
        // The limit of 20 lies between the 7.6 m and 76 m cases, so only the first case is
        // snapped. The level is kept in every case.
        var pos = new LocRoute(RouteJson).ProjectOntoRoute(47.0005, lon, level, 20);

        Assert.Equal(expectedLat, pos.Latitude, 6);
        Assert.Equal(expectedLon, pos.Longitude, 6);
        Assert.Equal(level, pos.Level);
    }

    [Fact]
    public void RouteResult_BoundsALevelAndFindsTheNearestStep()
    {
        var data = new LocRoute(RouteJson).Data;

        // Level 1 holds only the stair end and the east leg, so the box runs from longitude 8 to
        // 8.002 at the single latitude 47.001.
        var rect = data.GetSurroundingRect(1);
        Assert.Equal((47.001, 8.0, 47.001, 8.002, 1), (rect.Lat1, rect.Lon1, rect.Lat2, rect.Lon2, rect.Level));

        Assert.Same(data.Steps[2], data.GetNearestStep(new OnlinePos(47.0012, 8.0015, 1)));
        // The first leg is 0.0001 degrees of longitude away, while the stair point is 0.0008
        // degrees of latitude north, so step 0 is nearer.
        Assert.Same(data.Steps[0], data.GetNearestStep(new OnlinePos(47.0002, 8.0001, 0)));
    }

    [Theory]
    [InlineData(47.001, 8.0, 47.001, 8.002, 47.0, 8.0)]          // north up
    [InlineData(47.001, 8.0, 47.0015, 8.002, 47.0, 8.0005)]      // turned
    public void MapViewProjection_PixelsAndCoordinatesRoundTrip(double ulLat, double ulLng, double urLat, double urLng, double llLat, double llLng)
    {
        // The view is 400 by 300 pixels. In the turned case the three corner coordinates form a
        // rotated parallelogram.
        var area = new MapViewArea
        {
            upperLeftPoint = new MapViewArea.Point { x = 0, y = 0 },
            upperRightPoint = new MapViewArea.Point { x = 400, y = 0 },
            lowerLeftPoint = new MapViewArea.Point { x = 0, y = 300 },
            upperLeftCoord = new MapViewArea.Coord { lat = ulLat, lng = ulLng },
            upperRightCoord = new MapViewArea.Coord { lat = urLat, lng = urLng },
            lowerLeftCoord = new MapViewArea.Coord { lat = llLat, lng = llLng },
        };
        var projection = new MapViewProjection(area);

        var coord = projection.ToCoord(400, 300);
        // The lower-right pixel should map to the fourth corner, lowerLeft + (upperRight −
        // upperLeft). For the turned case that gives latitude 47.0005 and longitude 8.0025.
        Assert.Equal(llLat + urLat - ulLat, coord.Latitude, 9);
        Assert.Equal(llLng + urLng - ulLng, coord.Longitude, 9);

        var point = projection.ToPoint(projection.ToCoord(120, 80));
        Assert.Equal(120, point.X, 6);
        Assert.Equal(80, point.Y, 6);
    }

    [Fact]
    public void RouteContext_PicksTheHighestPriorityContextWhoseAreasHoldBothEnds()
    {
        // Each area is a list of (lat|lon|level) points joined by semicolons. This square spans 47
        // to 47.001 by 8 to 8.001 on level 0.
        const string square = @"{""NAME"":""A"",""AREA1"":""(47|8|0);(47.001|8|0);(47.001|8.001|0);(47|8.001|0)""}";
        const string elsewhere = @"{""NAME"":""B"",""AREA1"":""(48|8|0);(48.001|8|0);(48.001|8.001|0);(48|8.001|0)""}";
        // Every context built here has the square as FROM, so only TO differs between them.
        GeoObj Context(string name, string priority, string to)
        {
            var obj = new GeoObj { type = "FRAWAYCONTEXT" };
            obj.Set("NAME", name);
            obj.Set("PRIORITY", priority);
            obj.Set("FROM", square);
            obj.Set("TO", to);
            return obj;
        }
        Ixvirel.Renlania.Map.Data.Location.Instance.WayContexts = new List<GeoObj>
        {
            Context("LOW", "1", square), Context("HIGH", "5", square), Context("ELSEWHERE", "9", elsewhere),
        };

        // Both ends lie in the square, so LOW and HIGH match and HIGH wins with priority 5.
        // ELSEWHERE's TO area lies at latitude 48, so its priority of 9 never counts. An end on
        // level 1 falls outside every level-0 area, which yields an empty name.
        Assert.Equal("HIGH", RouteContext.GetContext(new OnlinePos(47.0002, 8.0002, 0), new OnlinePos(47.0008, 8.0008, 0)));
        Assert.Equal("", RouteContext.GetContext(new OnlinePos(47.0002, 8.0002, 0), new OnlinePos(47.0008, 8.0008, 1)));
    }
}
