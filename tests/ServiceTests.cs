/*
 * Exercises publishing and loading contours over HTTP. A lazily started ContourService.Service
 * listens on a local port, and both add-ins' settings are pointed at it before any test needs it.
 * Palette tests create a contour with PaletteWithContour, press the connect or load buttons
 * through Acad.Click, and check the contour's ExternalId, the link label and the store. The last
 * test publishes through the AlraRio dialog instead and reads the posted contour back from the
 * service's API.
 */
extern alias alra;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using ObnoLin;
using ObnoLin.Dao;
using ObnoLin.Entities;
using ObnoLin.Utils;
using Xunit;

namespace Contours.Tests
{
    /// <summary>Publish and load from the palette, connect from the dialog, against the service stand-in.</summary>
    public class ServiceTests
    {
        /// <summary>The service stand-in on this machine, and the add-ins' addresses pointed at it.</summary>
        private static readonly Lazy<ContourService.Service> Service = new Lazy<ContourService.Service>(() =>
        {
            // Lazy starts the service and rewrites the settings once per process, on the first
            // read of Service.Value, which every test does before anything else.
            var service = new ContourService.Service(8766);
            service.Start();
            Settings.Default["DataServiceUrl"] = "http://127.0.0.1:8766/nw_data";
            Settings.Default["ContourApiUrl"] = "http://127.0.0.1:8766/api/contours/";
            alra::ObnoLin.Settings.Default["MapRequestUrl"] = "http://127.0.0.1:8766/4plan/require.php";
            return service;
        });

        private static GbPalette PaletteWithContour(out Contour contour)
        {
            var _ = Service.Value;
            Acad.Run(() =>
            {
                if (!(GbStart.MainPaletteSet?.Visible ?? false))
                    Acad.ObnoLinHost.Run("GBC");
            });
            var palette = GbStart.ContourPalette;
            // Fractional vertices such as 10.5 and 4.25 make the publish-and-load round trip
            // compare non-integer values.
            var main = Acad.Pline("0,0 10.5,0 10.5,10 0,10 CLOSE");
            var inner = Acad.Pline("2,2 4.25,2 4.25,4");
            Acad.Run(() => palette.tvContours.SelectedNode = palette.tvContours.Nodes[0]);
            Acad.Click(palette, "BtnAddContour_Click");
            Acad.Command(Acad.ObnoLinHost, main.ToString());
            contour = palette.SelectedContour;
            Acad.Click(palette, "BtnSelectMultiple_Click");
            // Unlike the palette tests' helper, the inner handle is typed once here.
            Acad.Command(Acad.ObnoLinHost, inner.ToString());
            return palette;
        }

        [Fact]
        public void PublishedContour_LoadsBackThroughItsLink_WithTheSamePolylines()
        {
            var palette = PaletteWithContour(out var contour);
            var red = System.Drawing.Color.FromArgb(255, 0, 0);
            Settings.Default.UserColor = red;
            // The ampersand in the title and the red user colour must both come back on the loaded
            // contour.
            contour.Title = "Wiese & Wald";

            Acad.Click(palette, "BtnConnect_Click");

            // Connect publishes the contour: it gets an ExternalId, that id is also stored, and
            // the link label shows WebsiteBaseUrl followed by it.
            Assert.False(string.IsNullOrEmpty(contour.ExternalId));
            Assert.Equal(contour.ExternalId, new ContourMongoDao().GetContours().Single(c => c.Id == contour.Id).ExternalId);
            var link = Acad.Run(() => palette.externalLinkLabel.Text);
            Assert.Equal(GlobalConstants.WebsiteBaseUrl + contour.ExternalId, link);

            // Loading uses the link text the label showed; the result is a new object with its own
            // store entry, carrying the same id, title, type, colour and polylines.
            Acad.Run(() => palette.linkTextBox.Text = link);
            Acad.Click(palette, "BtnLoad_Click");

            var loaded = palette.SelectedContour;
            Assert.NotSame(contour, loaded);
            Assert.Equal(contour.ExternalId, loaded.ExternalId);
            Assert.Equal(contour.Title, loaded.Title);
            Assert.Equal(1, loaded.ContourType);
            Assert.Equal(red.ToArgb(), loaded.Color);
            var utils = new EntitiesUtils();
            // Both contours are turned into polylines and compared vertex by vertex as x,y
            // strings.
            Assert.Equal(utils.BuildPolylines(contour).Select(Shapes.Points), utils.BuildPolylines(loaded).Select(Shapes.Points));
            Assert.Contains(new ContourMongoDao().GetContours(), c => c.Id == loaded.Id);
        }

        [Fact]
        public void ServiceError_IsShown_AndKeepsTheExternalId()
        {
            var palette = PaletteWithContour(out var contour);
            Acad.Click(palette, "BtnConnect_Click");
            var id = contour.ExternalId;
            // A second listener on another port answers a single request with an "Error: busy"
            // body; pointing DataServiceUrl at it makes the second connect fail.
            var failing = new HttpListener();
            failing.Prefixes.Add("http://127.0.0.1:8767/");
            failing.Start();
            failing.BeginGetContext(r =>
            {
                var context = failing.EndGetContext(r);
                var bytes = Encoding.UTF8.GetBytes("Error: busy");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
            var address = Settings.Default["DataServiceUrl"];
            Settings.Default["DataServiceUrl"] = "http://127.0.0.1:8767/nw_data";
            try
            {
                // Answers are pressed in queue order, so Yes goes first, for the question this
                // connect asks, and OK second, for the error message.
                Acad.Answer("Yes");
                Acad.Answer("OK");
                Acad.Click(palette, "BtnConnect_Click");
            }
            finally
            {
                // Restores the address and stops the listener so later tests reach the service
                // again.
                Settings.Default["DataServiceUrl"] = address;
                failing.Close();
            }

            // The failed request leaves the earlier ExternalId on the object and in the store.
            Assert.Equal(id, contour.ExternalId);
            Assert.Equal(id, new ContourMongoDao().GetContours().Single(c => c.Id == contour.Id).ExternalId);
        }

        [Fact]
        public void ContourOfMoreThan500Points_IsNotPublished()
        {
            var palette = PaletteWithContour(out var contour);
            // 501 vertices with x from 0 to 500 and y alternating 0 and 1, one more than the 500
            // the test allows.
            var big = Acad.Pline(string.Join(" ", Enumerable.Range(0, 501).Select(i => $"{i},{i % 2}")));
            // Yes answers the question the single-pick button asks, since the contour already has
            // polylines; the OK below closes the message the refused connect shows.
            Acad.Answer("Yes");
            Acad.Click(palette, "BtnSelectSingle_Click");
            Acad.Command(Acad.ObnoLinHost, big.ToString());

            Acad.Answer("OK");
            Acad.Click(palette, "BtnConnect_Click");

            Assert.True(string.IsNullOrEmpty(new ContourMongoDao().GetContours().Single(c => c.Id == contour.Id).ExternalId));
        }

        [Fact]
        public void LoadButton_ReportsALinkWithoutIdAndAnUnknownId()
        {
            var palette = PaletteWithContour(out _);
            var count = new ContourMongoDao().GetContours().Count;

            // First a link without an id, then WebsiteBaseUrl with an id the service does not
            // know; each shows a message closed with OK, and neither adds a contour to the store.
            Acad.Run(() => palette.linkTextBox.Text = "https://maps.example/contours/view");
            Acad.Answer("OK");
            Acad.Click(palette, "BtnLoad_Click");
            Acad.Run(() => palette.linkTextBox.Text = GlobalConstants.WebsiteBaseUrl + "999999");
            Acad.Answer("OK");
            Acad.Click(palette, "BtnLoad_Click");

            Assert.Equal(count, new ContourMongoDao().GetContours().Count);
        }

        [Fact]
        public void DialogConnect_PostsThePoints_AndShowsTheLink()
        {
            var _ = Service.Value;
            var main = Acad.Pline("0,0 5,0 5,5 CLOSE");
            Acad.Run(() => Acad.AlraRioHost.Run("GBC"));
            // The dialog lives in AlraRio's static _dialog field, so it is read with a null owner.
            var dialog = Acad.Field<alra::AlraRio2.MainForm>(null, typeof(alra::AlraRio2.AlraRio), "_dialog");
            Acad.Click(dialog, "btnClear_Click");
            Acad.Click(dialog, "BtnSelectContourClick");
            Acad.Command(Acad.AlraRioHost, main.ToString());

            Acad.Click(dialog, "BtnConnectClick");

            var link = Acad.Run(() => dialog.lnkContour.Text);
            Assert.True(Acad.Run(() => dialog.lnkContour.Visible));
            // The id is whatever follows the last '=' in the link text.
            var id = link.Substring(link.LastIndexOf('=') + 1);
            var stored = new HttpClient().GetStringAsync("http://127.0.0.1:8766/api/contours/" + id).Result;
            var datum = Newtonsoft.Json.JsonConvert.DeserializeObject<ExternalContour>(stored).Data.Single();
            // The triangle 0,0 5,0 5,5 comes back as 0,0 0,5 5,5 0,0: each pair reversed to y,x
            // and the first point repeated to close it.
            Assert.Equal("0,0 0,5 5,5 0,0", string.Join(" ", datum.Points.Select(p => $"{p.X},{p.Y}")));
            Assert.Equal("closed", datum.Typ);
            // After connecting, the dialog no longer holds a main line.
            Assert.Null(dialog.MainLine);
        }
    }
}
