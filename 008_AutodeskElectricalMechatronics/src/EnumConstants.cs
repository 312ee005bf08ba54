/*
 * Public enums for command outcomes, running modes, data update commands, data update failure
 * kinds and performance message kinds, all with implicit values counting from zero.
 */
namespace Autodesk.Electrical.Mechatronics
{
    public enum EMXCommandReturnStatus
    {
        Successful,
        Fail,
        Cancel
    }

    public enum EMXCommandRunningMode
    {
        BySetting,
        ForceAsynchronous,
        ForceSynchronous
    }

    public enum EMXDataUpdateCommandType
    {
        LOCALREFRESH,
        SHARESYNC
    }

    public enum EMXDataUpdateFailExceptionType
    {
        UpdateRuntimeMtStore,
        UpdateMtDocFragment
    }

    public enum PerfMessageType
    {
        /// <summary>
        /// None takes value zero, so a default PerfMessageType reads as None.
        /// </summary>
        None,
        EMXBackgroundPerf,
        EMXForegroundPerf,
        EMXPostBackgroundWorkPerf,
        EMXAppCopyToPerf,
        EMXAppCopyFromPerf,
        EMXUILoadingPerf,
        EMXPDBFlushPerf,
        EMXBackgroundCancelPerf
    }
}
