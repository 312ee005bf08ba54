/*
 * Keeps fixed-address static state and declares native entry points for heap memory, string
 * conversion, critical sections, COM module setup, C++ exceptions and thread-safe static
 * initialization. It also supplies small managed helpers that treat a pointer to a native holder
 * struct as one 64-bit slot. Most helpers read, overwrite, swap or zero that slot, so ownership
 * moves by copying a pointer and then clearing or replacing the source. The buffer helpers work as
 * a set: AllocateBuffer fills the slot, GetBuffer reads it, ReleaseBuffer hands it out and clears
 * it, and FreeBuffer passes it to DeleteMemory. The GC handle and data store helpers follow the
 * same slot pattern and connect native callers to managed objects.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// FixedAddressValueType keeps this static at one address for the life of the application
    /// domain, so native code can hold a pointer to it. The same holds for every field below.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    [FixedAddressValueType]
    internal static unsafe void* sharedPointer;

    [FixedAddressValueType]
    internal static int sharedFlag;

    /// <summary>
    /// Goes with the begin and end pointers around it, which bound a native array of function
    /// pointers. This value records the size of that list.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static int stateCount;

    [FixedAddressValueType]
    internal static b.Progress progressFirst;

    [FixedAddressValueType]
    internal static b.Progress progressSecond;

    [FixedAddressValueType]
    internal static int stateIndex;

    [FixedAddressValueType]
    internal static bool stateFlag;

    [FixedAddressValueType]
    internal static b.Progress progressThird;

    [FixedAddressValueType]
    internal static b.Progress progressFourth;

    /// <summary>
    /// Win32 pointer encoding: DecodePointer reverses EncodePointer. A pointer stored in encoded
    /// form must be decoded before it is called or dereferenced.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static unsafe extern void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None)]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static unsafe extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Takes a byte count. AllocateBuffer stores whatever pointer it returns without checking it.
    /// </summary>
    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMemory(ulong p0);

    /// <summary>
    /// One-argument release used by FreeBuffer. The overload further down also takes a size.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteMemory(void* p0);

    /// <summary>
    /// Follows the Win32 signature: code page, flags, wide source, source length, narrow
    /// destination, destination size, default char, and a used-default flag. It returns the number
    /// of bytes written.
    /// </summary>
    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNarrow(sbyte* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memcpy(void* p0, void* p1, ulong p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong wcslen(char* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _invoke_watson(char* p0, char* p1, char* p2, uint p3, ulong p4);

    /// <summary>
    /// Sized overload of DeleteMemory. It has the same name as the one-argument form, and the
    /// overload is chosen by the number of arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteMemory(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InitCriticalSection(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.CAtlComModule* ConstructComModule(ATL.CAtlComModule* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TermComModule(ATL.CAtlComModule* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestructComModule(ATL.CAtlComModule* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.lc* ConstructAtlModule(ATL.lc* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memset(void* p0, int p1, ulong p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetProcessHeap();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int UnregisterClassW(char* p0, HINSTANCE__* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapDestroy(void* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* HeapAlloc(void* p0, uint p1, ulong p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowMemoryException();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* HeapReAlloc(void* p0, uint p1, void* p2, ulong p3);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SysStringByteLen(char* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowOleException(int p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong HeapSize(void* p0, uint p1, void* p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapFree(void* p0, uint p1, void* p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __std_type_info_compare(__std_type_info_data* p0, __std_type_info_data* p1);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNarrowAlt(sbyte* p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// These four routines are declared together and share the thread-safe static initialization
    /// prefix, so they are best kept as a set.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait_v2();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Casts the holder to the other pointer type and passes it on. No work is done here beyond the
    /// cast.
    /// </summary>
    internal static unsafe void DestroyContainer(std.ch* h) {
        DestroyContainerCore((std.cv*)h);
    }

    /// <summary>
    /// The string constructor takes an int length, so a count above int.MaxValue is rejected first;
    /// for example 2147483648 throws. A count of 5 copies exactly five chars from _src starting at
    /// offset 0, and no terminator is needed. A count of 0 yields an empty string.
    /// </summary>
    internal static unsafe string CreateString(char* _src, ulong _count) {
        if (_count > int.MaxValue) {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
        return new string(_src, 0, (int)_count);
    }

    /// <summary>
    /// Hands the native object to ToManagedString and returns its result unchanged.
    /// </summary>
    internal static unsafe string ConvertToString(std.ci* _from_obj) {
        return ToManagedString(_from_obj);
    }

    /// <summary>
    /// Reinterprets the pointer returned by GetDataStoreServices as the interface pointer type.
    /// Nothing is checked or counted here.
    /// </summary>
    internal static unsafe IAceDataStoreServices* acemgdDataStoreServices() {
        return (IAceDataStoreServices*)GetDataStoreServices();
    }

    /// <summary>
    /// All three calls share one try block, so an exception from Shutdown also skips the pool
    /// release and the collection. Every exception is swallowed, and callers get no signal that
    /// anything failed.
    /// </summary>
    internal static void acemgdReleaseOleDbPool() {
        try {
            Autodesk.Electrical.Data.ProjectDataManager.Shutdown();
            System.Data.OleDb.OleDbConnection.ReleaseObjectPool();
            System.GC.Collect();
        } catch (System.Exception) {
            // ignore any exception
        }
    }

    /// <summary>
    /// The h argument is not read. The mode always comes from the CatalogStoreFactory singleton's
    /// DbMode and is mapped through hlt.
    /// </summary>
    internal static unsafe AceDsDbStoreMode GetDbStoreMode(AceDataStoreServices* h) {
        return hlt(Autodesk.Electrical.Database.CatalogStoreFactory.Instance.DbMode);
    }

    /// <summary>
    /// Zeroes the first eight bytes, so a GetServices call that follows returns null. The holder is
    /// returned so the call can be chained.
    /// </summary>
    internal static unsafe std.cm* InitServicesHolder(std.cm* h) {
        *(long*)h = 0L;
        return h;
    }

    /// <summary>
    /// A_0 is ignored. Only the first eight bytes of the holder are zeroed.
    /// </summary>
    internal static unsafe std.cn* InitEmptyHolder(std.cn* h, void* A_0) {
        *(long*)h = 0L;
        return h;
    }

    /// <summary>
    /// Reads the pointer stored in the first slot. Ownership does not change.
    /// </summary>
    internal static unsafe AceDataStoreServices* GetServices(std.cm* h) {
        return *(AceDataStoreServices**)h;
    }

    /// <summary>
    /// Reads the buffer pointer and then zeroes the slot, so the caller now owns the buffer. A
    /// later FreeBuffer on this holder passes null to DeleteMemory.
    /// </summary>
    internal static unsafe sbyte* ReleaseBuffer(msclr.interop.details.cl* h) {
        sbyte* ptr = *(sbyte**)h;
        *(long*)h = 0L;
        return ptr;
    }

    /// <summary>
    /// Returns the stored pointer while the holder keeps ownership of it.
    /// </summary>
    internal static unsafe sbyte* GetBuffer(msclr.interop.details.cl* h) {
        return *(sbyte**)h;
    }

    /// <summary>
    /// The slot is left unchanged after DeleteMemory, so the holder still holds the same pointer
    /// value.
    /// </summary>
    internal static unsafe void FreeBuffer(msclr.interop.details.cl* h) {
        DeleteMemory(*(void**)h);
    }

    /// <summary>
    /// Whatever pointer is already in the slot is overwritten, and the result of AllocateMemory is
    /// stored even if it is null.
    /// </summary>
    internal static unsafe msclr.interop.details.cl* AllocateBuffer(msclr.interop.details.cl* h, ulong _size) {
        sbyte* ptr = (sbyte*)AllocateMemory(_size);
        *(sbyte**)h = ptr;
        return h;
    }

    /// <summary>
    /// Passes one address, viewed under two pointer types, to fxq. This is the same aliasing that
    /// GetFirst and GetSecond use.
    /// </summary>
    internal static unsafe void DestroyContainerCore(std.cv* h) {
        std.db* _Val = (std.db*)h;
        std.dk* _Obj = (std.dk*)h;
        fxq(_Val, _Obj);
    }

    /// <summary>
    /// The slot must hold a value from AllocGcHandle. Converting a zero IntPtr to a GCHandle throws
    /// InvalidOperationException, and zeroing the slot after Free makes a second call throw rather
    /// than free the handle twice.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeGcHandle(cw* h) {
        IntPtr intPtr = new IntPtr(*(long*)h);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)h = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe cw* AllocGcHandle(cw* h) {
        // Allocates a normal handle with a null target and stores its raw value in the first slot.
        // The handle keeps a null target until its Target is set.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(void**)h = intPtr.ToPointer();
        return h;
    }

    /// <summary>
    /// Same release steps as the cw overload: rebuild the handle from the slot, free it, then zero
    /// the slot so the value cannot be reused.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(cx* h) {
        IntPtr intPtr = new IntPtr(*(long*)h);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)h = 0L;
    }

    /// <summary>
    /// Same as the cw overload: allocates a null-target handle and keeps its raw value in the slot.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe cx* AllocGcHandle(cx* h) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(void**)h = intPtr.ToPointer();
        return h;
    }

    /// <summary>
    /// The tag argument only picks this overload. The slot is zeroed.
    /// </summary>
    internal static unsafe std.dd* InitEmpty(std.dd* h, std._Zero_then_variadic_args_t A_0) {
        *(long*)h = 0L;
        return h;
    }

    /// <summary>
    /// Identity forward that returns its argument unchanged. The overloads below do the same for
    /// other pointer types.
    /// </summary>
    internal static unsafe Autodesk.Electrical.Database.IQueryBuilder* Forward(Autodesk.Electrical.Database.IQueryBuilder* _Arg) {
        return _Arg;
    }

    internal static unsafe std.de* Forward(std.de* _Arg) {
        return _Arg;
    }

    /// <summary>
    /// Copies the eight-byte value at _ValRest into the slot; tag and _Val1 are ignored. If
    /// *_ValRest holds pointer p, the slot becomes p and the source still holds p, so both now
    /// refer to the same object.
    /// </summary>
    internal static unsafe std.df* InitWithDeleter(std.df* h, std._One_then_variadic_args_t tag, std.de* _Val1, AceDsQueryBuilder** _ValRest) {
        *(long*)h = *(long*)_ValRest;
        return h;
    }

    internal static unsafe std.df* InitEmpty(std.df* h, std._Zero_then_variadic_args_t A_0) {
        *(long*)h = 0L;
        return h;
    }

    /// <summary>
    /// Returns the old pointer and writes the new one in its place. The source at _New_val is not
    /// cleared, so after the call both locations hold the same value.
    /// </summary>
    internal static unsafe AceDataStoreServices* Exchange(AceDataStoreServices** _Val, AceDataStoreServices** _New_val) {
        AceDataStoreServices* ptr = *_Val;
        *(long*)_Val = *(long*)_New_val;
        return ptr;
    }

    /// <summary>
    /// The deleter sits at the holder's own address, so this is only a pointer cast.
    /// </summary>
    internal static unsafe std.de* GetDeleter(std.dq* h) {
        return (std.de*)h;
    }

    /// <summary>
    /// Takes the stored pointer and writes null into the slot, which moves ownership to the caller.
    /// If the slot was already null, null is returned.
    /// </summary>
    internal static unsafe AceDsQueryBuilder* ReleaseQueryBuilder(std.co* h) {
        AceDsQueryBuilder* ptr = *(AceDsQueryBuilder**)h;
        *(void**)h = null;
        return ptr;
    }

    internal static unsafe std.de* GetDeleter(std.co* h) {
        return (std.de*)h;
    }

    /// <summary>
    /// Reinterprets the holder as its pair type at the same address, with no copy.
    /// </summary>
    internal static unsafe std.dr* GetPair(std.df* h) {
        return (std.dr*)h;
    }

    /// <summary>
    /// Same cast at the same address for the dd holder.
    /// </summary>
    internal static unsafe std.ds* GetPair(std.dd* h) {
        return (std.ds*)h;
    }

    /// <summary>
    /// The body is empty, so calling it has no effect on _Ptr or on the holder.
    /// </summary>
    internal static unsafe void ApplyDeleter(std.db* h, std.da* _Ptr) {
    }

    /// <summary>
    /// GetFirst, GetFirstConst and GetSecond all return h itself, so the first and second members
    /// share one address.
    /// </summary>
    internal static unsafe std.db* GetFirst(std.cv* h) {
        return (std.db*)h;
    }

    internal static unsafe std.db* GetFirstConst(std.cv* h) {
        return (std.db*)h;
    }

    internal static unsafe std.dk* GetSecond(std.cv* h) {
        return (std.dk*)h;
    }

    /// <summary>
    /// Returns h without reading A_0, so the assignment copies no data.
    /// </summary>
    [SpecialName]
    internal static unsafe std.cy* Assign(std.cy* h, std.cy* A_0) {
        return h;
    }

    /// <summary>
    /// Neither h nor A_0 is written. The holder keeps whatever bytes it already had.
    /// </summary>
    internal static unsafe std.dr* InitFrom(std.dr* h, std.de* A_0) {
        return h;
    }

    /// <summary>
    /// Copies the pointer value from _ValRest into the slot without clearing the source.
    /// </summary>
    internal static unsafe std.dq* InitWithValue(std.dq* h, std._Zero_then_variadic_args_t tag, AceDsQueryBuilder** _ValRest) {
        *(long*)h = *(long*)_ValRest;
        return h;
    }

    internal static unsafe AceDsQueryBuilder** Forward(AceDsQueryBuilder** _Arg) {
        return _Arg;
    }

    /// <summary>
    /// Swaps in the new value and returns the old one. The source at _New_val keeps its value.
    /// </summary>
    internal static unsafe std.da* Exchange(std.da** _Val, std.da** _New_val) {
        std.da* ptr = *_Val;
        *(long*)_Val = *(long*)_New_val;
        return ptr;
    }

    /// <summary>
    /// The new value is read through a void pointer, so any eight-byte value is copied in as the
    /// query builder pointer.
    /// </summary>
    internal static unsafe AceDsQueryBuilder* Exchange(AceDsQueryBuilder** _Val, void** _New_val) {
        AceDsQueryBuilder* ptr = *_Val;
        *(long*)_Val = *(long*)_New_val;
        return ptr;
    }

    /// <summary>
    /// Both return their argument unchanged. No move or copy of the pointed-to data takes place.
    /// </summary>
    internal static unsafe std.db* ForwardDb(std.db* _Val) {
        return _Val;
    }

    internal static unsafe std.db* MoveDb(std.db* _Val) {
        return _Val;
    }
}
