/*
 * Converts contour geometry between AutoCAD polylines and text in which each polyline is a group
 * of comma-separated numbers, with groups joined by '|'. EncodeCoordinates writes each vertex as Y
 * then X, and BuildPolylines reads pairs back in that order, so the two round-trip through
 * Contour.Coordinates. JoinPointGroups builds the same group layout from point records.
 * ParseContourType maps a type name to the code that decides whether built polylines are closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObnoLin.Entities;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ObnoLin.Utils
{
    public class EntitiesUtils
    {
        internal List<Polyline> BuildPolylines(Contour contour)
        {
            var lst = new List<Polyline>();
            if (string.IsNullOrEmpty(contour?.Coordinates))
                return lst;

            var coords = GetCoordsFromContour(contour);
            var cadColor = Color.FromColor(System.Drawing.Color.FromArgb(contour.Color));
            foreach (var values in coords)
            {
                var i = 0;
                var line = new Polyline();
                line.SetDatabaseDefaults();
                // Values are read in pairs, so an odd count in a group makes values[j] run past the
                // end and throw.
                for (var j = 0; j < values.Count(); j++)
                {
                    var x = double.Parse(values[j++], CultureInfo.InvariantCulture);
                    var y = double.Parse(values[j], CultureInfo.InvariantCulture);
                    // The first number of a pair is Y, so "5,10,6,11" yields vertices (10,5) and
                    // (11,6) as X,Y.
                    line.AddVertexAt(i++, new Point2d(y, x), 0, 0, 0);

                    line.Color = cadColor;
                }

                // Only 1, which ParseContourType returns for the nature type, closes the polyline;
                // any other value leaves it open.
                if (contour.ContourType == 1)
                    line.Closed = true;
                lst.Add(line);
            }

            return lst;
        }

        public static List<string[]> GetCoordsFromContour(Contour contour)
        {
            // Only splits, on '|' for groups and ',' for numbers; parsing happens in
            // BuildPolylines.
            return contour.Coordinates.Split('|').Select(x => x.Split(',')).ToList();
        }

        internal int EncodeCoordinates(Contour contour)
        {
            var vertexCount = 0;
            var res = string.Empty;
            // Vertex parameters are whole numbers, so stepping by 1 visits every vertex; a closed
            // polyline's last parameter is its first vertex again and is not written twice.
            for (var i = 0; i < contour.MainLine.NumberOfVertices; i++)
            {
                // Rounded to three decimals with ties to even, so 12.34567 is stored as 12.346.
                res += Math.Round(contour.MainLine.GetPointAtParameter(i).Y, 3, MidpointRounding.ToEven)
                    .ToString(CultureInfo.InvariantCulture) + ',';
                res += Math.Round(contour.MainLine.GetPointAtParameter(i).X, 3, MidpointRounding.ToEven)
                    .ToString(CultureInfo.InvariantCulture) + ',';
                vertexCount++;
            }

            // Drops the trailing comma; an empty main line leaves the result empty, so later
            // groups start with '|'.
            res = res.TrimEnd(',');

            foreach (var inLine in contour.InLines)
            {
                res += '|';
                for (var i = 0; i < inLine.NumberOfVertices; i++)
                {
                    res += Math.Round(inLine.GetPointAtParameter(i).Y, 3, MidpointRounding.ToEven)
                        .ToString(CultureInfo.InvariantCulture) + ',';
                    res += Math.Round(inLine.GetPointAtParameter(i).X, 3, MidpointRounding.ToEven)
                        .ToString(CultureInfo.InvariantCulture) + ',';
                    vertexCount++;
                }

                res = res.TrimEnd(',');
            }

            contour.Coordinates = res;

            // Counts vertices over all lines: a 3-vertex main line plus a 4-vertex inner line
            // gives 7.
            return vertexCount;
        }

        internal string JoinPointGroups(Point[] pointsArray)
        {
            var res = string.Empty;
            // Groups follow the order each index first appears, and points keep array order within
            // a group: index 0 points (1,2),(3,4) and index 1 point (5,6) give "1,2,3,4|5,6". A
            // null X or Y becomes empty text, and an empty array gives an empty string.
            var points = pointsArray.GroupBy(s => s.Index).ToArray();
            foreach (var p in points)
            {
                // Written as EncodeCoordinates writes them: X then Y, numbers separated by ','.
                var lst = p.Select(s => s.X?.ToString(CultureInfo.InvariantCulture) + ',' + s.Y?.ToString(CultureInfo.InvariantCulture)).ToArray();
                res += '|' + string.Join(",", lst);
            }

            res = res.TrimStart('|');
            return res;
        }

        internal int ParseContourType(string type)
        {
            if (type == GlobalConstants.NatureContourType)
                return 1;
            // Every other string maps to 2, which leaves built polylines open.
            return 2;
        }
    }
}
