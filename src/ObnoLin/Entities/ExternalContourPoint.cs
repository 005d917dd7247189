namespace ObnoLin.Entities
{
    using Newtonsoft.Json;

    /// <summary>
    /// Point sent back to the service. Lower-case names match the wire fields directly. Here lat
    /// and lng are floats while x, y and "h" are strings, the reverse of Point. Height carries the
    /// "h" value and Index the "i" value.
    /// </summary>
    public class ExternalContourPoint
    {
        // ID полигона
        public int id { get; set; }

        // Название полигона
        public string title { get; set; }

        // Описание полигона
        public string description { get; set; }

        // Широта центра полигона
        public float lat { get; set; }

        // Долгота центра полигона
        public float lng { get; set; }

        // Координата X полигона
        public string x { get; set; }

        // Координата Y полигона
        public string y { get; set; }

        // Координата высотности полигона
        [JsonProperty("h")]
        public string Height { get; set; }

        // Изменяемый индекс точки, используемый для задания порядка отображения в грасписке
        [JsonProperty("i")]
        public int Index { get; set; }

        // Категория полигона
        public string typ { get; set; }
    }
}
