/*
 * Checks EntitiesUtils' conversions between a Contour's coordinate text and its polylines. The
 * text holds comma-separated number pairs in groups split by '|', and BuildPolylines turns each
 * pair a,b into a vertex b,a. EncodeCoordinates writes the polylines back into that text, and
 * JoinPointGroups builds the text from service points grouped by their Index. The expected vertex
 * strings are compared with what Shapes.Points gives for each polyline.
 */
using System.Linq;
using ObnoLin.Entities;
using ObnoLin.Utils;
using Xunit;

namespace Contours.Tests
{
    public class EntitiesUtilsTests
    {
        private readonly EntitiesUtils _utils = new EntitiesUtils();

        [Fact]
        public void BuildPolylines_ReadsYThenXPerPolyline_AndClosesOnlyType1()
        {
            // Trace: group "1,2,3,4,5,6" gives the vertices (2,1) (3... (4,3) (6,5), and group
            // "7,8,9,10" gives (8,7) (10,9), one polyline per group.
            var contour = new Contour { Coordinates = "1,2,3,4,5,6|7,8,9,10", ContourType = 1, Color = System.Drawing.Color.Red.ToArgb() };

            var lines = _utils.BuildPolylines(contour);

            Assert.Equal(new[] { "2,1 4,3 6,5", "8,7 10,9" }, lines.Select(Shapes.Points));
            Assert.All(lines, l => Assert.True(l.Closed));
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), lines[0].Color.ColorValue.ToArgb());

            // Only type 1 closes a polyline, so with type 2 every polyline stays open. An empty
            // coordinate text gives no polylines at all.
            contour.ContourType = 2;
            Assert.All(_utils.BuildPolylines(contour), l => Assert.False(l.Closed));
            Assert.Empty(_utils.BuildPolylines(new Contour { Coordinates = string.Empty }));
        }

        [Fact]
        public void ParseContourType_ClosedIsOne_AnythingElseTwo()
        {
            // Only the nature type maps to 1. A mixed-case "Closed" and null both fall to 2, so
            // the match is exact.
            Assert.Equal(1, _utils.ParseContourType(ObnoLin.GlobalConstants.NatureContourType));
            Assert.Equal(2, _utils.ParseContourType(ObnoLin.GlobalConstants.VillageBoundaryContourType));
            Assert.Equal(2, _utils.ParseContourType("Closed"));
            Assert.Equal(2, _utils.ParseContourType(null));
        }

        [Fact]
        public void EncodeCoordinates_ThenBuildPolylines_KeepsFractionalVertices()
        {
            var contour = new Contour { Coordinates = "10.25,1.5,20.125,3.75,30.5,4", ContourType = 2 };
            contour.SplitPolylines();
            contour.InLines.Add(_utils.BuildPolylines(new Contour { Coordinates = "0.5,0.25,1.5,2.75" }).Single());

            // The count of 5 is the main line's 3 vertices plus the inner line's 2.
            var count = _utils.EncodeCoordinates(contour);

            Assert.Equal(5, count);
            // Decoding gives the main line first, then the inner one, and the fractional parts
            // such as 20.125 come back unrounded.
            Assert.Equal(new[] { "1.5,10.25 3.75,20.125 4,30.5", "0.25,0.5 2.75,1.5" }, _utils.BuildPolylines(contour).Select(Shapes.Points));
        }

        [Fact]
        public void UpdateContour_IsSerializedWithEveryField_AndPublicUnderItsWireName()
        {
            // Every field must appear even when it has its default, and ispublic must be written
            // under the wire name "public".
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new UpdateContour { id = 5, title = "T", parent = 3, ispublic = true });

            Assert.Contains("\"id\":5", json);
            Assert.Contains("\"title\":\"T\"", json);
            Assert.Contains("\"parent\":3", json);
            Assert.Contains("\"public\":true", json);
        }

        [Fact]
        public void JoinPointGroups_ThenBuildPolylines_GivesTheServicePointsBack()
        {
            // The fifth point returns to Index 0, so grouping must go by Index and not by
            // adjacency. The expected main polyline therefore ends at 50,5.
            var points = new[]
            {
                new Point { X = 10.5f, Y = 1.25f, Index = 0 },
                new Point { X = 20, Y = 2, Index = 0 },
                new Point { X = 30, Y = 3.5f, Index = 1 },
                new Point { X = 40, Y = 4, Index = 1 },
                new Point { X = 50, Y = 5, Index = 0 }
            };

            var contour = new Contour { Coordinates = _utils.JoinPointGroups(points) };

            // Point X=10.5, Y=1.25 comes out as vertex 1.25,10.5: JoinPointGroups writes X then Y,
            // and BuildPolylines swaps the pair. These float values are exact in binary, so the
            // text matches them digit for digit.
            Assert.Equal(new[] { "1.25,10.5 2,20 5,50", "3.5,30 4,40" }, _utils.BuildPolylines(contour).Select(Shapes.Points));
        }
    }
}
