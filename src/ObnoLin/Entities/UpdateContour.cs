namespace ObnoLin.Entities
{
    using Newtonsoft.Json;

    /// <summary>
    /// Payload for updating a contour. "public" is a C# keyword, so ispublic takes that wire name
    /// through JsonProperty. The parent field holds the folder or project of the contour.
    /// </summary>
    public class UpdateContour
    {
        // ID контура
        public int id { get; set; }

        // Хешканал для работы с Публичным контуром
        public string hash { get; set; }

        // Имя контура
        public string title { get; set; }

        // Описание контура
        public string description { get; set; }

        // Точки контура
        public ExternalContourPoint[] points { get; set; }

        // Показывать контур
        public bool eye { get; set; }

        // Разрешить редактирование контура
        public bool editable { get; set; }

        // Сделать контур публичным
        [JsonProperty("public")]
        public bool ispublic { get; set; }

        // Закрепить контур
        public bool finished { get; set; }

        // Тип контура
        public string typ { get; set; }

        // Раздел контура
        public string part { get; set; }

        // Цвет контура
        public string color { get; set; }

        // Работы, проводимые на объекте
        public string work { get; set; }

        // Имя автора контура
        public string user_name { get; set; }

        // ID родительской папки/проекта контура
        public int parent { get; set; }
    }
}
