using Autodesk.Mechatronics.CommonCtrls;

namespace Autodesk.Electrical.Project
{
    public partial class NavManager
    {
        /// <summary>
        /// Shows (or hides) the location palette; the first show makes it, hosting the browser,
        /// whose events reach this manager's OnLocationPalette* events.
        /// </summary>
        public unsafe void ShowLocationPalette(System.Boolean show)
        {
            if (m_pWFPalette == null)
            {
                if (!show)
                    return;
                m_pWFPalette = Module1.createWinformPalette(CreateBrowserHost());
            }

            Module1.showWinformPalette(m_pWFPalette, show);
            System.GC.KeepAlive(this);
        }

        /// <summary>Destroys the location palette with its browser; without a palette nothing is done.</summary>
        public unsafe void DestroyLocationPalette()
        {
            if (m_pWFPalette != null)
            {
                Module1.destroyWinformPalette(m_pWFPalette);
                m_pWFPalette = null;
            }

            System.GC.KeepAlive(this);
        }

        public void StartRefreshWithAnimation()
        {
            object host = GetBrowserHost();
            if (host != null)
                AnimateRefresh(host, true);
        }

        public void StartSyncWithAnimation()
        {
            object host = GetBrowserHost();
            if (host != null)
                AnimateSync(host, true);
        }

        public void StopRefreshAnimation()
        {
            object host = GetBrowserHost();
            if (host != null)
                AnimateRefresh(host, false);
        }

        public void StopSyncAnimation()
        {
            object host = GetBrowserHost();
            if (host != null)
                AnimateSync(host, false);
        }

        /// <summary>Shows the time of the last local refresh in the browser's status bar.</summary>
        public void SetLastLocalRefreshTime(System.String time)
        {
            object host = GetBrowserHost();
            if (host != null)
                SetLastLocalRefreshTime(host, time);
        }

        private static void AnimateRefresh(object host, bool start)
        {
            Browser browser = ((BrowserWFHost)host).Browser;
            if (start)
                browser.StartRefreshAnimation();
            else
                browser.StopRefreshAnimation();
        }

        private static void AnimateSync(object host, bool start)
        {
            Browser browser = ((BrowserWFHost)host).Browser;
            if (start)
                browser.StartSyncAnimation();
            else
                browser.StopSyncAnimation();
        }

        private static void SetLastLocalRefreshTime(object host, string time)
        {
            ((BrowserWFHost)host).Browser.LastLocalRefreshTime = time;
        }

        /// <summary>The palette's browser host; null while there is no palette.</summary>
        private unsafe object GetBrowserHost()
        {
            object host = Module1.GetPaletteControl(m_pWFPalette);
            System.GC.KeepAlive(this);
            return host;
        }

        /// <summary>
        /// Makes the browser's host and hands the browser's events on through the forwarders;
        /// the browser asks this manager whether the canvas is available and a sync may begin.
        /// </summary>
        private object CreateBrowserHost()
        {
            BrowserWFHost host = new BrowserWFHost();
            Browser browser = host.Browser;
            browser.OnLocalRefresh += LocationPaletteRefreshEventForwarder;
            browser.OnHelp += LocationPaletteHelpEventForwarder;
            browser.OnAssignComponent += LocationPaletteAssignComponentEventForwarder;
            browser.OnAssignComponentTree += LocationPaletteAssignComponentTreeEventForwarder;
            browser.OnInsertComponent += LocationPaletteInsertFromCBForwarder;
            browser.OnSurfComponent += LocationPaletteSurfFromCBForwarder;
            browser.OnSync += LocationPaletteSyncEventForwarder;
            browser.OnSyncHelp += LocationPaletteSyncHelpEventForwarder;
            browser.OnAcceptCompDiffs += LocationPaletteAcceptCompDiffsEventForwarder;
            browser.OnAcceptWireDiffs += LocationPaletteAcceptWireDiffsEventForwarder;
            browser.OnInsertConnectors += LocationPaletteInsertConnectorsFromCBForwarder;
            browser.OnCheckCanvasAvailable += () => !CheckZeroDocState();
            browser.OnCheckCanvasAvailableForRefresh += CheckLocalRefreshAvailable;
            browser.OnCheckCanBeginSync += CheckCanBeginSync;
            return host;
        }
    }
}
