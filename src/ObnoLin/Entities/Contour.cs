/*
 * Contour record stored with LiteDB, whose geometry is persisted only as the Coordinates text.
 * MainLine and InLines hold AutoCAD polylines marked BsonIgnore, so they exist only in memory.
 * SplitPolylines rebuilds them from Coordinates through EntitiesUtils. UpdateCoordinates writes
 * them back, so after editing the lines it must run before Coordinates reflects the change.
 */
using System.Collections.Generic;
using System.Linq;
using ObnoLin.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using LiteDB;

namespace ObnoLin.Entities
{
    public class Contour
    {
        private EntitiesUtils utils;
        private int id;
        private string title;
        private string description;
        private int color;
        private int contourType;
        private string externalId;
        private string coordinates;
        private int folderId;
        private Polyline mainLine;
        private List<Polyline> inLines;
        
        public Contour()
        {
            // InLines starts empty rather than null, so EncodeCoordinates can loop over it before
            // SplitPolylines has run.
            utils = new EntitiesUtils();
            inLines = new List<Polyline>();
        }

        public static Contour NewContour(int folderId, string contourName)
        {
            // Id and ContourType stay 0, so lines built from this contour are not closed until
            // ContourType becomes 1.
            return new Contour
            {
                Color = Settings.Default.UserColor.ToArgb(), Description = string.Empty,
                Title = contourName, ExternalId = string.Empty, Coordinates = string.Empty, FolderId = folderId
            };
        }

        internal void UpdateCoordinates()
        {
            // MainLine must be set first; the vertex count returned is discarded here.
            utils.EncodeCoordinates(this);
        }

        internal void SplitPolylines()
        {
            // The first group of Coordinates becomes MainLine and the rest InLines: "a|b|c" gives
            // MainLine from a and inner lines from b and c. Empty Coordinates yields no polylines,
            // leaving MainLine null and InLines empty.
            var polylines = utils.BuildPolylines(this);
            MainLine = polylines?.FirstOrDefault();
            InLines = polylines != null && polylines.Any() ? polylines.Skip(1).ToList() : new List<Polyline>();
        }

        [BsonId]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int Color
        {
            get { return color; }
            set { color = value; }
        }

        public int ContourType
        {
            get { return contourType; }
            set { contourType = value; }
        }

        public string ExternalId
        {
            get { return externalId; }
            set { externalId = value; }
        }

        public string Coordinates
        {
            get { return coordinates; }
            set { coordinates = value; }
        }

        public int FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }

        [BsonIgnore]
        public Polyline MainLine
        {
            get { return mainLine; }
            set { mainLine = value; }
        }

        [BsonIgnore]
        public List<Polyline> InLines
        {
            get { return inLines; }
            set { inLines = value; }
        }
    }
}
