namespace ObnoLin.Entities
{
    using Newtonsoft.Json;

    // Прикрепленные документы
    public class Info
    {
        // Градостроительный план
        public string Approval { get; set; }

        // Картограмма
        public string Cartogram { get; set; }

        // Полное согласование
        public string Full { get; set; }

        // Уведомление
        public string Uved { get; set; }
    }
}
