/*
 * Holds one product's import record: its identifiers and eclass version are fixed at construction,
 * it links back to the source EclassFileInfo, and its file paths, validation statuses and error or
 * warning texts are set later. It does not override equality, so sets holding it compare instances
 * by reference.
 */
using Autodesk.Electrical.Eclass.Common.Enums;

namespace Autodesk.Electrical.Eclass.Importer.Components;
public sealed class ComponentInfo
    {
        #region Properties

        
        public string Category { get; set; } = string.Empty;

        /// <summary>
        /// Each of the three file validation statuses starts as Skipped, so a file that is never
        /// checked still reports Skipped.
        /// </summary>
        public ValidationStatus FootprintValidationStatus { get; set; } = ValidationStatus.Skipped;
        public ValidationStatus FootprintMmValidationStatus { get; set; } = ValidationStatus.Skipped;
        public ValidationStatus PartValidationStatus { get; set; } = ValidationStatus.Skipped;
        #endregion
        /// <summary>
        /// The constructor does not add this instance to fileInfo.Components.
        /// </summary>
        public ComponentInfo(string uniquePIDNumber, string dbPIDNumber, string eclassVersion,
            EclassFileInfo fileInfo)
        {
            UniquePIDNumber = uniquePIDNumber;
            DbPIDNumber = dbPIDNumber;
            EclassFileInfo = fileInfo;
            EclassVersion = eclassVersion;
        }

        public EclassFileInfo EclassFileInfo { get; }

        public string? FootprintPath { get; set; }

        public string? FootprintPath_mm { get; set; }
        public string? PartFilePath { get; set; }
        public string UniquePIDNumber { get; }

        public ValidationStatus Status { get; set; }
        public string? Errors { get; set; }
        public string? FootprintFileErrors { get; set; }
        public string? FootprintMmFileErrors { get; set; }
        public string? PartFileErrors {  get; set; }
        public string? Warnings { get; set; }
        
        public string EclassVersion { get; }
        public string DbPIDNumber { get; }
    }
