namespace ObnoLin.Entities
{
    /// <summary>
    /// Photo attached to a contour. Path holds a link, and Date stays a string as received.
    /// </summary>
    public class Photo
    {
        // ID фотографии
        public int Id { get; set; }

        // Ссылка на фотографию
        public string Path { get; set; }

        // Название фотографии
        public string Title { get; set; }

        // Описание фотографии
        public string Description { get; set; }

        // Дата фотографии
        public string Date { get; set; }
    }
}
