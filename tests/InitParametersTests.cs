using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Xunit;
using Zalnenor.Mpc.Parameters;

namespace Zalnenor.Mpc.Tests
{
    public class InitParametersTests
    {
        [Fact]
        public void GetCurrent_InBrowser_KeepsHostInitParams()
        {
            // The cache lives as long as the process: start without one.
            typeof(InitParameters).GetField("_initParams", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var app = new Application();
            var initParams = new Dictionary<string, string> { { "Culture", "fr-FR" } };
            app.Host.InitParams = initParams;

            Assert.Same(initParams, InitParameters.GetCurrent());

            app.Host.InitParams = new Dictionary<string, string>();
            Assert.Same(initParams, InitParameters.GetCurrent());
        }
    }
}
