/*
 * Drives the AlraRio2 dialog end to end. Each test runs the host's GBC command through Acad and
 * takes the form from AlraRio's _dialog field. It then invokes the form's handlers by name and
 * answers the selection prompts with polyline handles. Settings.Default carries over from test to
 * test, so the third test sets SaveNameC back off before it ends. The extern alias makes AlraRio2
 * and ObnoLin.Settings resolve to the alra reference.
 */
extern alias alra;
using System.Linq;
using alra::AlraRio2;
using Xunit;
using Settings = alra::ObnoLin.Settings;

namespace Contours.Tests
{
    /// <summary>The dialog of AlraRio2, driven through its buttons and the host's commands.</summary>
    public class DialogTests
    {
        private static MainForm OpenDialog()
        {
            Acad.Run(() => Acad.AlraRioHost.Run("GBC"));
            // The null instance makes this a read of the static field, so every call returns the
            // form that AlraRio holds at that moment.
            return Acad.Field<MainForm>(null, typeof(AlraRio), "_dialog");
        }

        [Fact]
        public void Gbgetc_TakesTheMainThenInnerPolylines_EachOnce_AndShowsTheCounts()
        {
            var main = Acad.Pline("0,0 10,0 10,10 0,10 CLOSE COLOR 0,128,0").ToString();
            var inner = Acad.Pline("2,2 4,2 4,4").ToString();
            var dialog = OpenDialog();
            // With chkdefCol cleared, btnColor is expected to take the main polyline's own color
            // (0,128,0), as the last asserts check.
            Acad.Run(() => dialog.chkdefCol.Checked = false);

            Acad.Click(dialog, "BtnSelectContourClick");
            Acad.Command(Acad.AlraRioHost, main);
            Acad.Click(dialog, "BtnEnclosedContoursClick");
            // Here inner is picked together with main, and then inner alone again, yet one inner
            // line must remain. So the main line is never taken as an inner line, and a repeated
            // pick adds nothing.
            Acad.Command(Acad.AlraRioHost, $"{inner} {main}");
            Acad.Click(dialog, "BtnEnclosedContoursClick");
            Acad.Command(Acad.AlraRioHost, inner);

            Assert.Equal(main, dialog.MainLine.Handle.ToString());
            Assert.Equal(inner, dialog.InLines.Single().Handle.ToString());
            Assert.Equal("Главная полилиния выбрана: 4 из 500", dialog.lblCost.Text);
            Assert.Equal("Вспомогательных полилиний: 1 из 20", dialog.lblVert.Text);
            // 7 is the 4 vertices of the closed square plus the 3 of the open inner line.
            Assert.Equal("Всего: 7 точек", dialog.lblPoints.Text);
            Assert.Equal(System.Drawing.Color.FromArgb(0, 128, 0).ToArgb(), dialog.btnColor.BackColor.ToArgb());
            Assert.True(Acad.Run(() => dialog.Visible));
        }

        [Fact]
        public void SecondGbc_BringsBackTheSameDialog()
        {
            var dialog = OpenDialog();
            Acad.Click(dialog, "BtnCancelClick");
            Assert.False(Acad.Run(() => dialog.Visible));

            // Cancel only hides the form, so a second GBC must show the very same instance rather
            // than a new one.
            Assert.Same(dialog, OpenDialog());
            Assert.True(Acad.Run(() => dialog.Visible));
        }

        [Fact]
        public void DialogOptions_AreSaved_AndClearEmptiesTheInnerLines()
        {
            var dialog = OpenDialog();

            // UserColor is set first because checking chkdefCol is expected to paint btnColor with
            // it. Clearing the box and then checking it again makes sure a change is raised.
            Settings.Default.UserColor = System.Drawing.Color.Teal;
            Acad.Run(() => dialog.chkdefCol.Checked = false);
            Acad.Run(() => dialog.chkdefCol.Checked = true);
            Acad.Run(() => dialog.chkSaveName.Checked = true);
            Assert.True(Settings.Default.UseDefaultColor);
            Assert.True(Settings.Default.SaveNameC);
            Assert.Equal(System.Drawing.Color.Teal.ToArgb(), dialog.btnColor.BackColor.ToArgb());

            Acad.Click(dialog, "btnClear_Click");
            Assert.Empty(dialog.InLines);
            Assert.Equal("Selected Inner Lines: 0", dialog.lblVert.Text);
            // This undoes the saved option so that later tests start from SaveNameC off.
            Acad.Run(() => dialog.chkSaveName.Checked = false);
        }
    }
}
