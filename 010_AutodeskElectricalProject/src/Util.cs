using Autodesk.AutoCAD.Internal;
using System.Collections.Generic;

namespace Autodesk.Electrical.Project
{
    internal static class Util
    {
            /// <summary>
            /// Send waypoint event validation only for Copy Project dialog as part of protocol data statistics collection
            /// </summary>
            /// <param name="useSelectedProjectTemplate">whether Template From Current Project is enabled</param>
            public static void sendCopyProjectDialogWaypoint(bool useSelectedProjectTemplate)
            {
                // The waypoint is sent only when CIP is operational; otherwise nothing is
                // recorded.
                if (CipUtils.Instance().IsOperational())
                {
                    Dictionary<string, string> attrDictionary = new Dictionary<string, string>();

                    // The checkbox state is recorded as "1" when checked and "0" when not.
                    attrDictionary.Add("A_ACE_UseSelectedProjectCheckbox", (useSelectedProjectTemplate == true) ? "1" : "0");
                    CipUtils.Instance().WaypointReachedWithAttributes("W_ACE_CopyProjectDialog", "", attrDictionary);
                }
            }
    }
}
