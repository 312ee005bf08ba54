/*
 * Two static helpers: DeepClone copies an object by serializing it to JSON with System.Text.Json
 * and reading it back, and ClearCommandEditor queues cancel keystrokes to the active AutoCAD
 * document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Autodesk.Electrical.Mechatronics
{
    internal static class Utils
    {
        #region Deep Copy
        public static T DeepClone<T>(T obj)
        {
            // A null reference, or an empty Nullable, which boxes to null, returns default(T)
            // without serializing.
            if (ReferenceEquals(obj, null))
                return default(T);

            // Null properties are skipped when writing, so the clone keeps its constructor values
            // for them; indentation and trailing commas only shape the intermediate text.
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = null,
                WriteIndented = true,
                AllowTrailingCommas = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };

            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(obj, options), options);
        }
        #endregion
        #region Clear Command Editor
        /// <summary>
        /// Clears the Command Editor by sending CTRL+C twice
        /// </summary>
        public static void ClearCommandEditor()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null && doc.Editor != null)
            {
                // The arguments neither activate the document nor echo the input, but do wrap up
                // an inactive one; the string is queued and runs after the current command
                // returns.
                doc.SendStringToExecute("\x3\x3", false, true, false);
            }
        }
        #endregion
    }
}
