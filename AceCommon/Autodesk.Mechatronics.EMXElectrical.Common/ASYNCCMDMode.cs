namespace Autodesk.Mechatronics.EMXElectrical.Common
{
    /// <summary>
    /// The values of the system variable AEEMXDATAUPDATEMODE: how the electromechanical data
    /// updates run, in the foreground or in the background (with a console window to debug).
    /// </summary>
    public enum ASYNCCMDMode
    {
        ForegroundMode = 0,
        StdBackgroundMode = 1,
        Debug_BackgroundWithConsole = 2
    }
}
