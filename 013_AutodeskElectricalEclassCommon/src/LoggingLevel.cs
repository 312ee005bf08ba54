using System;

namespace Autodesk.Electrical.Eclass.Common
{
    /// <summary>
    /// The kinds of log lines that are written; combined as flags.
    /// </summary>
    [Flags]
    public enum LoggingLevel
    {
        None = 0,
        Errors = 1,
        Warnings = 2,
        Info = 4
    }
}
