using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>The core library's own jobs: plugin folders, setting descriptions, identities and open options.</summary>
    public class ValroLioTests
    {
        [Fact]
        public void LoadPlugins_EmptyFolderGivesNoNames_MissingFolderRaises()
        {
            ZALRAVEXDotNETManager mgr = new ZALRAVEXDotNETManager(null);
            mgr.PluginPath = TestSupport.NewTempDir();
            mgr.LoadPlugins(null);
            Assert.Empty(mgr.GetPluginNames());
            mgr.Shutdown();

            ZALRAVEXDotNETManager mgr2 = new ZALRAVEXDotNETManager(null);
            mgr2.PluginPath = Path.Combine(TestSupport.NewTempDir(), "none");
            Assert.ThrowsAny<Exception>(() => mgr2.LoadPlugins(null));
            mgr2.Shutdown();
        }
    }
}
