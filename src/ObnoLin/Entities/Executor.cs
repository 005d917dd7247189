namespace ObnoLin.Entities
{
    // Пользователи с правом просмотра полигона
    public class Executor
    {
        // ID пользователя
        public int Id { get; set; }

        // Имя пользователя
        public string User_name { get; set; }

        // Должность пользователя
        public string User_post { get; set; }
    }
}
