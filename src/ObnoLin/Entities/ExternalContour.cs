/*
 * Holds a string identifier and an array of Datum values through plain properties with no logic.
 */
namespace ObnoLin.Entities
{
    public class ExternalContour
    {
        private Datum[] data;
        private string id;
        public Datum[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
