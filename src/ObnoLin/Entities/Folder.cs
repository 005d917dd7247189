namespace ObnoLin.Entities
{
    using LiteDB;

    /// <summary>
    /// Folder or project kept in the local LiteDB store. ParentId -1 marks a top-level entry.
    /// </summary>
    public class Folder
    {
        // ID папки
        [BsonId]
        public int Id { get; set; }

        // Название папки
        public string Title { get; set; }

        // ID родительского папки/проекта. для верхних папок = -1
        public int ParentId { get; set; }

        // Описание папки/проекта
        public string Description { get; set; }

        /// <summary>
        /// Id is left at 0, so LiteDB assigns an int BsonId when the folder is inserted.
        /// </summary>
        internal static Folder CreateChild(int parentId)
            => new Folder() { ParentId = parentId, Title = "Новая папка" };
    }
}
