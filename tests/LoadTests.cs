/*
 * Checks that running an add-in's initialization a second time, after its host has already loaded
 * it, leaves one copy of the application path in the support path and in TRUSTEDPATHS, and one
 * menu group of the add-in's name. Each test first reads its host property, which starts the
 * shared UI thread and loads both add-ins. It then repeats the initialization on that thread
 * through Acad.Run and checks the counts with AssertAddedOnce, whose helpers read the host's COM
 * objects by late-bound reflection.
 */
extern alias alra;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using NorraLix;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Contours.Tests
{
    /// <summary>Each add-in's Initialize, run a second time after the host's load.</summary>
    public class LoadTests
    {
        /// <summary>
        /// Goes from Preferences to Files to SupportPath on the host's COM application object, each
        /// step a late-bound property get; the result is a semicolon-separated list of folders.
        /// </summary>
        private static string SupportPath()
        {
            var app = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            var files = app.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, app, null);
            files = files.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, files, null);
            return (string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null);
        }

        /// <summary>
        /// Counts the menu groups whose Name equals the given name exactly, calling Item with each
        /// int from 0 up to Count - 1.
        /// </summary>
        private static int MenuGroupsNamed(string name)
        {
            var app = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            var groups = app.GetType().InvokeMember("MenuGroups", BindingFlags.GetProperty, null, app, null);
            var count = (int)groups.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, groups, null);
            return Enumerable.Range(0, count)
                .Select(i => groups.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, groups, new object[] { i }))
                .Count(g => (string)g.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, g, null) == name);
        }

        private static void AssertAddedOnce(string menuName)
        {
            // Assert.Single fails on zero matches and on two or more, so a second copy of the path
            // is caught as well as a missing one.
            Assert.Single(SupportPath().Split(';'), p => p == CommonProperties.ApplicationPath);
            Assert.Single(Application.GetSystemVariable("TRUSTEDPATHS").ToString().Split(';'), p => p == CommonProperties.ApplicationPath);
            Assert.Equal(1, MenuGroupsNamed(menuName));
        }

        [Fact]
        public void ObnoLinLoad_AddsThePathsAndTheGbcsMenuOnce()
        {
            var host = Acad.ObnoLinHost;

            // What GbStart.Initialize does for the menu and the paths; its event subscriptions are
            // left out, as a second set of them would answer each drawing event twice.
            Acad.Run(() => new CommonInitializer().InitializeApp(CommonProperties.ApplicationGbCSMenuName,
                CommonProperties.ApplicationPath, CommonProperties.ApplicationGbCSMenuFullPath));

            AssertAddedOnce(CommonProperties.ApplicationGbCSMenuName);
            // The host keeps the extension application object it created when it loaded the
            // add-in.
            Assert.NotNull(host.ExtensionApplication);
        }

        [Fact]
        public void AlraRioLoad_AddsThePathsAndTheAlraRioMenuOnce()
        {
            var host = Acad.AlraRioHost;

            Acad.Run(() => new alra::AlraRio2.AlraRio().Initialize());

            AssertAddedOnce(CommonProperties.ApplicationAlraRioMenuName);
            Assert.NotNull(host.ExtensionApplication);
        }
    }
}
