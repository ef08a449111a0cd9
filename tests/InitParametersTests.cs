/*
 * Checks how InitParameters.GetCurrent finds the start-up parameters. In the browser it hands back
 * the host's InitParams and keeps them for the process. Out of the browser it returns what Install
 * saved from an in-browser start of the same site, or null when nothing was saved. Start imitates
 * each new launch with a fresh Application.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Xunit;
using Zalnenor.Mpc.Parameters;

namespace Zalnenor.Mpc.Tests
{
    public class InitParametersTests
    {
        /// <summary>
        /// A new start of the app: the cache lives as long as the process, so it begins empty.
        /// </summary>
        private static Application Start(Uri site, bool outOfBrowser)
        {
            // Clearing the private static field by reflection is what makes each Start behave like
            // a new process.
            typeof(InitParameters).GetField("_initParams", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var app = new Application { IsRunningOutOfBrowser = outOfBrowser };
            app.Host.Source = site;
            return app;
        }

        [Fact]
        public void GetCurrent_InBrowser_KeepsHostInitParams()
        {
            var app = Start(null, false);
            var initParams = new Dictionary<string, string> { { "Culture", "fr-FR" } };
            app.Host.InitParams = initParams;

            Assert.Same(initParams, InitParameters.GetCurrent());

            app.Host.InitParams = new Dictionary<string, string>();
            // The dictionary read first wins over the host's replacement one.
            Assert.Same(initParams, InitParameters.GetCurrent());
        }

        [Fact]
        public void Install_KeepsHostInitParamsForLaterOutOfBrowserStarts()
        {
            // A site of its own, so no earlier run's stored copy is read.
            var site = new Uri("http://" + Guid.NewGuid().ToString("N") + ".example/App.xap");

            Start(site, true);
            // Out of browser with nothing installed yet for this site.
            Assert.Null(InitParameters.GetCurrent());

            var initParams = new Dictionary<string, string> { { "Server", "books.local" }, { "PageSize", "20" } };
            Start(site, false).Host.InitParams = initParams;
            InitParameters.Install();

            Start(site, true);
            Assert.Equal(initParams, InitParameters.GetCurrent());
        }
    }
}
