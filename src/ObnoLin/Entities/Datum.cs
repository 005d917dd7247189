namespace ObnoLin.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// Contour as exchanged with the web service. Property names with underscores follow the
    /// service's field names, so renaming one breaks binding. Centre coordinates are strings here
    /// but floats in ExternalContourPoint, so values need converting between the two. Int fields
    /// absent from a reply stay 0, and list fields stay null, so check Photos, Executors, Points
    /// and Info before use.
    /// </summary>
    public class Datum
    {
        // ID контура
        public int Id { get; set; }

        // ID автора контура (кем создан)
        public int Author_id { get; set; }

        // ID учреждения автора контура
        public int Firm { get; set; }

        // Название контура
        public string Title { get; set; }

        // Описание контура
        public string Description { get; set; }

        // Категория полигона
        public string Typ { get; set; }

        // Раздел полигона
        public string Part { get; set; }

        // Хешканал согласования
        public string Hash { get; set; }

        // Показать/скрыть контур на карте
        public bool Eye { get; set; }

        // Флаг редактирования контура
        public bool Editable { get; set; }

        // Публичный/приватный контур
        public bool Public { get; set; }

        // Окончательно зафиксированный/временный контур
        public bool Finished { get; set; }

        // Цвет контура
        public string Color { get; set; }

        // Дата создания контура
        public string Date { get; set; }

        // Дата начала выполнения работ
        public string Date_start { get; set; }

        // Дата завершения работ
        public string Date_end { get; set; }

        // Проводимые работы на объекте
        public string Work { get; set; }

        // ID родительского контура
        public int Parent { get; set; }

        // Прикрепленные фотографии
        public List<Photo> Photos { get; set; }

        // Прикрепленные документы
        public Info Info { get; set; }

        // Точка центра контура по широте или показателю Y согласно проекции
        public string Lat { get; set; }

        // Точка центра контура по долготе или показателю X согласно проекции
        public string Lng { get; set; }

        // Пользователи с правом просмотра полигона
        public List<Executor> Executors { get; set; }

        // Имя автора полигона
        public string User_name { get; set; }

        // ID автора полигона
        public int User_id { get; set; }

        // Полученные точки полигона
        public Point[] Points { get; set; }
    }
}
