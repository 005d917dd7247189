/*
 * Stores contours and their folders in a SQL Server LocalDB database file attached from the
 * application's folder, using the connection string built once in the constructor. Every method
 * opens its own connection, runs one statement and disposes the connection, so no connection or
 * transaction is shared between calls. Reads copy rows into Contour and Folder objects by column
 * position. Inserts write the new identity back into the passed object, and updates and deletes
 * find rows by the object's Id. Numeric values are written into the SQL text, while string values
 * go through command parameters with null mapped to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using ObnoLin.Entities;

namespace ObnoLin.Dao
{
    /// <summary>
    /// Класс реализует интерфейс IContourDao для работы с источником данных SqlServer
    /// </summary>
    public class ContourDao : IContourDao
    {
        #region Fields =========================================================
        /// <summary>Строка подключения к БД</summary>
        private string _connectionString;
        #endregion =============================================================

        #region Public members ================================================
        /// <summary>
        /// Получить данные из источника БД
        /// </summary>
        public List<Contour> GetContours()
        {
            var list = new List<Contour>();
            // Rows come back sorted by id, so the returned list is in ascending id order; because
            // of Select *, the column order of the table decides which value each dr[n] below
            // receives.
            var selectString = "Select * from Contours order by id";
            using (var conn = new SqlConnection(_connectionString) )
            {
                conn.Open();
                var adapter = new SqlDataAdapter(selectString, conn);
                var ds = new DataSet();
                // Fill puts the result of the single query into ds.Tables[0]; an empty table
                // yields an empty list rather than null.
                adapter.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The direct casts expect the columns in the order id, title, description,
                    // color, contour_type, external_id, coordinates, folder_id, all non-NULL; a
                    // NULL arrives as DBNull and makes the cast throw InvalidCastException, which
                    // is why the write methods store empty strings instead of null.
                    var contour = new Contour
                    {
                        Id = (int)dr[0],
                        Title = (string)dr[1],
                        Description = (string)dr[2],
                        Color = (int)dr[3],
                        ContourType = (int)dr[4],
                        ExternalId = (string)dr[5],
                        Coordinates = (string)dr[6],
                        FolderId = (int)dr[7]
                    };
                    list.Add(contour);
                }
            }
            return list;
        }

        /// <summary>
        /// Добавить данные в источник БД
        /// </summary>
        public void AddContour(Contour contour)
        {
            // The batch inserts the row and then selects SCOPE_IDENTITY(), the identity generated
            // by this insert in this scope, so ExecuteScalar returns the new id rather than a row
            // count. Id is left out of the column list because the database generates it.
            var insertString = "Insert into Contours (title, description, color, contour_type, external_id, coordinates, folder_id) Values (" +
                "@title, " +
                "@description, " +
                $"{contour.Color}, " +
                $"{contour.ContourType}, " +
                "@externalId, " +
                "@coordinates, " +
                $"{contour.FolderId}" +
                ") SELECT SCOPE_IDENTITY()";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(insertString, conn);
                // Null strings become empty strings, which keeps these columns free of NULL so
                // GetContours can cast them to string.
                comm.Parameters.AddWithValue("@title", contour.Title ?? string.Empty);
                comm.Parameters.AddWithValue("@description", contour.Description ?? string.Empty);
                comm.Parameters.AddWithValue("@externalId", contour.ExternalId ?? string.Empty);
                comm.Parameters.AddWithValue("@coordinates", contour.Coordinates ?? string.Empty);
                // SCOPE_IDENTITY() returns a decimal, so Convert.ToInt32 is used instead of a
                // cast; for example an identity of 42 comes back as 42m and is stored as 42 in
                // contour.Id, the value later updates and deletes match on.
                contour.Id = Convert.ToInt32(comm.ExecuteScalar());
            }

        }

        /// <summary>
        /// Изменить данные в источнике БД
        /// </summary>
        public void UpdateContour(Contour contour)
        {
            // Rewrites every column except id from the object, matched on contour.Id; if no row
            // has that id the statement affects zero rows and raises no error.
            var updateString = "Update Contours set title = @title, " +
                "description = @description, " +
                $"color = {contour.Color}, " +
                $"contour_type = {contour.ContourType}, " +
                "external_id = @externalId, " +
                "coordinates = @coordinates, " +
                $"Folder_id = {contour.FolderId}" +
                $" where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.Parameters.AddWithValue("@title", contour.Title ?? string.Empty);
                comm.Parameters.AddWithValue("@description", contour.Description ?? string.Empty);
                comm.Parameters.AddWithValue("@externalId", contour.ExternalId ?? string.Empty);
                comm.Parameters.AddWithValue("@coordinates", contour.Coordinates ?? string.Empty);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Changes only the title column and leaves the rest of the row as it is, unlike
        /// UpdateContour, which rewrites every column.
        /// </summary>
        public void UpdateContourTitle(Contour contour)
        {
            var updateString = $"Update Contours set title = @title where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.Parameters.AddWithValue("@title", contour.Title ?? string.Empty);
                comm.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Works like UpdateContourTitle, but for the description column only.
        /// </summary>
        public void UpdateContourDescription(Contour contour)
        {
            var updateString = $"Update Contours set description = @description where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.Parameters.AddWithValue("@description", contour.Description ?? string.Empty);
                comm.ExecuteNonQuery();
            }
        }
        public void UpdateContourColor(Contour contour)
        {
            // Only the color and id numbers are used, so this command needs no parameters.
            var updateString = $"Update Contours set color = {contour.Color} where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Удалить данные из источника БД
        /// </summary>
        public void DeleteContour(Contour contour)
        {
            // Removes the row whose id equals contour.Id; the object's other fields are ignored,
            // and an id with no row deletes nothing.
            var deleteString = $"Delete from Contours where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(deleteString, conn);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Обновить папку контура
        /// </summary>
        public void UpdateContourFolder(Contour contour)
        {
            // Moves a contour to another folder by rewriting only its folder_id; the folder id is
            // written as given.
            var updateString = $"Update Contours set Folder_id = {contour.FolderId} where id = {contour.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Получить список папок контуров
        /// </summary>
        /// <returns>Список папок</returns>
        public List<Folder> GetFolders()
        {
            var list = new List<Folder>();
            // Without an order by clause the rows come in whatever order the server returns.
            // Columns are read by position as id, parent_id, title and description, all expected
            // to be non-NULL.
            var selectString = "Select * from Folders";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var adapter = new SqlDataAdapter(selectString, conn);
                var ds = new DataSet();
                adapter.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    var folder = new Folder
                    {
                        Id = (int)dr[0],
                        ParentId = (int)dr[1],
                        Title = (string)dr[2],
                        Description = (string)dr[3],
                    };
                    list.Add(folder);
                }
            }
            return list;
        }

        /// <summary>
        /// Добавить папку в список папок
        /// </summary>
        /// <param name="folder">Добавляемая папка</param>
        public void AddFolder(Folder folder)
        {
            // Follows the same insert-then-SCOPE_IDENTITY pattern as AddContour; the closing
            // parenthesis separates the two statements, so no space is needed before SELECT.
            var insertString = 
                "Insert into Folders (parent_id, title, description) Values (" + 
                $"{folder.ParentId}, " +
                "@title, " +
                "@description" +
                ")" +
                "SELECT SCOPE_IDENTITY()";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(insertString, conn);
                comm.Parameters.AddWithValue("@title", folder.Title ?? string.Empty);
                comm.Parameters.AddWithValue("@description", folder.Description ?? string.Empty);
                // The new identity is written back into folder.Id after the same decimal
                // conversion as in AddContour.
                folder.Id = Convert.ToInt32(comm.ExecuteScalar());
            }
        }

        /// <summary>
        /// Changes only the description column of the folder row with folder.Id, as the
        /// single-column contour updates do.
        /// </summary>
        public void UpdateFolderDescription(Folder folder)
        {
            var updateString = $"Update Folders set description = @description where id = {folder.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.Parameters.AddWithValue("@description", folder.Description ?? string.Empty);
                comm.ExecuteNonQuery();
            }
        }

        public void UpdateFolderTitle(Folder folder)
        {
            var updateString = $"Update Folders set title = @title where id = {folder.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.Parameters.AddWithValue("@title", folder.Title ?? string.Empty);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every contour whose folder_id matches, without touching the folder row itself;
        /// DeleteFolder removes the folder separately.
        /// </summary>
        public void DeleteContoursByFolderId(int id)
        {
            var deleteString = $"Delete from Contours where Folder_id = {id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(deleteString, conn);
                comm.ExecuteNonQuery();
            }
        }

        public void DeleteFolder(int id)
        {
            // This statement deletes only the folder row with this id; rows in Contours and child
            // folders are not changed by it.
            var deleteString = $"Delete from Folders where id = {id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(deleteString, conn);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes folder.ParentId as given into parent_id for the row with folder.Id, leaving title
        /// and description unchanged.
        /// </summary>
        public void UpdateFolderParent(Folder folder)
        { var updateString = $"Update Folders set parent_id = {folder.ParentId} where id = {folder.Id}";
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var comm = new SqlCommand(updateString, conn);
                comm.ExecuteNonQuery();
            }
        }

        #endregion =============================================================

        #region Constructors and destructors ==================================
        /// <summary>
        /// Конструктор класса для формирования строки подключения к источнику данных
        /// </summary>
        public ContourDao()
        {
            // Builds the LocalDB connection string with Gb2Local.mdf in the directory of the
            // executing assembly, so the database file must sit next to the binary. Integrated
            // Security uses the current Windows account, and connecting gives up after 30 seconds.
            _connectionString = @"Data Source=(LocalDB)\MSSQLLocalDB;AttachDbFilename=" + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Gb2Local.mdf;Integrated Security=True;Connect Timeout=30";
        }
        #endregion
    }
}
