using System;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Common.Helpers;

namespace Autodesk.Electrical.Eclass.Common
{
    /// <summary>
    /// An import failure: the stage it happened in and its error code. Without a message of its
    /// own it carries the error code's text.
    /// </summary>
    public class EclassImportException : Exception
    {
        public EclassImportException(ImportStages stage, ImportErrorCode errorCode, string message = null, Exception innerException = null)
            : base(message ?? EnumHelper.ToString(errorCode), innerException)
        {
            Stage = stage;
            ErrorCode = errorCode;
        }

        public ImportStages Stage { get; }

        public ImportErrorCode ErrorCode { get; }

        /// <summary>
        /// The text shown to the user: the stage as the caption, then the message.
        /// </summary>
        public (string Caption, string Message) GetUserMessage()
        {
            return (EnumHelper.ToString(Stage), Message);
        }
    }
}
