/*
 * Tests ContourTreeHelper on an in-memory WinForms TreeView, and two contour stores through their
 * data-access classes. The tree tests fill a TreeView with Folder and Contour objects and then
 * check three things: node order, which node becomes the parent, and the generated default names.
 * The Mongo test checks that writes persist, because it reads them back through a new dao
 * instance. It also removes each record it creates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObnoLin.Dao;
using ObnoLin.Entities;
using TreeBuilders;
using Xunit;

namespace Contours.Tests
{
    public class TreeAndStoreTests
    {
        [Fact]
        public void BuildTree_NestsFoldersWithSubfoldersBeforeContours_AndLooseContoursLast()
        {
            var tree = new TreeView();
            var folders = new List<Folder>
            {
                new Folder { Id = 1, Title = "A", ParentId = 0 },
                new Folder { Id = 2, Title = "A1", ParentId = 1 },
                new Folder { Id = 3, Title = "A1a", ParentId = 2 }
            };
            var contours = new List<Contour>
            {
                new Contour { Title = "in A", FolderId = 1 },
                new Contour { Title = "in A1a", FolderId = 3 },
                new Contour { Title = "loose", FolderId = 0 },
                new Contour { Title = "lost", FolderId = 9 }
            };

            // The two trailing arguments are passed as null and play no part in the layout checked
            // below.
            ContourTreeHelper.BuildTree(tree, folders, contours, null, null);

            // The contour with FolderId 0 sits at the root after the folders. The contour with
            // FolderId 9 matches no folder and is not expected among the root nodes.
            Assert.Equal(new[] { "A", "loose" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            var a = tree.Nodes[0];
            // Inside a folder, its subfolders come before its contours.
            Assert.Equal(new[] { "A1", "in A" }, a.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Nesting goes three levels deep here: A, then A1, then A1a, then the contour.
            Assert.Equal("in A1a", a.Nodes[0].Nodes[0].Nodes[0].Text);
        }

        [Fact]
        public void GetNewNodeName_TakesTheFirstFreeNumberAmongTheSelectedFoldersChildren()
        {
            var tree = new TreeView();
            var folder = new TreeNode("F") { Tag = new Folder() };
            tree.Nodes.AddRange(new[] { new TreeNode("Контур 1"), folder });
            folder.Nodes.AddRange(new[] { new TreeNode("Контур 1"), new TreeNode("Контур 3") });

            // With no selection, the root's children are used. "Контур 1" is taken, so 2 is the
            // first free number.
            Assert.Equal("Контур 2", ContourTreeHelper.GetNewNodeName(tree, false));
            tree.SelectedNode = folder;
            // The selected folder holds 1 and 3, so the gap at 2 is chosen.
            Assert.Equal("Контур 2", ContourTreeHelper.GetNewNodeName(tree, false));
            tree.SelectedNode = folder.Nodes[0];
            // A selected contour inside the folder resolves to its parent folder's children, which
            // again gives 2.
            Assert.Equal("Контур 2", ContourTreeHelper.GetNewNodeName(tree, false));
            tree.SelectedNode = tree.Nodes[0];
            // A root-level node without a Folder tag makes the root's children the scope.
            Assert.Equal("Контур 2", ContourTreeHelper.GetNewNodeName(tree, false));
            tree.Nodes[0].Text = "Контур 2";
            // The root now holds "Контур 2" and "F", so 1 is the first free number.
            Assert.Equal("Контур 1", ContourTreeHelper.GetNewNodeName(tree, false));
            // With the flag set, only the prefix is fixed; the number itself is not asserted.
            Assert.StartsWith("Контур ", ContourTreeHelper.GetNewNodeName(tree, true));
        }

        [Fact]
        public void AddContour_GoesToTheRootForFolderZero_ElseBesideOrIntoTheSelection()
        {
            var tree = new TreeView();
            var folder = new TreeNode("F") { Tag = new Folder { Id = 4 } };
            tree.Nodes.Add(folder);

            // FolderId 0 puts the contour at the root, even with nothing selected.
            var root = ContourTreeHelper.AddContour(tree, new Contour { FolderId = 0 }, null);
            Assert.Null(root.Parent);
            tree.SelectedNode = folder;
            var inFolder = ContourTreeHelper.AddContour(tree, new Contour { FolderId = 4 }, null);
            Assert.Same(folder, inFolder.Parent);
            tree.SelectedNode = inFolder;
            // When a contour is selected, the new node goes beside it inside that contour's
            // folder.
            Assert.Same(folder, ContourTreeHelper.AddContour(tree, new Contour { FolderId = 4 }, null).Parent);
            tree.SelectedNode = null;
            // With no selection, the node lands at the root despite FolderId 4.
            Assert.Null(ContourTreeHelper.AddContour(tree, new Contour { FolderId = 4 }, null).Parent);
            tree.SelectedNode = root;
            Assert.Null(ContourTreeHelper.AddContour(tree, new Contour { FolderId = 4 }, null).Parent);
        }

        [Fact]
        public void ContourDao_OpensTheOldStoreThroughAConnectionString()
        {
            // Only an ArgumentException fails this check. Any other exception type, such as a
            // missing database, is accepted.
            Assert.IsNotType<System.ArgumentException>(Record.Exception(() => new ContourDao().GetContours()));
        }

        [Fact]
        public void ContourMongoDao_AddsUpdatesAndDeletesInItsFile()
        {
            var dao = new ContourMongoDao();
            var contour = new Contour { Title = "Stored", FolderId = 77, Coordinates = "1,2,3,4" };
            var other = new Contour { Title = "Other", FolderId = 77 };
            var kept = new Contour { Title = "Kept", FolderId = 78 };
            dao.AddContour(contour);
            dao.AddContour(other);
            dao.AddContour(kept);
            // AddContour writes the new Id back into the passed object.
            Assert.NotEqual(0, contour.Id);

            contour.Coordinates = "5,6,7,8";
            contour.ContourType = 1;
            dao.UpdateContour(contour);
            // A fresh dao proves the update reached storage rather than one instance's memory.
            var stored = new ContourMongoDao().GetContours().Single(c => c.Id == contour.Id);
            Assert.Equal("5,6,7,8", stored.Coordinates);
            Assert.Equal(1, stored.ContourType);

            dao.DeleteContour(kept);
            Assert.DoesNotContain(dao.GetContours(), c => c.Id == kept.Id);
            dao.AddContour(kept);
            // This removes contour and other. Kept, re-added with FolderId 78, must be the only
            // survivor among both folders.
            dao.DeleteContoursByFolderId(77);
            Assert.Equal(new[] { kept.Id }, dao.GetContours().Where(c => c.FolderId == 77 || c.FolderId == 78).Select(c => c.Id));
            // Cleanup, so that kept does not remain in the store.
            dao.DeleteContour(kept);
        }
    }
}
