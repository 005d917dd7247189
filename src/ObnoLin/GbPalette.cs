/*
 * A tree-based palette, hosted in the AutoCAD user interface, for managing contours and the
 * folders that hold them. It lets the user assign drawing polylines to a contour, publish a
 * contour to a web service, and load a contour back from a link. Each tree node carries its
 * Contour or Folder in Tag. AfterSelect turns the selected node into the shared SelectedContour
 * and _selectedFolder fields, which most actions then read. Edits change the in-memory object or
 * node first and then write through ContourDao, which GbPalette_Load creates after migrating old
 * data and before building the tree and context menus. Drawing work is handed to AutoCAD commands
 * via SendStringToExecute, and to TransientHighlighter through the shared GbStart.ExternalPlines
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using ObnoLin.Dao;
using ObnoLin.Entities;
using ObnoLin.Properties;
using ObnoLin.Utils;
using NorraLix;
using Newtonsoft.Json;
using TransientHighlighting;
using TreeBuilders;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Point = System.Drawing.Point;

namespace ObnoLin
{
    /// <inheritdoc />
    public class GbPalette : UserControl
    {
        /// <summary>
        /// Store used for every read and write; it stays null until GbPalette_Load creates it, so
        /// any handler that persists data relies on Load having run first.
        /// </summary>
        public IContourDao ContourDao;
        /// <summary>
        /// Menu attached to contour nodes; built in GbPalette_Load and passed to ContourTreeHelper
        /// whenever a contour node is created or loaded.
        /// </summary>
        private ContextMenuStrip _contourContextMenu;
        /// <summary>
        /// Menu attached to folder nodes; built in GbPalette_Load and passed to ContourTreeHelper
        /// by BuildTree and AddFolder.
        /// </summary>
        private ContextMenuStrip _folderContextMenu;
        /// <summary>
        /// Shared helper that builds polylines from a contour, counts coordinates for the upload
        /// limit and parses loaded point data; it is created in the constructor, so it exists
        /// before Initialize runs.
        /// </summary>
        private EntitiesUtils _entitiesUtils;
        private bool _singleSel;
        /// <summary>
        /// Set by AfterSelect from the selected node's Tag, and cleared by Escape or
        /// ResetSelection; the select, connect, insert and double-click actions act on this field
        /// rather than on the node.
        /// </summary>
        public Contour SelectedContour;
        /// <summary>
        /// Folder that new contours go into: the selected folder, or the parent folder of the
        /// selected contour, or null at the top level.
        /// </summary>
        private Folder _selectedFolder;

        /// <summary>
        /// Designer container for components that need disposal, such as the image list and
        /// tooltip; it is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Button btnSelectSingle;
        private Button btnSelectMultiple;
        /// <summary>
        /// Each node's Tag holds its Contour or Folder; the root node built in GbPalette_Load has
        /// none, and several handlers use that to recognise it.
        /// </summary>
        public TreeView tvContours;
        private Button btnConnect;
        internal TextBox linkTextBox;
        internal LinkLabel externalLinkLabel;
        /// <summary>
        /// One dialog shared by the contour colour and the user colour; each use sets Color and
        /// FullOpen before showing it, so no value carries over between the two.
        /// </summary>
        private ColorDialog ColorDialog;
        private Button btnAddContour;
        private Button btnLoad;
        private Button btnClip;
        private TextBox txtDescription;
        private ImageList imageList;
        private ToolTip toolTip;
        private Splitter splitter;
        private SplitContainer splitContainer;
        private Button btnUnused;
        /// <summary>
        /// Shown only while the root node or nothing is selected, in place of the description box
        /// and link label.
        /// </summary>
        private Panel pnlSettings;
        private CheckBox chkColorByObject;
        private Button btnUserColor;
        private CheckBox chkTransient;
        private CheckBox chkAddDate;

        /// <summary>
        /// Creates only the helper; the controls are built in Initialize, which must be called
        /// before the control is shown or any handler runs.
        /// </summary>
        public GbPalette()
        {
            _entitiesUtils = new EntitiesUtils();
        }

        /// <summary>
        /// Builds the controls, then sets the process-wide ServicePointManager options (no Expect
        /// 100-continue, TLS 1.2) before any upload or load request is made, and finally prepares
        /// the link box through ContourTreeHelper.
        /// </summary>
        public void Initialize()
        {
            InitializeComponent();
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ContourTreeHelper.CheckTextBox(linkTextBox);
        }

        /// <summary>
        /// Tells the picking command started by the select buttons which mode was chosen: true from
        /// single selection, false from multiple selection.
        /// </summary>
        public bool SingleSel
        {
            get => _singleSel;
            set => _singleSel = value;
        }

        private void BtnSelectSingle_Click(object sender, EventArgs e)
        {
            SelectSinglePolyline();
        }

        /// <summary>
        /// Also called right after a new contour is created, so a new contour goes straight into
        /// picking; with no contour selected it does nothing.
        /// </summary>
        private void SelectSinglePolyline()
        {
            if (SelectedContour == null)
                return;

            // SplitPolylines runs before MainLine is read, in the same order as in the
            // multiple-select and connect paths.
            SelectedContour.SplitPolylines();
            if (SelectedContour.MainLine != null)
                if (MessageBox.Show(Resource1.GbPalette_BtnSelectSingle_Click_UpdatePlines, CommonMessages.LorvarelContours,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

            // Set only after the user confirms, so declining to replace existing polylines leaves
            // the previous mode untouched.
            SingleSel = true;

            // Two escape characters cancel any running command before GBGETC24 picks; it reads
            // SingleSel, so the flag must be set before this call.
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute($"{(char)27}{(char)27}GBGETC24 ", false, true, false);
        }

        /// <summary>
        /// With no contour selected nothing happens; otherwise the same picking command is queued
        /// in multiple mode.
        /// </summary>
        private void BtnSelectMultiple_Click(object sender, EventArgs e)
        {
            if (SelectedContour == null)
                return;

            SelectedContour.SplitPolylines();
            // Multiple selection adds to an existing main polyline, so it needs one already
            // assigned.
            if (SelectedContour.MainLine == null)
            {
                MessageBox.Show("Der Contour ist noch keine Polyline zugewiesen.", CommonMessages.LorvarelContours,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The flag is set only after both checks pass, so a rejected click leaves the previous
            // mode in place.
            SingleSel = false;

            // Same command as single selection; the two modes differ only through SingleSel.
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute($"{(char)27}{(char)27}GBGETC24 ", false, true, false);
        }

        /// <summary>
        /// With nothing selected it returns at once, so ConnectContour can assume SelectedContour
        /// is set.
        /// </summary>
        public void BtnConnect_Click(object sender, EventArgs e)
        {
            if (SelectedContour == null)
                return;

            ConnectContour();
        }

        /// <summary>
        /// Checks the contour, builds a form-encoded body, sends it through GbConnect, then stores
        /// the returned id and opens the contour's page. Any exception, whether from the request,
        /// from parsing or from the store, ends in the warning box below.
        /// </summary>
        private void ConnectContour()
        {
            try
            {
                // The try block starts before the checks, so a failure in SplitPolylines is also
                // reported as a message and not passed up.
                SelectedContour.SplitPolylines();

                if (SelectedContour.MainLine == null)
                {
                    MessageBox.Show(Resource1.GbPalette_BtnConnect_Click_Contour_hat_noch_keine_Polyline_zugewiesen,
                        CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // An ExternalId means the contour was published before; the user must confirm
                // before the upload goes on, and the new id then overwrites the old one.
                if (!string.IsNullOrEmpty(SelectedContour.ExternalId))
                    if (MessageBox.Show(Resource1.GbPalette_BtnConnect_Click_Automatisch_vorhandene_Verbindung_l_schen_,
                        CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
                        DialogResult.Yes)
                        return;

                // Uploads are refused above 500 points in total, counted across the contour's
                // polylines before any request is built.
                if (_entitiesUtils.EncodeCoordinates(SelectedContour) > 500)
                {
                    MessageBox.Show(Resource1.GbPalette_BtnConnect_Click_Contour_besitzt_zu_viele_Punkte_,
                        CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The user colour from settings is sent as an HTML colour string (see
                // GetColorAsString).
                var userColor = GetColorAsString(Settings.Default.UserColor);
                // Type 2 maps to the village constant; every other value, including 0 and 1, is
                // sent as the nature type.
                var contourType = string.Empty;

                if (SelectedContour.ContourType == 2)
                    contourType = GlobalConstants.VillageBoundaryContourType;
                else
                    contourType = GlobalConstants.NatureContourType;

                // The button stays disabled for the whole upload; the finally block turns it back
                // on on every path, including the early returns after this line.
                btnConnect.Enabled = false;

                // Title and description are URL-encoded because they are free text; the version,
                // colour, coordinate string and type are inserted unchanged.
                var requestParams = new[]
                {
                    $"Version={Assembly.GetExecutingAssembly().GetName().Version}",
                    $"{GlobalConstants.ColorParameter}={userColor}",
                    $"Titel={WebUtility.UrlEncode(SelectedContour.Title)}",
                    $"Beschreibung={WebUtility.UrlEncode(SelectedContour.Description)}",
                    $"Punkte={SelectedContour.Coordinates}",
                    $"Typ={contourType}"
                };

                // The parameters are joined with '&' into one body; for example, the pairs A=1 and
                // B=2 become A=1&B=2.
                var requestBody = string.Join("&", requestParams);
                
                // The reply string is the only result used; it is checked and trimmed below before
                // it is treated as the new id.
                var connect = new GbConnect();
                var result = connect.SendRequest(requestBody);

                // Errors come back as ordinary text rather than an HTTP failure, so the reply is
                // searched for the marker before it is treated as an id.
                if (result.Contains("Error: "))
                {
                    MessageBox.Show($"{result} {Resource1.GbPalette_BtnConnect_Click_Bitte_versuchen_Sie_es_sp_ter_noch_einmal_},",
                        CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                //remove JSON string
                result = result.Substring(2, result.Length - 4);

                // Here result holds the reply with two characters cut from each end; a
                // 10-character reply keeps the 6 characters from index 2. A reply shorter than 4
                // characters makes Substring throw, and the outer catch reports that.
                var contourUrl = $"https://maps.example/contours/{result}";

                // The label shows the website base address followed by the id; clicking it opens
                // exactly that text (see ExternalLinkLabel_LinkClicked).
                externalLinkLabel.Text = $@"{GlobalConstants.WebsiteBaseUrl}{result}";
                externalLinkLabel.Visible = true;
                
                // The type is written back from the string actually sent, so the stored
                // ContourType always matches what the service received: 2 for the village type, 1
                // otherwise.
                SelectedContour.ContourType =
                    contourType == GlobalConstants.NatureContourType ? 1 : 2;
                // ExternalId is saved only after a reply without the error marker, so a failed
                // upload keeps any earlier id.
                SelectedContour.ExternalId = result;
                // The contour is saved with its new type and id before the browser is started, so
                // a failure to open the page does not lose the id.
                ContourDao.UpdateContour(SelectedContour);

                // If no browser can be started, the address goes to the clipboard and to the
                // command line instead, so the user still gets it.
                try
                {
                    Process.Start(contourUrl);
                }
                catch (Exception e)
                {
                    Clipboard.SetText(contourUrl, TextDataFormat.Text);
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{e.Message} gespeichert in Zwischenablage; {contourUrl}");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show($"Exception: {e.Message}", CommonMessages.LorvarelContours, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                btnConnect.Enabled = true;
            }
        }

        /// <summary>
        /// Converts through ColorTranslator.ToHtml; for example, an unnamed colour with R=18, G=52
        /// and B=86 becomes #123456.
        /// </summary>
        private static string GetColorAsString(Color color)
        {
            return ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// Opens the label's text as given, which is the website address built from ExternalId; if
        /// no process can be started, the text goes to the clipboard and the command line, as in
        /// ConnectContour.
        /// </summary>
        private void ExternalLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(externalLinkLabel.Text);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.Clipboard.SetText(externalLinkLabel.Text, System.Windows.Forms.TextDataFormat.Text);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{ex.Message} gespeichert in Zwischenablage; {externalLinkLabel.Text}");
            }
        }

        /// <summary>
        /// Runs for every selection change, including those made in code by CreateContour,
        /// LoadExternalContour, DragOver and the drop handling, so all of them update the shared
        /// selection fields.
        /// </summary>
        private void TvContours_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Editing is enabled first and turned off only in the branch for the root node or no
            // selection, so the contour and folder branches keep it on.
            pnlSettings.Visible = false;
            tvContours.LabelEdit = true;
            txtDescription.Enabled = true;
            // A node's Tag decides what it is: a Contour, a Folder, or null for the root
            // "Contours" node, which gets the settings panel instead.
            SelectedContour = tvContours.SelectedNode?.Tag as Contour;
            // For a contour this keeps its parent folder, which CreateContour uses; for a folder
            // node it is replaced just below by the folder itself.
            _selectedFolder = tvContours.SelectedNode?.Parent?.Tag as Folder;

            if (SelectedContour != null)
            {
                ShowSelectedContour();
                return;
            }

            _selectedFolder = tvContours.SelectedNode?.Tag as Folder;
            if (_selectedFolder != null)
            {
                ShowSelectedFolder();
                return;
            }

            // Highlights are cleared on leaving a contour only when persistent highlighting is
            // switched off.
            if (!Settings.Default.TransientLight)
                TransientHighlighter.ClearTransients(true);

            // Nothing editable is selected here, so the description is cleared and disabled and
            // the settings panel takes its place.
            txtDescription.Text = string.Empty;
            txtDescription.Enabled = false;
            tvContours.LabelEdit = false;
            externalLinkLabel.Visible = false;
            pnlSettings.Visible = true;
        }

        /// <summary>
        /// Folders have no external link, so the label is emptied and hidden; highlights left from
        /// a previously selected contour stay as they are.
        /// </summary>
        private void ShowSelectedFolder()
        {
            externalLinkLabel.Text = string.Empty;
            externalLinkLabel.Visible = false;
            txtDescription.Text = _selectedFolder.Description;
        }

        /// <summary>
        /// Clears earlier highlights with false before drawing new ones; the link label is made
        /// visible even when its text is empty for a contour that was never published.
        /// </summary>
        private void ShowSelectedContour()
        {
            TransientHighlighter.ClearTransients(false);

            externalLinkLabel.Text = string.IsNullOrEmpty(SelectedContour.ExternalId)
                ? string.Empty
                : $@"{GlobalConstants.WebsiteBaseUrl}{SelectedContour.ExternalId}";
            externalLinkLabel.Visible = true;
            txtDescription.Text = SelectedContour.Description;

            // The shared polyline list is replaced on every selection; with no polylines the
            // screen is only refreshed so the previous highlight disappears.
            GbStart.ExternalPlines = _entitiesUtils.BuildPolylines(SelectedContour);

            if (GbStart.ExternalPlines.Count == 0)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                return;
            }

            TransientHighlighter.ShowTransients(false);
        }

        private void tvContours_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // An empty or unchanged label (Label is null when the edit is cancelled) keeps the old
            // title and writes nothing.
            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            // The contour is checked before the folder; a node whose Tag is neither gets its new
            // label in the tree, but nothing is saved.
            var selectedContour = tvContours.SelectedNode?.Tag as Contour;

            if (selectedContour != null)
            {
                UpdateContourTitle(e, selectedContour);
                return;
            }

            var selectedFolder = tvContours.SelectedNode?.Tag as Folder;

            if (selectedFolder != null) UpdateFolderTitle(e, selectedFolder);
        }

        /// <summary>
        /// The Folder object in the node's Tag is changed before saving, so the tree and the store
        /// hold the same title.
        /// </summary>
        private void UpdateFolderTitle(NodeLabelEditEventArgs e, Folder selectedFolder)
        {
            selectedFolder.Title = e.Label;
            ContourDao.UpdateFolderTitle(selectedFolder);
        }

        /// <summary>
        /// Same order as for folders: the contour in the node's Tag is changed first, then only its
        /// title is written.
        /// </summary>
        private void UpdateContourTitle(NodeLabelEditEventArgs e, Contour selectedContour)
        {
            selectedContour.Title = e.Label;
            ContourDao.UpdateContourTitle(selectedContour);
        }

        private void BtnAddContour_Click(object sender, EventArgs e)
        {
            AddContourAndSelect();
        }

        /// <summary>
        /// Shared by the add button and by all three "new contour" menu items, so every new contour
        /// goes straight into single polyline picking.
        /// </summary>
        private void AddContourAndSelect()
        {
            CreateContour();
            SelectSinglePolyline();
        }

        /// <summary>
        /// The title comes from ContourTreeHelper, which receives the tree and the add-date
        /// setting.
        /// </summary>
        private void CreateContour()
        {
            var contourTitle = ContourTreeHelper.GetNewNodeName(tvContours, Settings.Default.AddDateToContourName);

            // A new contour goes into the selected folder, or the folder of the selected contour,
            // or to the top level (0) when there is none; AfterSelect sets _selectedFolder so.
            var contour = Contour.NewContour(_selectedFolder?.Id ?? 0, contourTitle);

            var treeNode = ContourTreeHelper.AddContourToSelectedFolder(tvContours, contour, _contourContextMenu);

            // Selecting the node runs AfterSelect, which sets SelectedContour to the new contour
            // before the polyline selection in AddContourAndSelect.
            tvContours.SelectedNode = treeNode;

            // The node is shown before the contour is saved; if AddContour throws, the node stays
            // in the tree.
            ContourDao.AddContour(contour);

            // Runs after AddContour, so the node's look is set from the same contour object that
            // was stored.
            ContourTreeHelper.UpdateNodeAppearance(tvContours.SelectedNode, contour);
        }

        /// <summary>
        /// Only contour nodes have a colour; for any other node it returns before the dialog opens.
        /// </summary>
        private void ChangeColor()
        {
            var selectedContour = tvContours.SelectedNode.Tag as Contour;

            if (selectedContour == null)
                return;

            // Colours are stored as ARGB integers, so they round-trip through Color.FromArgb and
            // ToArgb.
            ColorDialog.Color = Color.FromArgb(selectedContour.Color);
            ColorDialog.FullOpen = true;

            if (ColorDialog.ShowDialog() != DialogResult.OK)
                return;

            // The node text colour and the stored value change together, and only after OK, so
            // cancelling leaves both as they were.
            tvContours.SelectedNode.ForeColor = ColorDialog.Color;
            selectedContour.Color = ColorDialog.Color.ToArgb();
            ContourDao.UpdateContourColor(selectedContour);
        }

        /// <summary>
        /// Selects the node on any mouse button, so a right-click makes the node selected before
        /// its context menu handler reads tvContours.SelectedNode.
        /// </summary>
        private void TvContours_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tvContours.SelectedNode = e.Node;
        }

        /// <summary>
        /// The text goes to the node that is selected at the moment the box is left, with contour
        /// checked before folder; with the root or nothing selected, the text is not stored.
        /// </summary>
        private void TxtDescription_Leave(object sender, EventArgs e)
        {
            var selectedContour = tvContours.SelectedNode?.Tag as Contour;
            if (selectedContour != null)
            {
                UpdateContourDescription(selectedContour);
                return;
            }

            var selectedFolder = tvContours.SelectedNode?.Tag as Folder;
            if (selectedFolder != null) UpdateFolderDescription(selectedFolder);
        }

        private void UpdateFolderDescription(Folder selectedFolder)
        {
            // Called on Leave and MouseLeave, so it runs often; nothing is written unless the text
            // really changed.
            if (selectedFolder.Description == txtDescription.Text)
                return;

            selectedFolder.Description = txtDescription.Text;
            ContourDao.UpdateFolderDescription(selectedFolder);
        }

        /// <summary>
        /// Same unchanged-text check as for folders, so leaving the box without an edit causes no
        /// write.
        /// </summary>
        private void UpdateContourDescription(Contour selectedContour)
        {
            if (selectedContour.Description == txtDescription.Text)
                return;

            selectedContour.Description = txtDescription.Text;
            ContourDao.UpdateContourDescription(selectedContour);
        }

        private void BtnClip_Click(object sender, EventArgs e)
        {
            InsertContour();
        }

        /// <summary>
        /// Needs stored coordinates; the shared GbStart.ExternalPlines list is rebuilt from them
        /// before the GBADDEPLNS command is queued, and if no polylines result, no command is sent.
        /// </summary>
        private void InsertContour()
        {
            if (string.IsNullOrEmpty(SelectedContour?.Coordinates))
                return;

            GbStart.ExternalPlines = _entitiesUtils.BuildPolylines(SelectedContour);
            if (GbStart.ExternalPlines.Any())
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute($"{(char)27}{(char)27}GBADDEPLNS ", false, true, false);
        }

        /// <summary>
        /// Every failure while loading (network, JSON, colour or coordinate parsing, store) is
        /// shown as a message; ContourTreeHelper.CheckTextBox runs only when loading returns
        /// without an exception.
        /// </summary>
        private void BtnLoad_Click(object sender, EventArgs e)
        {
            try
            {
                LoadExternalContour();
                ContourTreeHelper.CheckTextBox(linkTextBox);
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Exception: {exception.Message}", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Turns a pasted link into an id, fetches that contour's JSON from the API, builds a local
        /// Contour from the first datum, saves it and adds it to the tree as the selected node.
        /// </summary>
        private void LoadExternalContour()
        {
            // Line breaks pasted with the link are removed before the id parameter is looked for.
            var path = this.linkTextBox.Text.Replace("\r\n", String.Empty);
            if (string.IsNullOrEmpty(path) || !path.Contains(GlobalConstants.IdParameter))
            {
                MessageBox.Show(Resource1.GbPalette_BtnLoad_Click_Bitte_geben_sie_eine_g_ltige_Adresse_ein_, NorraLix.CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The id is the text after the last '=', with the parameter name removed in case it
            // follows that sign.
            var items = path.Split('=');
            // For example, the text a=b=42 splits into a, b and 42, so the id is 42; text without
            // any '=' is taken whole.
            var id = items.Last();
            id = id.Replace(GlobalConstants.IdParameter, String.Empty);
            
            // The id is resolved as a relative address against ApiUrl: with a base that ends in
            // '/' it is appended to the path, while without the slash it replaces the last path
            // segment.
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(GlobalConstants.ApiUrl),
            };
            // The request blocks the UI thread until the service answers; failures surface as
            // exceptions caught in BtnLoad_Click.
            var externalContourData = httpClient.GetStringAsync(id).Result;
            // Malformed JSON throws here, and BtnLoad_Click reports it.
            ExternalContour externalContour = JsonConvert.DeserializeObject<ExternalContour>(externalContourData);

            // A null reply or null Data makes this comparison false, so only an empty array is
            // reported here; a null then throws on the next line and is shown by the caller.
            if (externalContour?.Data?.Length == 0)
            {
                MessageBox.Show(Resource1.GbPalette_BtnLoad_Click_Keine_Daten_gefunden_, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var firstDatum = externalContour.Data.FirstOrDefault();
            var firstX = firstDatum?.Points?.FirstOrDefault()?.X;
            // Only the first datum and its first point are checked; a contour is created only if
            // that point has an X value.
            if (!firstX.HasValue)
            {
                MessageBox.Show("Keine Koordinaten gefunden!", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Data is known to be non-empty at this point, so First returns the same datum that
            // was checked above.
            var datum = externalContour.Data.First();

            // The colour arrives as an HTML string; FromHtml turns #123456 into R=18, G=52, B=86,
            // which is stored as ARGB like a locally picked colour.
            var color = ColorTranslator.FromHtml(datum.Color);
            // A contour loaded from a link goes into the folder of the selected node, or into the
            // folder of the selected contour; with nothing selected it goes to the top level (0).
            var folderId = GetFolderId(tvContours.SelectedNode);
            // The loaded id is kept as ExternalId, so the new contour shows the same website link
            // as the published one.
            var contour = new Contour()
            {
                Coordinates = _entitiesUtils.JoinPointGroups(datum.Points),
                ContourType = _entitiesUtils.ParseContourType(datum.Typ),
                Description = datum.Description,
                ExternalId = id,
                Color = color.ToArgb(),
                Title = datum.Title,
                FolderId = folderId
            };
            
            // Polylines are refreshed before saving so the stored contour reflects the new
            // coordinates.
            contour.SplitPolylines();
            
            ContourDao.AddContour(contour);

            var treeNode = ContourTreeHelper.AddContour(tvContours, contour, _contourContextMenu);

            // Selecting the new node runs AfterSelect, which shows its link and description and
            // highlights its polylines.
            tvContours.SelectedNode = treeNode;
        }

        /// <summary>
        /// Maps a node to the folder a new item goes into: a folder node gives its own id, a
        /// contour node gives its FolderId, and the untagged root node or no selection gives 0, the
        /// top level.
        /// </summary>
        private int GetFolderId(TreeNode node)
        {
            if (node == null)
            {
                return 0;
            }

            if (node.Tag is Folder folder)
            {
                return folder.Id;
            }
            
            if (node.Tag is Contour contour)
            {
                return contour.FolderId;
            }

            return 0;
        }
        
        private void MniAddFolder_Click(object sender, EventArgs e)
        {
            AddFolder();
        }

        private void AddFolder()
        {
            // If a contour is selected, the new folder goes under that contour's parent folder; at
            // the top level the parent stays null and the folder id stays 0.
            var parent = tvContours.SelectedNode;
            
            var selectedFolder = tvContours.SelectedNode?.Tag as Folder;
            if (selectedFolder == null)
            {
                selectedFolder = tvContours.SelectedNode?.Parent?.Tag as Folder;
                parent = tvContours.SelectedNode?.Parent;
            }

            var selectedFolderId = 0;
            if (selectedFolder != null)
            {
                selectedFolderId = selectedFolder.Id;
            }
            
            // CreateChild receives the parent id, 0 at the top level; the same Folder object then
            // sits in the node's Tag and is passed to the store.
            var folder = Folder.CreateChild(selectedFolderId);
            
            var treeNode = ContourTreeHelper.AddFolderNode(tvContours, folder, parent, _folderContextMenu);
            tvContours.SelectedNode = treeNode;

            // Editing starts right away so the user can name the folder; the folder is saved first
            // with its default title, and the title is written again in AfterLabelEdit.
            tvContours.SelectedNode.BeginEdit();
            
            ContourDao.AddFolder(folder);
        }

        /// <summary>
        /// Collects the ids of this folder and of every folder below it. isChild is passed along
        /// but never read.
        /// </summary>
        private void CollectFolderIds(List<int> ids, bool isChild, TreeNode node)
        {
            var folder = node.Tag as Folder;
            if (folder == null)
            {
                return;
            }

            ids.Add(folder.Id);
            if (node.Nodes.Count == 0)
            {
                return;
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                var subFolder = subNode.Tag as Folder;
                if (subFolder == null)
                {
                    continue;
                }

                // Subfolders with children recurse and add their own id at the start of that call,
                // while leaf subfolders are added here, so each folder id is added once; for A
                // containing B containing C, the ids come out as A, B, C.
                if (subNode.Nodes.Count > 0)
                {
                    CollectFolderIds(ids, isChild, subNode);
                }
                else
                {
                    ids.Add(subFolder.Id);
                }
            }
        }
        
        private void MniDeleteFolder_Click(object sender, EventArgs e)
        {
            DeleteFolder();
        }

        private void DeleteFolder()
        {
            // Only folder nodes can be deleted here; the untagged root and contour nodes return at
            // once.
            var selectedFolder = tvContours.SelectedNode?.Tag as Folder;
            if (selectedFolder == null)
            {
                return;
            }

            if (MessageBox.Show(Resource1.GbPalette_MniDeleteFolder_Click_Die_Folder__ + selectedFolder.Title + Resource1.GbPalette_MniDeleteFolder_Click__und_deren_Inhalt_l_schen_, CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            
            // Contour child nodes are skipped by CollectFolderIds, since only folder ids are
            // needed: each id removes its contours and then the folder itself.
            var isChild = tvContours.SelectedNode.Nodes?.Count > 0;
            // The selected folder's id comes first, followed by every folder below it, as
            // collected by CollectFolderIds.
            var ids = new List<int> { selectedFolder.Id };
            foreach (TreeNode item in tvContours.SelectedNode.Nodes)
            {
                CollectFolderIds(ids, isChild, item);
            }

            // Contours are removed before their folder so none is left pointing at a missing
            // folder id.
            foreach (var id in ids)
            {
                ContourDao.DeleteContoursByFolderId(id);
                ContourDao.DeleteFolder(id);
            }
            
            // Nodes.Remove works only on top-level nodes; a selected nested folder is not detached
            // by this call.
            tvContours.Nodes.Remove(tvContours.SelectedNode);
        }

        private void MniChangeType_Click(object sender, EventArgs e)
        {
            ToggleContourType();
        }

        private void ToggleContourType()
        {
            var selectedContour = tvContours.SelectedNode.Tag as Contour;
            if (selectedContour == null)
            {
                return;
            }

            // Anything other than 1 becomes 1, so a contour of any other type always ends up as 1
            // or 2.
            selectedContour.ContourType = selectedContour.ContourType == 1
                ? 2
                : 1;

            // The node's look and the store are updated first; ShowSelectedContour then redraws
            // the highlight and link for the new type.
            ContourTreeHelper.UpdateNodeAppearance(tvContours.SelectedNode, selectedContour);
            ContourDao.UpdateContour(selectedContour);
            ShowSelectedContour();
        }
        
        private void MniDeleteCoordinates_Click(object sender, EventArgs e)
        {
            DeleteInnerCoordinates();
        }

        private void DeleteInnerCoordinates()
        {
            var selectedContour = tvContours.SelectedNode.Tag as Contour;
            if (string.IsNullOrEmpty(selectedContour?.Coordinates))
            {
                return;
            }

            // Several polylines are stored in one string separated by '|'; the first part is the
            // outline and everything after it is the inner coordinates removed below.
            if (!selectedContour.Coordinates.Contains('|'))
            {
                return;
            }
            
            if (MessageBox.Show(Resource1.GbPalette_MniDeleteCoordinates_Click_All_Inner_Coordinates_wil_you_delete_this_, CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            
            // For the coordinates A|B|C the split keeps A and drops B and C.
            var mainPolyline = selectedContour.Coordinates.Split('|').First();
            selectedContour.Coordinates = mainPolyline;
            ContourDao.UpdateContour(selectedContour);
        }
        
        private void MniEditDelete_Click(object sender, EventArgs e)
        {
            DeleteContour();
        }

        private void DeleteContour()
        {
            var selectedContour = tvContours.SelectedNode.Tag as Contour;

            if (selectedContour == null)
                return;

            if (MessageBox.Show(Resource1.GbPalette_MniEditDelete_Click_die_L_ + selectedContour.Title + Resource1.GbPalette_MniEditDelete_Click__wirklich_l_schen_, CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // The contour is removed from the store before its node is removed from the tree.
            ContourDao.DeleteContour(selectedContour);
                
            tvContours.SelectedNode.Remove();

            // The selection is reset only when the tree is completely empty; otherwise AfterSelect
            // on the next node updates it.
            if (tvContours.Nodes.Count == 0)
                ResetSelection();
        }

        /// <summary>
        /// Clears only the link, the description and SelectedContour; _selectedFolder keeps its
        /// last value.
        /// </summary>
        private void ResetSelection()
        {
            externalLinkLabel.Text = string.Empty;
            externalLinkLabel.Visible = false;
            txtDescription.Text = string.Empty;
            SelectedContour = null;
        }

        private void MniAddContour_Click(object sender, EventArgs e)
        {
            AddContourAndSelect();
        }

        private void MniChangeColor_Click(object sender, EventArgs e)
        {
            ChangeColor();
        }

        private void MniInsertContour_Click(object sender, EventArgs e)
        {
            InsertContour();
        }

        private void MniAddSubFolder_Click(object sender, EventArgs e)
        {
            AddFolder();
        }

        private void MniAddFolderContour_Click(object sender, EventArgs e)
        {
            AddContourAndSelect();
        }

        private void MniAddRootFolder_Click(object sender, EventArgs e)
        {
            AddFolder();
        }

        private void MniAddRootContour_Click(object sender, EventArgs e)
        {
            AddContourAndSelect();
        }

        /// <summary>
        /// Runs when the control first loads. It creates the ContourMongoDao store, migrates old
        /// data, reads contours and folders, and builds three context menus: contour, folder and
        /// root. Then it adds the untagged root node, fills the tree and applies the saved
        /// settings.
        /// </summary>
        private void GbPalette_Load(object sender, EventArgs e)
        {
            ContourDao = new ContourMongoDao();
            
            // Old data is migrated before the new store is read, so migrated contours show up in
            // the tree built below.
            UpdateContours();

            // Both lists are read once here and handed to BuildTree; later changes go through the
            // tree and the store directly.
            var contours = ContourDao.GetContours();
            var folders = ContourDao.GetFolders();

            // CONTEXT MENU - CONTOUR

            var addFolderContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Create_new_folder, imageList.Images["Folder"]);
            addFolderContextMenuItem.Click += MniAddFolder_Click;

            var separator = new ToolStripSeparator();

            var deleteContourContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Delete, imageList.Images["Delete"]);
            deleteContourContextMenuItem.Click += MniEditDelete_Click;

            var deleteCoordinatesContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Delete_inner_coordinates);
            deleteCoordinatesContextMenuItem.Click += MniDeleteCoordinates_Click;

            var separator1 = new ToolStripSeparator();

            var addNewContourContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Neu__n_contour, imageList.Images["ContourNatureClosed"]);
            addNewContourContextMenuItem.Click += MniAddContour_Click;

            var changeColorContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Change_color__);
            changeColorContextMenuItem.Click += MniChangeColor_Click;

            var changeTypeContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Change_Typ);
            changeTypeContextMenuItem.Click += MniChangeType_Click;

            var separator2 = new ToolStripSeparator();

            var insertContourContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Insert_contour_content, imageList.Images["Update"]);
            insertContourContextMenuItem.Click += MniInsertContour_Click;

            // The image keys used by these items (Folder, Delete, ContourNatureClosed, Update) are
            // the names set on imageList in InitializeComponent.
            _contourContextMenu = new ContextMenuStrip
            {
                Items =
                {
                    addFolderContextMenuItem,
                    separator,
                    deleteContourContextMenuItem,
                    deleteCoordinatesContextMenuItem,
                    separator1,
                    addNewContourContextMenuItem,
                    changeColorContextMenuItem,
                    changeTypeContextMenuItem,
                    separator2,
                    insertContourContextMenuItem,
                }
            };

            // CONTEXT MENU - FOLDER

            var addNewSubFolderContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Create_new_folder, imageList.Images["Folder"]);
            addNewSubFolderContextMenuItem.Click += MniAddSubFolder_Click;

            var deleteFolderContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Delete_Folder, imageList.Images["Delete"]);
            deleteFolderContextMenuItem.Click += MniDeleteFolder_Click;

            var separator3 = new ToolStripSeparator();

            var addFolderContourContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Neu__n_contour, imageList.Images["ContourNatureClosed"]);
            addFolderContourContextMenuItem.Click += MniAddFolderContour_Click;

            _folderContextMenu = new ContextMenuStrip
            {
                Items = {addNewSubFolderContextMenuItem, deleteFolderContextMenuItem, separator3, addFolderContourContextMenuItem}
            };

            // CONTEXT MENU - ROOT

            var addFolderNodeContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Create_new_folder, imageList.Images["Folder"]);
            addFolderNodeContextMenuItem.Click += MniAddRootFolder_Click;

            var addRootContourContextMenuItem = new ToolStripMenuItem(Resources.GbPalette_Loaded_Neu__n_contour, imageList.Images["ContourNatureClosed"]);
            addRootContourContextMenuItem.Click += MniAddRootContour_Click;

            // Shared by the root node and by the empty tree area set below, and offers only "new
            // folder" and "new contour".
            var addFolderContextMenu = new ContextMenuStrip
            {
                Items =
                {
                    addFolderNodeContextMenuItem,
                    addRootContourContextMenuItem,
                }
            };

            tvContours.ImageList = imageList;

            // The root node has no Tag, which AfterSelect, DragOver and DragDrop all use to
            // recognise it.
            tvContours.Nodes.Add(new TreeNode
            {
                Text = Resource1.GbPalette_Loaded_Contours,
                ForeColor = Color.DarkGray,
                ContextMenuStrip = addFolderContextMenu,
                ImageKey = "AssemblyIcon",
                SelectedImageKey = "AssemblyIcon",
            });

            ContourTreeHelper.BuildTree(tvContours, folders, contours, _folderContextMenu, _contourContextMenu);

            tvContours.ContextMenuStrip = addFolderContextMenu;

            // Setting Checked fires CheckedChanged whenever the value changes, and those handlers
            // write the same value back to Settings.
            this.chkColorByObject.Checked = Settings.Default.ContourColorByObject;
            chkTransient.Checked = Settings.Default.TransientLight;
            btnUserColor.ForeColor = Settings.Default.UserColor;
            this.chkAddDate.Checked = Settings.Default.AddDateToContourName;
            
            // Nothing is selected yet, so the settings panel starts visible, and BringToFront
            // keeps it above the description box and link label in the same panel.
            this.pnlSettings.Visible = true;
            this.pnlSettings.BringToFront();
        }

        /// <summary>
        /// Moves contours and folders from the older ContourDao store into the store created in
        /// GbPalette_Load, then deletes the old data file.
        /// </summary>
        private void UpdateContours()
        {
            // The old data file only exists before migration; it is deleted once a migration
            // succeeds, so this runs until one does.
            if (!File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ContoursMdbFileData.dll"))
            {
                return;
            }

            try
            {
                // Records are read from this local old-store instance and written into the
                // ContourDao field; the two names differ only in case.
                var contourDao = new ContourDao();
                var contours = contourDao.GetContours();
                var folders = contourDao.GetFolders();
                // When both lists are null or empty, nothing is copied and no message is shown,
                // but the old file is still deleted below.
                if ((folders != null && folders.Count > 0) || (contours != null && contours.Count > 0))
                {
                    MessageBox.Show(Resource1.ContourUpdateMessageContent, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The ids already in the new store are read once, before the loops, and each
                    // old record is compared only against this snapshot.
                    var newContours = ContourDao.GetContours();
                    var newFolders = ContourDao.GetFolders();
                    if (contours != null && contours.Count > 0)
                    {
                        foreach (var contour in contours)
                        {
                            // Every old record is copied only if no record with the same id is
                            // already in the new store, so running this again adds no duplicates,
                            // and then removed from the old store.
                            if (!newContours.Any(a => a.Id == contour.Id))
                            {
                                ContourDao.AddContour(contour);
                            }
                            contourDao.DeleteContour(contour);
                        }
                    }

                    if (folders != null && folders.Count > 0)
                    {
                        foreach (var folder in folders)
                        {
                            if (!newFolders.Any(a => a.Id == folder.Id))
                            {
                                ContourDao.AddFolder(folder);
                            }
                            contourDao.DeleteFolder(folder.Id);
                        }
                    }

                    MessageBox.Show(Resource1.ContourUpdateMessageCompleteContent, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
            }
            catch (Exception ex)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
                return;
            }

            // The old file is deleted only after the migration above succeeded; its errors are
            // written to the command line and the migration runs again on the next start.
            try
            {
                var filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ContoursMdbFileData.dll";
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    MessageBox.Show(Resource1.OldDataRemoved, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
            }
        }

        /// <summary>
        /// Enter and Leave hand the box to ContourTreeHelper, which clears and restores its
        /// placeholder text.
        /// </summary>
        private void LinkTextBox_Enter(object sender, EventArgs e)
        {
            ContourTreeHelper.ClearPlaceholder(linkTextBox);
        }

        private void LinkTextBox_Leave(object sender, EventArgs e)
        {
            ContourTreeHelper.RestorePlaceholder(linkTextBox);
        }

        private void tvContours_DragDrop(object sender, DragEventArgs e)
        {
            // The target is the node selected during DragOver, not the node under the cursor;
            // DragOver maps a contour inside a folder to that folder and the root or empty space
            // to null.
            var targetNode = tvContours.SelectedNode;
            var targetType = targetNode?.Tag?.GetType();
            // The dragged node comes from the data object filled in tvContours_ItemDrag, which
            // holds the TreeNode itself.
            var dropNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var dropType = dropNode.Tag?.GetType();

            // A drop on the root or on empty space means moving to the top level: parent or folder
            // id 0.
            if (targetType == null)
            {
                // A top-level folder dropped on empty space is already at the top level, so
                // nothing happens.
                if (dropType == typeof(Folder) && dropNode.Parent == null)
                {
                    return;
                }

                if (dropType == typeof(Folder))
                {
                    if (MessageBox.Show("Ordner \"" + dropNode.Text + "\" auf die oberste Ebene verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }

                    // The node is moved in the tree first; then the folder's ParentId is set to 0
                    // and saved.
                    dropNode.Remove();
                    tvContours.Nodes.Add(dropNode);
                    var folder = dropNode.Tag as Folder;
                    folder.ParentId = 0;
                    ContourDao.UpdateFolderParent(folder);
                }

                // Only a contour inside a folder is moved; a top-level contour dropped on empty
                // space stays where it is.
                if (dropType == typeof(Contour) && dropNode.Parent != null)
                {
                    if (MessageBox.Show("Contour \"" + dropNode.Text + "\" auf die oberste Ebene verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }

                    dropNode.Remove();
                    tvContours.Nodes.Add(dropNode);
                    var contour = dropNode.Tag as Contour;
                    contour.FolderId = 0;
                    ContourDao.UpdateContourFolder(contour);
                }

                return;
            }

            // Dropping a node on itself or on its current parent changes nothing.
            if (dropType == null || targetNode == dropNode.Parent || targetNode == dropNode)
            {
                return;
            }

            if (dropType == typeof(Folder) && targetType == typeof(Contour))
            {
                // DragOver turns a nested contour target into its folder, so a contour target here
                // is at the top level, and a folder already at the top level has nowhere to go.
                if (dropNode.Parent == null)
                {
                    return;
                }

                // A folder dropped on a top-level contour also goes to the top level; a folder is
                // never nested under a contour.
                if ((targetNode.Nodes?.Count ?? 0) == 0 && targetNode.Parent == null)
                {
                    if (MessageBox.Show("Ordner \"" + dropNode.Text + "\" auf die oberste Ebene verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }

                    dropNode.Remove();
                    tvContours.Nodes.Add(dropNode);
                    var folder = dropNode.Tag as Folder;
                    folder.ParentId = 0;
                    ContourDao.UpdateFolderParent(folder);
                }

                return;
            }

            if (dropType == typeof(Contour) && targetType == typeof(Folder))
            {
                if (MessageBox.Show("Contour \"" + dropNode.Text + "\" in den Ordner verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                // MoveNode re-parents and expands the folder; the contour's FolderId then takes
                // the folder's id and is saved.
                MoveNode(targetNode, dropNode);
                var contour = dropNode.Tag as Contour;
                var folder = targetNode.Tag as Folder;
                contour.FolderId = folder.Id;
                ContourDao.UpdateContourFolder(contour);
                return;
            }

            if (dropType == typeof(Contour) && targetType == typeof(Contour))
            {
                // Both at the top level means no move; a top-level target sends the dragged
                // contour to the top level, and any other target puts it into the target's parent
                // folder.
                if (targetNode.Parent == null && dropNode.Parent == null)
                {
                    return;
                }

                if (MessageBox.Show("Contour \"" + dropNode.Text + "\" verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                dropNode.Remove();
                if (targetNode.Parent == null)
                {
                    tvContours.Nodes.Add(dropNode);
                    var rootContour = dropNode.Tag as Contour;
                    rootContour.FolderId = 0;
                    ContourDao.UpdateContourFolder(rootContour);
                    return;
                }

                targetNode.Parent.Nodes.Add(dropNode);
                tvContours.SelectedNode = targetNode;
                targetNode.Expand();
                var contour = dropNode.Tag as Contour;
                var folder = targetNode.Parent.Tag as Folder;
                contour.FolderId = folder.Id;
                ContourDao.UpdateContourFolder(contour);
                return;
            }

            // Here the target is a folder. A folder cannot move into its own subtree, since that
            // would detach the branch from the tree.
            if (dropType == typeof(Folder))
            {
                if (dropNode.Nodes != null)
                {
                    // Example: when dragging folder A, which holds B, which holds C, onto C, C is
                    // not a direct child, but GetNodeLoop over B's children finds it and the drop
                    // is cancelled.
                    foreach (TreeNode subNode in dropNode.Nodes)
                    {
                        if (subNode == targetNode)
                        {
                            return;
                        }

                        if (GetNodeLoop(subNode.Nodes, targetNode))
                        {
                            return;
                        }
                    }
                }

                if (MessageBox.Show("Ordner \"" + dropNode.Text + "\" verschieben?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                MoveNode(targetNode, dropNode);
                var folder = dropNode.Tag as Folder;
                var parentFolder = targetNode.Tag as Folder;
                folder.ParentId = parentFolder.Id;
                ContourDao.UpdateFolderParent(folder);
                return;
            }
        }

        /// <summary>
        /// Remove detaches the node first, because a TreeNode can belong to only one collection at
        /// a time; Expand then shows the moved node under its new parent.
        /// </summary>
        private static void MoveNode(TreeNode treeNode, TreeNode dropNode)
        {
            dropNode.Remove();
            treeNode.Nodes.Add(dropNode);
            treeNode.Expand();
        }

        /// <summary>
        /// Searches the whole subtree depth-first for the given node; true means the target is
        /// below the dragged folder.
        /// </summary>
        private bool GetNodeLoop(TreeNodeCollection subNodes, TreeNode treeNode)
        {
            if (subNodes == null || subNodes.Count == 0)
            {
                return false;
            }

            foreach (TreeNode subNode in subNodes)
            {
                if (subNode == treeNode)
                {
                    return true;
                }

                if (subNode.Nodes != null && GetNodeLoop(subNode.Nodes, treeNode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes the dragged TreeNode itself as the data, which DragDrop reads back with
        /// GetData(typeof(TreeNode)).
        /// </summary>
        private void tvContours_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void tvContours_DragEnter(object sender, DragEventArgs e)
        {
            // Always offers a move; the drop handler decides whether anything actually changes.
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Moving the selection here both shows the drop target and passes it to DragDrop.
        /// </summary>
        private void tvContours_DragOver(object sender, DragEventArgs e)
        {
            // Drag coordinates are in screen space and are converted to tree coordinates before
            // the hit test.
            var clientPoint = tvContours.PointToClient(new Point(e.X, e.Y));
            var nodeAt = tvContours.GetNodeAt(clientPoint);
            if (nodeAt == null || nodeAt.Tag == null)
            {
                tvContours.SelectedNode = null;
                return;
            }

            var targetType = nodeAt?.Tag?.GetType();
            if (targetType == typeof(Folder))
            {
                tvContours.SelectedNode = nodeAt;
                return;
            }

            if (targetType == typeof(Contour))
            {
                if (nodeAt.Parent != null)
                {
                    tvContours.SelectedNode = nodeAt.Parent;
                    return;
                }

                tvContours.SelectedNode = nodeAt;
                return;
            }
        }
        
        private void ChkColorByObject_CheckedChanged(object sender, EventArgs e)
        {
            // Saved right away, so the choice is kept across sessions.
            Settings.Default.ContourColorByObject = chkColorByObject.Checked;
            Settings.Default.Save();
        }

        /// <summary>
        /// The chosen colour is the one sent with each upload in ConnectContour, and the button's
        /// text colour shows it.
        /// </summary>
        private void btnUserColor_Click(object sender, EventArgs e)
        {
            ColorDialog.Color = Settings.Default.UserColor;
            ColorDialog.FullOpen = true;

            if (ColorDialog.ShowDialog() != DialogResult.OK)
                return;

            Settings.Default.UserColor = ColorDialog.Color;
            Settings.Default.Save();

            btnUserColor.ForeColor = Settings.Default.UserColor;
        }

        private void TvContours_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Runs on the contour selected before the double-click; with no contour selected the
            // result is empty and nothing is highlighted.
            GbStart.ExternalPlines = _entitiesUtils.BuildPolylines(SelectedContour);

            if (GbStart.ExternalPlines.Count == 0)
                return;

            // Same clear-then-show order as ShowSelectedContour, but ShowTransients receives true
            // here.
            TransientHighlighter.ClearTransients(false);
            TransientHighlighter.ShowTransients(true);
        }

        private void ChkTransient_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.TransientLight = chkTransient.Checked;
            Settings.Default.Save();
            
            // Switching the option off clears highlights at once with true; switching it on shows
            // nothing until the next selection.
            if (!Settings.Default.TransientLight)
                TransientHighlighter.ClearTransients(true);
        }

        private void TvContours_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Clears SelectedContour and the tree selection, then removes all highlights with
                // true.
                SelectedContour = null;
                tvContours.SelectedNode = null;
                TransientHighlighter.ClearTransients(true);
            }
        }

        private void TxtDescription_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking Escape as handled stops it reaching the tree's handler, which would clear
            // the selection while text is being edited.
            if (e.KeyCode == Keys.Escape)
                e.Handled = true;
        }

        private void ChkAddDate_CheckedChanged(object sender, EventArgs e)
        {
            // CreateContour reads this setting when it builds a title, so it affects only contours
            // created afterwards.
            Settings.Default.AddDateToContourName = chkAddDate.Checked;
            Settings.Default.Save();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container holding the image list and tooltip is disposed before the
            // base control disposes its child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every child control and wires its event handlers, with layout
        /// suspended until the end; it is called from Initialize, so no handler here can fire
        /// before that call. The image list keys set here are the names used by the buttons, the
        /// context menus and the root node.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(GbPalette));
            this.btnSelectSingle = new Button();
            this.imageList = new ImageList(this.components);
            this.btnSelectMultiple = new Button();
            this.tvContours = new TreeView();
            this.btnConnect = new Button();
            this.linkTextBox = new TextBox();
            this.externalLinkLabel = new LinkLabel();
            this.ColorDialog = new ColorDialog();
            this.btnAddContour = new Button();
            this.btnLoad = new Button();
            this.btnClip = new Button();
            this.txtDescription = new TextBox();
            this.toolTip = new ToolTip(this.components);
            this.btnUnused = new Button();
            this.btnUserColor = new Button();
            this.splitter = new Splitter();
            this.splitContainer = new SplitContainer();
            this.pnlSettings = new Panel();
            this.chkTransient = new CheckBox();
            this.chkColorByObject = new CheckBox();
            this.chkAddDate = new CheckBox();
            ((ISupportInitialize)this.splitContainer).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSelectSingle
            // 
            this.btnSelectSingle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSelectSingle.ImageKey = "SelectSingle";
            this.btnSelectSingle.ImageList = this.imageList;
            this.btnSelectSingle.Location = new Point(292, 79);
            this.btnSelectSingle.Name = "btnSelectSingle";
            this.btnSelectSingle.Size = new Size(24, 24);
            this.btnSelectSingle.TabIndex = 0;
            this.toolTip.SetToolTip(this.btnSelectSingle, "Polyline zuweisen");
            this.btnSelectSingle.UseVisualStyleBackColor = true;
            this.btnSelectSingle.Click += new EventHandler(this.BtnSelectSingle_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            this.imageList.TransparentColor = Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Update");
            this.imageList.Images.SetKeyName(1, "SelectMultiple");
            this.imageList.Images.SetKeyName(2, "SelectSingle");
            this.imageList.Images.SetKeyName(3, "ContourNatureClosed");
            this.imageList.Images.SetKeyName(4, "Connect");
            this.imageList.Images.SetKeyName(5, "Load");
            this.imageList.Images.SetKeyName(6, "Delete");
            this.imageList.Images.SetKeyName(7, "Folder");
            this.imageList.Images.SetKeyName(8, "ContourNature");
            this.imageList.Images.SetKeyName(9, "ContourVillage");
            this.imageList.Images.SetKeyName(10, "FolderOpen");
            this.imageList.Images.SetKeyName(11, "AssemblyIcon");
            // 
            // btnSelectMultiple
            // 
            this.btnSelectMultiple.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSelectMultiple.ImageKey = "SelectMultiple";
            this.btnSelectMultiple.ImageList = this.imageList;
            this.btnSelectMultiple.Location = new Point(292, 109);
            this.btnSelectMultiple.Name = "btnSelectMultiple";
            this.btnSelectMultiple.Size = new Size(24, 24);
            this.btnSelectMultiple.TabIndex = 1;
            this.toolTip.SetToolTip(this.btnSelectMultiple, "Mehrere Polylines zuweisen");
            this.btnSelectMultiple.UseVisualStyleBackColor = true;
            this.btnSelectMultiple.Click += new EventHandler(this.BtnSelectMultiple_Click);
            // 
            // tvContours
            // 
            this.tvContours.AllowDrop = true;
            this.tvContours.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tvContours.BorderStyle = BorderStyle.None;
            this.tvContours.HideSelection = false;
            this.tvContours.HotTracking = true;
            this.tvContours.LabelEdit = true;
            this.tvContours.Location = new Point(3, 3);
            this.tvContours.Name = "tvContours";
            this.tvContours.ShowNodeToolTips = true;
            this.tvContours.Size = new Size(323, 301);
            this.tvContours.TabIndex = 2;
            this.tvContours.AfterLabelEdit += new NodeLabelEditEventHandler(this.tvContours_AfterLabelEdit);
            this.tvContours.ItemDrag += new ItemDragEventHandler(this.tvContours_ItemDrag);
            this.tvContours.AfterSelect += new TreeViewEventHandler(this.TvContours_AfterSelect);
            this.tvContours.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.TvContours_NodeMouseClick);
            this.tvContours.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.TvContours_NodeMouseDoubleClick);
            this.tvContours.DragDrop += new DragEventHandler(this.tvContours_DragDrop);
            this.tvContours.DragEnter += new DragEventHandler(this.tvContours_DragEnter);
            this.tvContours.DragOver += new DragEventHandler(this.tvContours_DragOver);
            this.tvContours.KeyDown += new KeyEventHandler(this.TvContours_KeyDown);
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnConnect.ImageKey = "Connect";
            this.btnConnect.ImageList = this.imageList;
            this.btnConnect.Location = new Point(292, 139);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new Size(24, 24);
            this.btnConnect.TabIndex = 3;
            this.toolTip.SetToolTip(this.btnConnect, "Contour veröffentlichen");
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new EventHandler(this.BtnConnect_Click);
            // 
            // linkTextBox
            // 
            this.linkTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.linkTextBox.BorderStyle = BorderStyle.None;
            this.linkTextBox.Cursor = Cursors.IBeam;
            this.linkTextBox.ForeColor = Color.FromArgb(36, 36, 36);
            this.linkTextBox.Location = new Point(6, 11);
            this.linkTextBox.MaxLength = 128;
            this.linkTextBox.Name = "linkTextBox";
            this.linkTextBox.Size = new Size(292, 13);
            this.linkTextBox.TabIndex = 36;
            this.linkTextBox.Enter += new EventHandler(this.LinkTextBox_Enter);
            this.linkTextBox.Leave += new EventHandler(this.LinkTextBox_Leave);
            // 
            // externalLinkLabel
            // 
            this.externalLinkLabel.AutoSize = true;
            this.externalLinkLabel.BackColor = Color.Transparent;
            this.externalLinkLabel.LinkColor = Color.RoyalBlue;
            this.externalLinkLabel.Location = new Point(6, 5);
            this.externalLinkLabel.Name = "externalLinkLabel";
            this.externalLinkLabel.Size = new Size(59, 13);
            this.externalLinkLabel.TabIndex = 45;
            this.externalLinkLabel.TabStop = true;
            this.externalLinkLabel.Text = "link";
            this.externalLinkLabel.Visible = false;
            this.externalLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ExternalLinkLabel_LinkClicked);
            // 
            // btnAddContour
            // 
            this.btnAddContour.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAddContour.ImageKey = "ContourNatureClosed";
            this.btnAddContour.ImageList = this.imageList;
            this.btnAddContour.Location = new Point(292, 49);
            this.btnAddContour.Name = "btnAddContour";
            this.btnAddContour.Size = new Size(24, 24);
            this.btnAddContour.TabIndex = 46;
            this.toolTip.SetToolTip(this.btnAddContour, "Neue Contour");
            this.btnAddContour.UseVisualStyleBackColor = true;
            this.btnAddContour.Click += new EventHandler(this.BtnAddContour_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnLoad.ImageKey = "Load";
            this.btnLoad.ImageList = this.imageList;
            this.btnLoad.Location = new Point(304, 5);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new Size(24, 24);
            this.btnLoad.TabIndex = 48;
            this.toolTip.SetToolTip(this.btnLoad, "Contour laden");
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new EventHandler(this.BtnLoad_Click);
            // 
            // btnClip
            // 
            this.btnClip.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClip.ImageKey = "Update";
            this.btnClip.ImageList = this.imageList;
            this.btnClip.Location = new Point(292, 169);
            this.btnClip.Name = "btnClip";
            this.btnClip.Size = new Size(24, 24);
            this.btnClip.TabIndex = 49;
            this.toolTip.SetToolTip(this.btnClip, "Contour einfügen");
            this.btnClip.UseVisualStyleBackColor = true;
            this.btnClip.Click += new EventHandler(this.BtnClip_Click);
            // 
            // txtDescription
            // 
            this.txtDescription.AcceptsReturn = true;
            this.txtDescription.AcceptsTab = true;
            this.txtDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDescription.BorderStyle = BorderStyle.None;
            this.txtDescription.HideSelection = false;
            this.txtDescription.Location = new Point(3, 21);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ScrollBars = ScrollBars.Both;
            this.txtDescription.Size = new Size(323, 120);
            this.txtDescription.TabIndex = 52;
            this.txtDescription.KeyDown += new KeyEventHandler(this.TxtDescription_KeyDown);
            this.txtDescription.MouseLeave += new EventHandler(this.TxtDescription_Leave);
            this.txtDescription.Leave += new EventHandler(this.TxtDescription_Leave);
            // 
            // btnUnused
            // 
            this.btnUnused.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnUnused.ImageKey = "UserColor";
            this.btnUnused.ImageList = this.imageList;
            this.btnUnused.Location = new Point(291, 163);
            this.btnUnused.Name = "btnUnused";
            this.btnUnused.Size = new Size(24, 24);
            this.btnUnused.TabIndex = 50;
            this.toolTip.SetToolTip(this.btnUnused, "Benutzerfarbe");
            this.btnUnused.UseVisualStyleBackColor = true;
            this.btnUnused.Visible = false;
            // 
            // btnUserColor
            // 
            this.btnUserColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.btnUserColor.ImageKey = "UserColor";
            this.btnUserColor.ImageList = this.imageList;
            this.btnUserColor.Location = new Point(5, 28);
            this.btnUserColor.Name = "btnUserColor";
            this.btnUserColor.Size = new Size(321, 24);
            this.btnUserColor.TabIndex = 51;
            this.btnUserColor.Text = "Benutzerfarbe";
            this.toolTip.SetToolTip(this.btnUserColor, "Benutzerfarbe wählen");
            this.btnUserColor.UseVisualStyleBackColor = true;
            this.btnUserColor.Click += new EventHandler(this.btnUserColor_Click);
            // 
            // splitter
            // 
            this.splitter.Location = new Point(0, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new Size(3, 494);
            this.splitter.TabIndex = 53;
            this.splitter.TabStop = false;
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer.BorderStyle = BorderStyle.FixedSingle;
            this.splitContainer.Location = new Point(0, 35);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.btnUnused);
            this.splitContainer.Panel1.Controls.Add(this.tvContours);
            this.splitContainer.Panel1MinSize = 250;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.pnlSettings);
            this.splitContainer.Panel2.Controls.Add(this.externalLinkLabel);
            this.splitContainer.Panel2.Controls.Add(this.txtDescription);
            this.splitContainer.Size = new Size(331, 459);
            this.splitContainer.SplitterDistance = 309;
            this.splitContainer.TabIndex = 54;
            // 
            // pnlSettings
            // 
            this.pnlSettings.AutoSize = true;
            this.pnlSettings.Controls.Add(this.chkAddDate);
            this.pnlSettings.Controls.Add(this.chkTransient);
            this.pnlSettings.Controls.Add(this.btnUserColor);
            this.pnlSettings.Controls.Add(this.chkColorByObject);
            this.pnlSettings.Dock = DockStyle.Fill;
            this.pnlSettings.Location = new Point(0, 0);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new Size(329, 144);
            this.pnlSettings.TabIndex = 53;
            // 
            // chkTransient
            // 
            this.chkTransient.AutoSize = true;
            this.chkTransient.Location = new Point(9, 58);
            this.chkTransient.Name = "chkTransient";
            this.chkTransient.Size = new Size(296, 17);
            this.chkTransient.TabIndex = 52;
            this.chkTransient.Text = "Ausgewählte Contour hervorheben";
            this.chkTransient.UseVisualStyleBackColor = true;
            this.chkTransient.CheckedChanged += new EventHandler(this.ChkTransient_CheckedChanged);
            // 
            // chkColorByObject
            // 
            this.chkColorByObject.AutoSize = true;
            this.chkColorByObject.Location = new Point(9, 5);
            this.chkColorByObject.Name = "chkColorByObject";
            this.chkColorByObject.Size = new Size(153, 17);
            this.chkColorByObject.TabIndex = 0;
            this.chkColorByObject.Text = "Farbe nach Objekt";
            this.chkColorByObject.UseVisualStyleBackColor = true;
            this.chkColorByObject.CheckedChanged += new EventHandler(this.ChkColorByObject_CheckedChanged);
            // 
            // chkAddDate
            // 
            this.chkAddDate.AutoSize = true;
            this.chkAddDate.Location = new Point(9, 81);
            this.chkAddDate.Name = "chkAddDate";
            this.chkAddDate.Size = new Size(232, 17);
            this.chkAddDate.TabIndex = 53;
            this.chkAddDate.Text = "Datum zum Contournamen hinzufügen";
            this.chkAddDate.UseVisualStyleBackColor = true;
            this.chkAddDate.CheckedChanged += new EventHandler(this.ChkAddDate_CheckedChanged);
            // 
            // GbPalette
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.btnClip);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnAddContour);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.btnSelectMultiple);
            this.Controls.Add(this.btnSelectSingle);
            this.Controls.Add(this.linkTextBox);
            this.Controls.Add(this.splitContainer);
            this.MinimumSize = new Size(0, 300);
            this.Name = "GbPalette";
            this.Size = new Size(331, 494);
            this.Load += new EventHandler(this.GbPalette_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitContainer).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
