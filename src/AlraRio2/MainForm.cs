/*
 * Gathers an outline polyline and optional inner polylines from the active AutoCAD drawing, then
 * sends their coordinates, with a name, comment and color, to a remote service through GbConnect.
 * The selection buttons hide the form and queue the GBGETC command, and MainLine, InLines and
 * SingleSel hold the state the send step reads. A successful send shows the returned id as a link
 * and clears that state through ResetAfterExecution. Name, comment, color and checkbox choices
 * live in Settings.Default and are restored when the form loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using System.Drawing;
using NorraLix;
using ObnoLin;

namespace AlraRio2
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// True when the outline button started the pick and false when the inner-lines button did;
        /// it is set just before GBGETC is queued.
        /// </summary>
        private bool _SingleSel;
        public bool SingleSel
        {
            get { return _SingleSel; }
            set { _SingleSel = value; }
        }
        private Polyline _MainLine;
        public Polyline MainLine
        {
            get { return _MainLine; }
            set { _MainLine = value; }
        }
        /// <summary>
        /// Readonly, so the list instance never changes, but its contents are added to from outside
        /// and cleared by btnClear_Click and ResetAfterExecution.
        /// </summary>
        private readonly List<Polyline> _InLines;
        public List<Polyline> InLines
        {
            get { return _InLines; }
        }
        /// <summary>
        /// The label color captured at load, so btnClear_Click can restore it once the vertex total
        /// is back under the limit.
        /// </summary>
        private Color _DefLabelForeColor;

        #region init

        public MainForm()
        {
            InitializeComponent();
            Localization.SetCultureSpecificFromHints();
            _InLines = new List<Polyline>();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            chkSaveName.Checked = Settings.Default.SaveNameC;
            if (Settings.Default.SaveNameC)
            {
                txtName.Text = Settings.Default.SavedNameC;
            }
            else
            {
                // A fixed en-US culture keeps the default name's timestamp format the same on
                // every machine.
                CultureInfo culture = new CultureInfo("en-US");
                txtName.Text = "New Contour " + DateTime.Now.ToString(culture);
            }
            chkSaveComment.Checked = Settings.Default.SaveCommentC;
            if (Settings.Default.SaveCommentC)
            {
                txtComment.Text = Settings.Default.SavedCommentC;
            }
            chkdefCol.Checked = Settings.Default.UseDefaultColor;
            _DefLabelForeColor = lblPoints.ForeColor;
            //Title
            Text = CommonMessages.LorvarelContours + @" | Contours " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        #endregion init

        #region Selections

        private void BtnSelectContourClick(object sender, EventArgs e)
        {
            Hide();
            SingleSel = true;
            // Two escape characters cancel any command already running before GBGETC runs. The
            // form stays hidden so the user can pick in the drawing.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(String.Format("{0}{1}GBGETC ", (char)27, (char)27), false, true, false);
        }

        private void BtnEnclosedContoursClick(object sender, EventArgs e)
        {
            // Inner lines only make sense once an outline exists, so this pick is refused until
            // MainLine is set.
            if (MainLine == null)
            {
                MessageBox.Show(@"Enclosed Contour Select First.", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Hide();
            SingleSel = false;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(String.Format("{0}{1}GBGETC ", (char)27, (char)27), false, true, false);
        }

        #endregion Selections

        #region Sending

        /// <summary>
        /// Builds a six-digit uppercase hex RGB string, padding each channel to two digits and
        /// dropping alpha. For example, R=10, G=255, B=0 gives "0A", "FF" and "00", so the result
        /// is "0AFF00".
        /// </summary>
        private string GetStringFromColor(Color a)
        {
            string r, g, b;
            r = a.R.ToString("X");
            if (r.Length == 1)
            {
                r = @"0" + r;
            }
            g = a.G.ToString("X");
            if (g.Length == 1)
            {
                g = @"0" + g;
            }
            b = a.B.ToString("X");
            if (b.Length == 1)
            {
                b = @"0" + b;
            }
            return r + g + b;
        }

        private void BtnConnectClick(object sender, EventArgs e)
        {
            if (MainLine == null)
            {
                MessageBox.Show(@"Enclosed Contour Select First.", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                GbConnect client = new GbConnect();
                int nTotalVerts = 0;
                string res = string.Empty;
                // Each vertex is written as Y then X, rounded to three decimals with banker's
                // rounding. Replacing the comma turns a comma-decimal culture's "12,346" into
                // "12.346". The trailing comma is trimmed after the loop.
                for (int nLoop = 0; nLoop <= (int)MainLine.EndParam; nLoop++)
                {
                    res = res + Math.Round(MainLine.GetPointAtParameter(nLoop).Y, 3, MidpointRounding.ToEven).ToString(CultureInfo.CurrentCulture).Replace(',', '.') + @",";
                    res = res + Math.Round(MainLine.GetPointAtParameter(nLoop).X, 3, MidpointRounding.ToEven).ToString(CultureInfo.CurrentCulture).Replace(',', '.') + @",";
                    nTotalVerts++;
                }
                res = res.TrimEnd(',');
                string col = GetStringFromColor(btnColor.BackColor);
                string enc;
                // The service is told the shape is enclosed only when the polyline is flagged
                // closed and its first and last points coincide.
                if (!MainLine.Closed || MainLine.StartPoint != MainLine.EndPoint)
                {
                    enc = @"FALSE";
                }
                else
                {
                    enc = @"TRUE";
                }
                foreach (Polyline pLine in InLines)
                {
                    // Inner polylines follow the outline, each introduced by "|", so the result
                    // reads outline|inner1|inner2.
                    res += @"|";
                    for (int nLoop = 0; nLoop <= (int)pLine.EndParam; nLoop++)
                    {
                        res = res + Math.Round(pLine.GetPointAtParameter(nLoop).Y, 3, MidpointRounding.ToEven).ToString(CultureInfo.CurrentCulture).Replace(',', '.') + @",";
                        res = res + Math.Round(pLine.GetPointAtParameter(nLoop).X, 3, MidpointRounding.ToEven).ToString(CultureInfo.CurrentCulture).Replace(',', '.') + @",";
                        nTotalVerts++;
                    }
                    res = res.TrimEnd(',');
                }
                // The limit counts every point written, outline and inner lines together. The
                // check runs before any request, and this return still reaches the finally block.
                if (nTotalVerts > 500)
                {
                    MessageBox.Show(@"Server Error: Service vertices limit exceed.", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);//Service Vertices Limit Exceed.
                    return;
                }
                btnConnect.Enabled = false;
                string[] sentarr =
                {
                    string.Format(Localization.VersionField, Assembly.GetExecutingAssembly().GetName().Version),
                    @"<COLOR: " + col,
                    @"<REQUESTED_MAP_NAME: " + txtName.Text,
                    @"<REQUESTED_MAP_COMMENT: " + txtComment.Text,
                    @"<POINTS: " + res,
                    @"<ENCLOSED: " + enc
                };
                // The fields are joined with no separator, so each one is told apart only by its
                // leading "<" tag.
                string sent = String.Join(@"", sentarr);
                string recv = client.SendRequest(sent);
                // Any reply containing "Error" is shown to the user and keeps the current
                // selection, so the user can try again.
                if (recv.Contains(@"Error"))
                {
                    MessageBox.Show(@"Server Error: " + recv + @"Try Again.", CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning); // Server Error Try Again.
                    return;
                }
                // Two characters are stripped from each end of the reply to leave the id. A reply
                // shorter than four characters throws here and ends in the catch below.
                recv = recv.Substring(2, recv.Length - 4);
                lnkContour.Text = @"https://contours-portal.example/contours/view.aspx?id=" + recv;
                lnkContour.Visible = true;
                ResetAfterExecution();
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error Detected: " + ex.Message, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Re-enables the button on success, on an early return and after an exception
                // alike.
                btnConnect.Enabled = true;
            }
        }

        /// <summary>
        /// Clears the selection after a successful send, so the next send needs a new outline. The
        /// settings are saved when the user chose to keep the name or the comment; a name not kept
        /// gets a fresh timestamp.
        /// </summary>
        private void ResetAfterExecution()
        {
            // The outline is disposed and dropped, so the enclosed-contour and connect buttons
            // refuse to work until a new outline is picked.
            MainLine.Dispose();
            MainLine = null;
            InLines.Clear();
            if (!Settings.Default.SaveNameC)
            {
                CultureInfo culture = new CultureInfo("en-US");
                txtName.Text = "New Contour " + DateTime.Now.ToString(culture);
            }
            if (Settings.Default.SaveNameC || Settings.Default.SaveCommentC)
            {
                // Save writes every setting, including the name and comment text that the
                // TextChanged handlers only hold in memory.
                Settings.Default.Save();
            }
            lblPoints.Text = @"Total Vertices: ";
            lblVert.Text = @"Vertices: ";
            lblCost.Text = @"Credit Cost: ";
        }

        #endregion Sending

        #region Color

        private void ChkdefColCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.UseDefaultColor = chkdefCol.Checked;
            Settings.Default.Save();
            // With the default on, the button shows the stored user color. Otherwise it falls back
            // to the outline's own color, or keeps its current color when no outline is picked.
            if (Settings.Default.UseDefaultColor)
            {
                btnColor.BackColor = Settings.Default.UserColor;
            }
            else
            {
                if (_MainLine != null)
                {
                    btnColor.BackColor = _MainLine.Color.ColorValue;
                }
            }
        }

        private void BtnColorClick(object sender, EventArgs e)
        {
            colorDialog1.Color = btnColor.BackColor;
            colorDialog1.FullOpen = true;
            if (colorDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The question is asked only in default-color mode and only for a real change. Cancel
            // keeps the old color, Yes stores the new default, and No turns default mode off but
            // still applies the new color.
            if (Settings.Default.UseDefaultColor && btnColor.BackColor != colorDialog1.Color)
            {
                DialogResult dr = MessageBox.Show(@"Should set new color as default color?", CommonMessages.LorvarelContours, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Cancel)
                {
                    return;
                }
                if (dr == DialogResult.Yes)
                {
                    Settings.Default.UserColor = colorDialog1.Color;
                    Settings.Default.Save();
                }
                else
                {
                    chkdefCol.Checked = false;
                }
            }
            btnColor.BackColor = colorDialog1.Color;
        }

        #endregion Color

        private void BtnCancelClick(object sender, EventArgs e)
        {
            // The form is hidden rather than closed, so this instance and its picked lines stay
            // available for the next time it is shown.
            Hide();
        }

        private void lnkContour_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link text is passed to the shell, which opens it with the system's default
            // handler.
            System.Diagnostics.Process.Start(lnkContour.Text);
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            InLines.Clear();
            lblVert.Text = $@"Selected Inner Lines: {InLines.Count}";
            // With no outline picked the total shows zero. Only the outline's vertices remain
            // after inner lines are cleared.
            int nPointsAmount = MainLine?.NumberOfVertices ?? 0;
            lblPoints.Text = @"Total Vertices: " + nPointsAmount;
            if (nPointsAmount < 500)
            {
                lblPoints.ForeColor = _DefLabelForeColor;
            }
        }

        private void chkSaveName_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.SaveNameC = chkSaveName.Checked;
            Settings.Default.Save();
        }

        private void chkSaveComment_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.SaveCommentC = chkSaveComment.Checked;
            Settings.Default.Save();
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // The text is only held in memory here. It is written to disk by the next
            // Settings.Default.Save call anywhere on the form.
            Settings.Default.SavedNameC = txtName.Text;
        }

        private void txtComment_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.SavedCommentC = txtComment.Text;
        }
    }
}
