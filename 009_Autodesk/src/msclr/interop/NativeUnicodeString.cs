namespace msclr
{
    namespace interop
    {
        internal partial class NativeUnicodeString
        {
            /// <summary>Frees the unmanaged copy of the string; a second call frees nothing.</summary>
            private void FreeNativeString()
            {
                if (_ip != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                    _ip = System.IntPtr.Zero;
                }

                System.GC.KeepAlive(this);
            }
        }
    }
}
