namespace ObnoLin.Entities
{
    using Newtonsoft.Json;

    /// <summary>
    /// Point of a received contour. X, Y and Height are nullable so a missing coordinate stays null
    /// rather than turning into 0. Height and Index travel under the short keys "H" and "I", so
    /// those keys must not change.
    /// </summary>
    public class Point
    {
        //ID точки
        public int Id { get; set; }

        // Название точки
        public string Title { get; set; }

        // Описание точки
        public string Description { get; set; }

        // Широта точки
        public string Lat { get; set; }

        // Долгота точки
        public string Lng { get; set; }

        // Координата X полигона
        public float? X { get; set; }

        // Координата Y полигона
        public float? Y { get; set; }

        // Координата высотности контура
        [JsonProperty("H")]
        public float? Height { get; set; }

        // Изменяемый индекс точки, используемый для задания порядка отображения в грасписке
        [JsonProperty("I")]
        public int Index { get; set; }

        // Категория точки
        public string Typ { get; set; }
    }
}
