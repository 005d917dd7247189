/*
 * Implements the same contour and folder storage on a LiteDB file next to the application, keeping
 * contours and folders in the collections "contours" and "folders". Each method opens the database
 * from the stored path, does one operation and disposes it, so nothing stays open between calls.
 * Inserts write the generated id back into the passed object, and every update replaces the whole
 * stored document matched by Id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ObnoLin.Entities;
using LiteDB;

namespace ObnoLin.Dao
{
    public class ContourMongoDao : IContourDao
    {
        #region Fields =========================================================
        /// <summary>
        /// A plain file path, which LiteDatabase accepts as its connection string.
        /// </summary>
        private readonly string _connectionString;
        #endregion =============================================================

        #region Public members ================================================
        public List<Contour> GetContours()
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                // ToList reads all documents while the database is still open, before the using
                // block disposes it.
                return db.GetCollection<Contour>("contours").FindAll().ToList();
            }
        }

        public void AddContour(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                var objId = db.GetCollection<Contour>("contours").Insert(contour);
                // Insert returns the new id as a BsonValue; the int cast expects an integer id,
                // and the value is stored back in contour.Id for later updates and deletes.
                contour.Id = (int)objId;
            }

        }

        public void AddFolder(Folder folder)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                var objId = db.GetCollection<Folder>("folders").Insert(folder);
                folder.Id = (int)objId;
            }
        }

        public void DeleteContour(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Contour>("contours").Delete(contour.Id);
            }
        }

        public void DeleteContoursByFolderId(int id)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                var contours = db.GetCollection<Contour>("contours");
                // ToArray collects the matches before any delete, so the deletes do not run while
                // the query is still being read; an empty result deletes nothing.
                var results = contours.Query()
                    .Where(x => x.FolderId == id)
                    .ToArray();
                foreach (var result in results)
                {
                    contours.Delete(result.Id);
                }
                
            }
        }

        public void DeleteFolder(int id)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                // Removes only the folder document; its contours are removed through
                // DeleteContoursByFolderId.
                db.GetCollection<Folder>("folders").Delete(id);
            }
        }

        public List<Folder> GetFolders()
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                return db.GetCollection<Folder>("folders").FindAll().ToList();
            }
        }

        public void UpdateContour(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                // Update replaces the stored document whose id equals contour.Id with the whole
                // object and changes nothing when no document has that id.
                db.GetCollection<Contour>("contours").Update(contour);
            }
        }

        public void UpdateContourColor(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                // Writes the full object, not just the color, so every other field of contour is
                // saved in its current state; the other single-field update methods below work the
                // same way.
                db.GetCollection<Contour>("contours").Update(contour);
            }
        }

        public void UpdateContourDescription(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Contour>("contours").Update(contour);
            }
        }

        public void UpdateContourFolder(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Contour>("contours").Update(contour);
            }
        }

        public void UpdateContourTitle(Contour contour)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Contour>("contours").Update(contour);
            }

        }

        public void UpdateFolderDescription(Folder folder)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Folder>("folders").Update(folder);
            }
        }

        public void UpdateFolderParent(Folder folder)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Folder>("folders").Update(folder);
            }
        }

        public void UpdateFolderTitle(Folder folder)
        {
            using (var db = new LiteDatabase(_connectionString))
            {
                db.GetCollection<Folder>("folders").Update(folder);
            }
        }
        #endregion =============================================================

        #region Constructors and destructors ==================================
        public ContourMongoDao()
        {
            string assemblyFolder = Path.GetDirectoryName(Assembly
                .GetExecutingAssembly().Location);
            // The database file contours.liteDb lives in the executing assembly's directory, and
            // LiteDB creates the file on first open if it does not exist.
            _connectionString = assemblyFolder + @"\contours.liteDb";
        }
        #endregion =============================================================
    }
}
