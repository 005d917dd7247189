/*
 * Drives the ObnoLin palette as a user would: tests call its private event handlers by name
 * through Acad.Click, answer the host's prompts with Acad.Command, then compare the tree view, the
 * palette's selected contour and what ContourMongoDao reads back. The helpers build the folders,
 * contours and polylines each test starts from. All tests share one host, one drawing and one
 * store, so records and entities from earlier tests remain, and lookups go by id or by object
 * identity rather than by position.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.GraphicsInterface;
using ObnoLin;
using ObnoLin.Dao;
using ObnoLin.Entities;
using Xunit;

namespace Contours.Tests
{
    /// <summary>The palette of ObnoLin, driven through its buttons, menus and the host's commands.</summary>
    public class PaletteTests
    {
        /// <summary>
        /// GBC toggles the palette, so running it while the palette is shown would hide it; the
        /// check keeps a visible palette visible.
        /// </summary>
        private static GbPalette ShowPalette()
        {
            Acad.Run(() =>
            {
                if (!(GbStart.MainPaletteSet?.Visible ?? false))
                    Acad.ObnoLinHost.Run("GBC");
            });
            return GbStart.ContourPalette;
        }

        private static TreeNode NodeOf(GbPalette palette, Func<object, bool> tag)
        {
            // Searches the whole tree and returns the first node whose Tag passes the predicate;
            // nodes with a null Tag never reach the predicate, and First throws if no node
            // matches.
            return Acad.Run(() => All(palette.tvContours.Nodes).First(n => n.Tag != null && tag(n.Tag)));
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            // Yields each node before its children, recursing through every level.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }

        /// <summary>A new top-level folder from the menu, with the name it is given.</summary>
        private static TreeNode AddRootFolder(GbPalette palette)
        {
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            Acad.Click(palette, "MniAddRootFolder_Click");
            // Read after the click because the handler leaves the node it added selected, with its
            // label open for editing.
            var folderNode = palette.tvContours.SelectedNode;
            // EndEdit(true) cancels the label edit, so the folder keeps the name the handler gave
            // it.
            Acad.Run(() => folderNode.EndEdit(true));
            return folderNode;
        }

        /// <summary>A new top-level contour from the menu, its polyline pick cancelled.</summary>
        private static TreeNode AddTopContour(GbPalette palette)
        {
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            Acad.Click(palette, "MniAddRootContour_Click");
            // The empty line is what answers the host's pick prompt; the node the handler added is
            // then the selected one.
            Acad.Command(Acad.ObnoLinHost, string.Empty);
            return palette.tvContours.SelectedNode;
        }

        /// <summary>
        /// Reads through a fresh ContourMongoDao, so the test sees what was stored rather than the
        /// palette's object; Single throws if the id is missing or duplicated.
        /// </summary>
        private static Contour Stored(int id) => new ContourMongoDao().GetContours().Single(c => c.Id == id);

        /// <summary>A new contour from the button, then its main and inner polylines picked through GBGETC24.</summary>
        private static Contour NewContourWithPolylines(GbPalette palette, out string main, out string inner)
        {
            // Main is a closed square with red colour and inner an open three-vertex polyline;
            // both are drawn with PLINE and passed on as handle strings, which the pick prompts
            // accept.
            main = Acad.Pline("0,0 10,0 10,10 0,10 CLOSE COLOR 255,0,0").ToString();
            inner = Acad.Pline("2,2 4.5,2 4.5,4").ToString();
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            Acad.Click(palette, "BtnAddContour_Click");
            Acad.Command(Acad.ObnoLinHost, main);
            var contour = palette.SelectedContour;
            Acad.Click(palette, "BtnSelectMultiple_Click");
            // The inner handle is typed twice on one line for the multiple pick, yet the stored
            // coordinates checked below hold it once.
            Acad.Command(Acad.ObnoLinHost, $"{inner} {inner}");
            return contour;
        }

        [Fact]
        public void Gbc_ShowsAndHidesThePalette_WhichListsTheStore()
        {
            // A folder and a contour are stored before the palette is rebuilt, so the tree must
            // list them from the store.
            var folder = new Folder { Title = "Stored folder", ParentId = 0 };
            new ContourMongoDao().AddFolder(folder);
            var contour = new Contour { Title = "Stored contour", FolderId = folder.Id, Coordinates = string.Empty };
            new ContourMongoDao().AddContour(contour);
            Acad.Run(() =>
            {
                if (GbStart.MainPaletteSet != null)
                    GbStart.MainPaletteSet.Visible = false;
                // With the set hidden and then cleared, the next GBC starts from no palette set at
                // all.
                GbStart.MainPaletteSet = null;
            });

            var palette = ShowPalette();

            Assert.True(GbStart.MainPaletteSet.Visible);
            var folderNode = NodeOf(palette, t => (t as Folder)?.Id == folder.Id);
            Assert.Equal("Stored contour", Acad.Run(() => folderNode.Nodes.Cast<TreeNode>().Single().Text));
            // GBC is a toggle: this run hides the palette and the next one shows it again.
            Acad.Run(() => Acad.ObnoLinHost.Run("GBC"));
            Assert.False(GbStart.MainPaletteSet.Visible);
            Acad.Run(() => Acad.ObnoLinHost.Run("GBC"));
            Assert.True(GbStart.MainPaletteSet.Visible);
        }

        [Fact]
        public void Gbgetc24_StoresTheMainAndInnerPolylines_AndTheClosedType()
        {
            var palette = ShowPalette();

            var contour = NewContourWithPolylines(palette, out _, out _);

            var stored = Stored(contour.Id);
            // Coordinates hold the main polyline, then after '|' the inner one, as flat numbers
            // with y before x in each pair: the vertex (10,0) is stored as 0,10 and the inner
            // (4.5,2) as 2,4.5. Type 1 goes with the closed main polyline.
            Assert.Equal("0,0,0,10,10,10,10,0|2,2,2,4.5,4,4.5", stored.Coordinates);
            Assert.Equal(1, stored.ContourType);
            Assert.Equal(stored.Title, NodeOf(palette, t => (t as Contour)?.Id == contour.Id).Text);
        }

        [Fact]
        public void Gbgetc24_InAPaperSpaceLayout_EscapeEndsTheSinglePick()
        {
            var palette = ShowPalette();
            var main = Acad.Pline("0,0 10,0 10,10 CLOSE").ToString();
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            // TILEMODE 0 switches to a paper space layout; the finally block sets 1 again so later
            // tests run in model space even if the pick throws.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TILEMODE", (short)0);
            try
            {
                Acad.Click(palette, "BtnAddContour_Click");
                // The empty line comes first and ends the single pick, so the handle typed after
                // it is never taken and no main line is set.
                Acad.Command(Acad.ObnoLinHost, string.Empty, main);
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TILEMODE", (short)1);
            }

            Assert.Null(palette.SelectedContour.MainLine);
        }

        [Fact]
        public void Gbaddeplns_AppendsTheContoursPolylinesToModelSpace_AndSelectsThem()
        {
            var palette = ShowPalette();
            var contour = NewContourWithPolylines(palette, out _, out _);
            // Counted before the command so the polylines it appends can be taken by skipping that
            // many.
            var before = Acad.Run(() => Acad.ModelSpace().Count);

            Acad.Run(() => palette.tvContours.SelectedNode = NodeOf(palette, t => t == contour));
            Acad.Click(palette, "BtnClip_Click");
            // With no lines, Command only lets the host run what the click left pending.
            Acad.Command(Acad.ObnoLinHost);

            var added = Acad.Run(() => Acad.ModelSpace().Skip(before).ToList());
            // The y,x stored coordinates come back as the original x,y vertices, without repeating
            // the first point, and the first polyline keeps its closed flag.
            Assert.Equal(new[] { "0,0 10,0 10,10 0,10", "2,2 4.5,2 4.5,4" }, added.Select(Shapes.Points));
            Assert.True(added[0].Closed);
        }

        [Fact]
        public void SelectingAContour_HighlightsItsPolylines_DoubleClickZooms_AndEscapeClears()
        {
            var palette = ShowPalette();
            var contour = NewContourWithPolylines(palette, out _, out _);
            // Selecting another node first makes the next assignment a real change of selection;
            // setting SelectedNode to the node already selected raises no selection event.
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);

            Acad.Run(() => palette.tvContours.SelectedNode = NodeOf(palette, t => t == contour));
            // One transient for each of the contour's two polylines.
            Assert.Equal(2, TransientManager.CurrentTransientManager.Transients.Count);
            Acad.Click(palette, "TvContours_NodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(null, MouseButtons.Left, 2, 0, 0));
            var view = Acad.Run(() => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView());
            // The main square spans 0 to 10 in x and y, so zooming to it centres the view at (5,5)
            // with a width of 10; the highlights survive the zoom.
            Assert.Equal((5.0, 5.0, 10.0), (view.CenterPoint.X, view.CenterPoint.Y, view.Width));
            Assert.Equal(2, TransientManager.CurrentTransientManager.Transients.Count);

            Acad.Click(palette, "TvContours_KeyDown", new KeyEventArgs(Keys.Escape));
            // Escape removes every highlight and clears the palette's selected contour.
            Assert.Empty(TransientManager.CurrentTransientManager.Transients);
            Assert.Null(palette.SelectedContour);
        }

        [Fact]
        public void Folders_AreCreatedRenamedDescribedAndDeletedWithTheirContents()
        {
            var palette = ShowPalette();
            var dao = new ContourMongoDao();
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            // Each add handler selects the node it created, so SelectedNode.Tag right after a
            // click is the new item and the next menu item adds beneath it: a root folder, a
            // subfolder in it, then a contour in the subfolder.
            Acad.Click(palette, "MniAddRootFolder_Click");
            var root = (Folder)palette.tvContours.SelectedNode.Tag;
            Acad.Run(() => palette.tvContours.SelectedNode.EndEdit(true));
            Acad.Click(palette, "MniAddSubFolder_Click");
            var sub = (Folder)palette.tvContours.SelectedNode.Tag;
            Acad.Run(() => palette.tvContours.SelectedNode.EndEdit(true));
            Acad.Click(palette, "MniAddFolderContour_Click");
            Acad.Command(Acad.ObnoLinHost, string.Empty);
            var contour = palette.SelectedContour;

            Assert.Equal(root.Id, sub.ParentId);
            Assert.Equal(sub.Id, contour.FolderId);
            var rootNode = NodeOf(palette, t => t == root);
            Acad.Run(() => palette.tvContours.SelectedNode = rootNode);
            // The label-edit handler is called with "Renamed" as if the user had typed it in
            // place, and the description box's leave handler saves its text.
            Acad.Click(palette, "tvContours_AfterLabelEdit", new NodeLabelEditEventArgs(rootNode, "Renamed"));
            Acad.Run(() => Acad.Field<TextBox>(palette, "txtDescription").Text = "About it");
            Acad.Click(palette, "TxtDescription_Leave");
            var storedRoot = dao.GetFolders().Single(f => f.Id == root.Id);
            Assert.Equal("Renamed", storedRoot.Title);
            Assert.Equal("About it", storedRoot.Description);

            // Queued before the click: the confirmation is modal, so the click does not return
            // until the timer on the UI thread presses Yes.
            Acad.Answer("Yes");
            Acad.Click(palette, "MniDeleteFolder_Click");

            // Deleting the root also removes its subfolder and the contour in it, from the store
            // and from the tree.
            Assert.DoesNotContain(dao.GetFolders(), f => f.Id == root.Id || f.Id == sub.Id);
            Assert.DoesNotContain(dao.GetContours(), c => c.Id == contour.Id);
            Assert.DoesNotContain(Acad.Run(() => All(palette.tvContours.Nodes).ToList()), n => n == rootNode);
        }

        [Fact]
        public void NewContour_BesideATopLevelContour_IsStoredAtTheTopAfterAFolderWasSelected()
        {
            var palette = ShowPalette();
            var folderNode = AddRootFolder(palette);
            var topNode = AddTopContour(palette);

            // The folder is selected last but one, then the top-level contour; the contour added
            // next must still go to the top level beside it, stored with FolderId 0.
            Acad.Run(() => palette.tvContours.SelectedNode = folderNode);
            Acad.Run(() => palette.tvContours.SelectedNode = topNode);
            Acad.Click(palette, "BtnAddContour_Click");
            Acad.Command(Acad.ObnoLinHost, string.Empty);

            Assert.Null(palette.tvContours.SelectedNode.Parent);
            Assert.Equal(0, Stored(palette.SelectedContour.Id).FolderId);
        }

        [Fact]
        public void Description_IsSavedWhenTheFocusLeavesTheBox_BeforeAnotherNodeIsSelected()
        {
            var palette = ShowPalette();
            var folder = (Folder)AddRootFolder(palette).Tag;
            var box = Acad.Field<TextBox>(palette, "txtDescription");

            Acad.Run(() =>
            {
                // Focus leaves the box for the tree before another node is selected, the order a
                // user's click produces; the folder's description must be stored by then.
                box.Focus();
                box.Text = "Typed";
                palette.tvContours.Focus();
                palette.tvContours.SelectedNode = palette.tvContours.Nodes[0];
            });

            Assert.Equal("Typed", new ContourMongoDao().GetFolders().Single(f => f.Id == folder.Id).Description);
        }

        [Fact]
        public void ContourMenu_ChangesTypeDeletesInnerCoordinatesAndDeletesTheContour()
        {
            var palette = ShowPalette();
            var contour = NewContourWithPolylines(palette, out _, out _);
            Acad.Run(() => palette.tvContours.SelectedNode = NodeOf(palette, t => t == contour));

            // The contour, stored with type 1, is switched to type 2.
            Acad.Click(palette, "MniChangeType_Click");
            Assert.Equal(2, Stored(contour.Id).ContourType);

            // Yes confirms removing the inner coordinates; only the main polyline's part, before
            // the '|', remains.
            Acad.Answer("Yes");
            Acad.Click(palette, "MniDeleteCoordinates_Click");
            Assert.Equal("0,0,0,10,10,10,10,0", Stored(contour.Id).Coordinates);

            // OK closes the colour dialog; the node's fore colour must then equal the stored
            // colour as an ARGB int.
            Acad.Answer("OK");
            Acad.Click(palette, "MniChangeColor_Click");
            Assert.Equal(Stored(contour.Id).Color, palette.tvContours.SelectedNode.ForeColor.ToArgb());

            Acad.Answer("Yes");
            Acad.Click(palette, "MniEditDelete_Click");
            Assert.DoesNotContain(new ContourMongoDao().GetContours(), c => c.Id == contour.Id);
        }

        [Fact]
        public void DragAndDrop_MovesAContourIntoAFolderAndBackToTheTop()
        {
            var palette = ShowPalette();
            var folderNode = AddRootFolder(palette);
            var contourNode = AddTopContour(palette);
            var contour = (Contour)contourNode.Tag;

            // The folder is selected before the drop, whose event carries the contour node as data
            // and (0,0) as its point, and the contour is expected to land in that folder once Yes
            // confirms the move.
            Acad.Run(() => palette.tvContours.SelectedNode = folderNode);
            Acad.Answer("Yes");
            Acad.Click(palette, "tvContours_DragDrop", new DragEventArgs(new DataObject(contourNode), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
            Assert.Same(folderNode, contourNode.Parent);
            Assert.Equal(((Folder)folderNode.Tag).Id, Stored(contour.Id).FolderId);

            // With no node selected, the same drop moves the contour back to the top level, stored
            // with FolderId 0.
            Acad.Run(() => palette.tvContours.SelectedNode = null);
            Acad.Answer("Yes");
            Acad.Click(palette, "tvContours_DragDrop", new DragEventArgs(new DataObject(contourNode), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
            Assert.Null(contourNode.Parent);
            Assert.Equal(0, Stored(contour.Id).FolderId);
        }

        [Fact]
        public void SettingsPanel_SavesTheChecks()
        {
            var palette = ShowPalette();

            // Setting Checked runs the boxes' change handlers, which write Settings.Default; the
            // first box is flipped from its current value so that it changes whichever value it
            // had.
            Acad.Run(() => Acad.Field<CheckBox>(palette, "chkColorByObject").Checked = !Settings.Default.ContourColorByObject);
            Acad.Run(() => Acad.Field<CheckBox>(palette, "chkAddDate").Checked = true);
            Acad.Run(() => Acad.Field<CheckBox>(palette, "chkTransient").Checked = false);

            Assert.Equal(Acad.Field<CheckBox>(palette, "chkColorByObject").Checked, Settings.Default.ContourColorByObject);
            Assert.True(Settings.Default.AddDateToContourName);
            Assert.False(Settings.Default.TransientLight);
            // Sets the two boxes back to the opposite values for tests that run later in the same
            // process.
            Acad.Run(() => Acad.Field<CheckBox>(palette, "chkAddDate").Checked = false);
            Acad.Run(() => Acad.Field<CheckBox>(palette, "chkTransient").Checked = true);
        }

        [Fact]
        public void ClosingTheLastDrawing_HidesThePalette_AndANewOneShowsItAgain()
        {
            ShowPalette();

            // CLOSE closes the drawing: the palette hides but PsVisible stays true, and that flag
            // is what lets NEW show the palette again.
            Acad.Run(() => Acad.ObnoLinHost.Run("CLOSE"));
            Assert.False(GbStart.MainPaletteSet.Visible);
            Assert.True(Settings.Default.PsVisible);

            Acad.Run(() => Acad.ObnoLinHost.Run("NEW"));
            Assert.True(GbStart.MainPaletteSet.Visible);
        }
    }
}
