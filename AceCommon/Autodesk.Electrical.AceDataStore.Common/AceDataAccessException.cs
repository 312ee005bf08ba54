using System;

namespace Autodesk.Electrical.AceDataStore.Common
{
    /// <summary>A database of the product could not be reached or read.</summary>
    public class AceDataAccessException : Exception
    {
        public AceDataAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
