/*
 * Checks that RibbonUtils.IsRibbonVisible follows the host's RIBBON and RIBBONCLOSE commands.
 */
using Autodesk.Electrical.Ribbon;
using Xunit;

namespace Electrical.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void RibbonVisibilityFollowsTheHostRibbon()
        {
            HostSession.Run("RIBBON");
            Assert.True(RibbonUtils.IsRibbonVisible);
            HostSession.Run("RIBBONCLOSE");
            Assert.False(RibbonUtils.IsRibbonVisible);
        }
    }
}
