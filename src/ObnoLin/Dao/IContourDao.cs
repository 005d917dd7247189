/*
 * Declares the data-access contract for contours and the folders that group them: listing, adding
 * and deleting records, and updating either a whole contour or single fields such as title,
 * description, color, folder or parent.
 */
using System.Collections.Generic;
using ObnoLin.Entities;

namespace ObnoLin.Dao
{
    public interface IContourDao
    {
        List<Contour> GetContours();

        void AddContour(Contour contour);

        void UpdateContour(Contour contour);

        void UpdateContourTitle(Contour contour);

        void UpdateContourDescription(Contour contour);

        void UpdateContourColor(Contour contour);

        void DeleteContour(Contour contour);

        void UpdateContourFolder(Contour contour);

        List<Folder> GetFolders();

        void AddFolder(Folder folder);

        void UpdateFolderDescription(Folder folder);

        void UpdateFolderTitle(Folder folder);

        /// <summary>
        /// Takes a folder id rather than an entity, as does DeleteFolder below.
        /// </summary>
        void DeleteContoursByFolderId(int id);

        void DeleteFolder(int id);

        void UpdateFolderParent(Folder folder);
    }
}
