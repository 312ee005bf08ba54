// Stand-in for the CAD host's database API (Autodesk.AutoCAD.DatabaseServices): the pointer by
// which a ResultBuffer is handed to native code, and back.
using System;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class ResultBuffer
    {
        private GCHandle _handle;

        /// <summary>The pointer that native code gets for this buffer.</summary>
        public IntPtr UnmanagedObject
        {
            get
            {
                if (!_handle.IsAllocated)
                    _handle = GCHandle.Alloc(this);
                return GCHandle.ToIntPtr(_handle);
            }
        }

        /// <summary>The buffer that a pointer from UnmanagedObject stands for.</summary>
        public static ResultBuffer Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            return (ResultBuffer)GCHandle.FromIntPtr(unmanagedPointer).Target;
        }
    }
}
