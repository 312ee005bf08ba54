/*
 * Gives a managed class raw-pointer access to native container memory. Handle slots hold a
 * GCHandle in their first 8 bytes and tie native storage to a managed ErrorDataLog or
 * IProjectDataAPI. Owner slots hold an AceDsErrorDataLog pointer that is zeroed, replaced or
 * deleted, and the iterator and tree helpers read node pointers and node values at fixed offsets.
 * A handle slot goes through Alloc, then Set or Get, then Free, and once Free has zeroed the slot
 * the cast back to GCHandle throws. The allocation methods share one rule: reject counts whose
 * byte size would overflow, return null for zero bytes, and split requests at 4096 bytes between
 * @new and AllocateLargeBlock. Many remaining methods return their argument or reinterpret an
 * address under another type without touching memory, and ToManagedOccType uses the one static
 * field, OccTypeFlags, to copy occurrence-type bits into the managed enum.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.Electrical.Data;

internal partial class Module1
{
    /// <summary>
    /// Bits copied by ToManagedOccType. The ten values cover bits 0 through 9 once each and sum to
    /// 1023. Each bit maps to itself, so listing 256 before 128 does not change any result.
    /// </summary>
    private static readonly int[] OccTypeFlags = { 1, 2, 4, 8, 16, 32, 64, 256, 128, 512 };

    [DebuggerStepThrough]
    [SecurityCritical]
    unsafe internal static zb* SetErrorDataLogTarget(zb* handleSlot, ErrorDataLog target)
    {
        // The slot's first 8 bytes hold the handle value written by AllocErrorDataLogHandle.
        // Converting a zero value back to a GCHandle throws InvalidOperationException, so the slot
        // must be allocated and not yet freed.
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        // Retargets the existing handle in place; the slot value stays the same, so nothing that
        // copied the slot needs updating.
        handle.Target = target;
        return handleSlot;
    }

    /// <summary>
    /// Frees the handle and then zeroes the slot. A second call on the same slot throws in the cast
    /// instead of freeing the handle again.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    unsafe internal static void FreeErrorDataLogHandle(zb* handleSlot)
    {
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(long*)handleSlot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    unsafe internal static zb* AllocErrorDataLogHandle(zb* handleSlot)
    {
        // Creates a Normal handle with a null target; SetErrorDataLogTarget fills in the log
        // later, and FreeErrorDataLogHandle has to run once to release the handle.
        IntPtr pointer = (IntPtr)GCHandle.Alloc(null);
        *(long*)handleSlot = (long)pointer;
        return handleSlot;
    }

    /// <summary>
    /// Placement form: size and tag are ignored and _Where is returned as given, so the object is
    /// built in memory the caller already holds.
    /// </summary>
    unsafe internal static void* @new(ulong size, void* _Where, j.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Does nothing; neither argument is read.
    /// </summary>
    unsafe internal static void AdoptIteratorNoOp(std._Iterator_base0* iterator, void* container)
    {
    }

    /// <summary>
    /// EmptyStub01 through EmptyStub23 have empty bodies, so a call to any of them has no effect.
    /// </summary>
    internal static void EmptyStub01()
    {
    }

    internal static void EmptyStub02()
    {
    }

    internal static void EmptyStub03()
    {
    }

    internal static void EmptyStub04()
    {
    }

    internal static void EmptyStub05()
    {
    }

    internal static void EmptyStub06()
    {
    }

    internal static void EmptyStub07()
    {
    }

    internal static void EmptyStub08()
    {
    }

    internal static void EmptyStub09()
    {
    }

    internal static void EmptyStub10()
    {
    }

    internal static void EmptyStub11()
    {
    }

    internal static void EmptyStub12()
    {
    }

    internal static void EmptyStub13()
    {
    }

    internal static void EmptyStub14()
    {
    }

    internal static void EmptyStub15()
    {
    }

    internal static void EmptyStub16()
    {
    }

    internal static void EmptyStub17()
    {
    }

    internal static void EmptyStub18()
    {
    }

    internal static void EmptyStub19()
    {
    }

    internal static void EmptyStub20()
    {
    }

    internal static void EmptyStub21()
    {
    }

    internal static void EmptyStub22()
    {
    }

    internal static void EmptyStub23()
    {
    }

    unsafe internal static void RegisterFirstExitHandler()
    {
        // Passes the address of guz to _atexit_m; RunFirstCleanup calls gkx directly instead.
        _atexit_m((delegate*<void>)&guz);
    }

    unsafe internal static void RunFirstCleanup()
    {
        gkx();
    }

    unsafe internal static void ClearTreeFromMap(std.aad* map)
    {
        // Reinterprets the map as the tree at the same address and clears it through ClearTree.
        ClearTree((std.acr*)map);
    }

    /// <summary>
    /// Zeroes the first 8 bytes, the slot every error-log owner method reads. Afterwards
    /// HasErrorLog returns false and DestroyErrorLogOwner makes no call.
    /// </summary>
    unsafe internal static std.aco* InitErrorLogOwner(std.aco* owner)
    {
        *(long*)owner = 0L;
        return owner;
    }

    unsafe internal static AceDsDrawingID* ForwardDrawingIds(std.aag* vector, AceDsDrawingID* first)
    {
        // Forwards the vector and first pointer to gzw unchanged and returns its result.
        return gzw(vector, first);
    }

    /// <summary>
    /// context is not read. The owner counts as empty when its pointer slot is zero, which is the
    /// opposite of HasErrorLog.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool IsOwnerEmpty(void* context, std.aco* _Right)
    {
        return *(long*)_Right == 0L;
    }

    /// <summary>
    /// Stores the new pointer before deleting the old one, so the owner never points at a freed log
    /// while DeleteErrorLog runs. Passing the pointer the owner already holds would delete the
    /// object that is now stored.
    /// </summary>
    unsafe internal static void ResetErrorLogOwner(std.aco* owner, AceDsErrorDataLog* _Ptr)
    {
        AceDsErrorDataLog* previous = *(AceDsErrorDataLog**)owner;
        *(AceDsErrorDataLog**)owner = _Ptr;
        if (previous != null)
        {
            DeleteErrorLog((std.adf*)owner, previous);
        }
    }

    /// <summary>
    /// Returns the stored pointer while the owner keeps it; ReleaseComponentOcc, by contrast,
    /// zeroes its slot.
    /// </summary>
    unsafe internal static AceDsErrorDataLog* GetErrorLog(std.aco* owner)
    {
        return *(AceDsErrorDataLog**)owner;
    }

    unsafe internal static void DestroyErrorLogOwner(std.aco* owner)
    {
        // Deletes only when the slot is non-zero, so an owner zeroed by InitErrorLogOwner is
        // destroyed with no call.
        if (*(long*)owner != 0L)
        {
            DeleteErrorLog((std.adf*)owner, *(AceDsErrorDataLog**)owner);
        }
    }

    /// <summary>
    /// Two map iterators are equal when their first 8 bytes, the node pointer stored by
    /// InitMapIterator, match; nodes are compared by address, not by content.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool MapIteratorsEqual(std.aaf* iterator, std.aaf* _Right)
    {
        return *(long*)iterator == *(long*)_Right;
    }

    /// <summary>
    /// The value of a map node starts 32 bytes into the node, so a node at address N yields N + 32.
    /// DereferenceMapIterator uses the same offset, and the two must change together.
    /// </summary>
    unsafe internal static std.acq* GetMapIteratorValue(std.aaf* iterator)
    {
        return (std.acq*)(*(long*)iterator + 32L);
    }

    unsafe internal static std.acs* FindInTree(std.acr* tree, std.acs* result, std.ci* _Keyval)
    {
        *(std.acu**)result = gzy(tree, _Keyval);
        return result;
    }

    /// <summary>
    /// Copies the tree's first pointer field into the iterator; InitTreeIterator and
    /// MapIteratorsEqual use that same leading field.
    /// </summary>
    unsafe internal static std.acs* GetTreeHead(std.acr* tree, std.acs* result)
    {
        std.acv* value = (std.acv*)tree;
        *(std.acu**)result = *(std.acu**)value;
        return result;
    }

    unsafe internal static void ClearTree(std.acr* tree)
    {
        // Passes the one tree pointer to gzz twice, once viewed as its value part and once as its
        // allocator, because both views share the tree's address.
        gzz((std.acv*)tree, (std.acz*)tree);
    }

    /// <summary>
    /// The cast to IProjectDataAPI throws InvalidCastException if the handle holds another type; a
    /// null target is returned as null.
    /// </summary>
    [SecuritySafeCritical]
    unsafe internal static IProjectDataAPI GetProjectDataApi(act* handleSlot)
    {
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        return (IProjectDataAPI)handle.Target;
    }

    /// <summary>
    /// Does the same as GetProjectDataApi, reading the same handle slot.
    /// </summary>
    [SecuritySafeCritical]
    unsafe internal static IProjectDataAPI ResolveProjectDataApi(act* handleSlot)
    {
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        return (IProjectDataAPI)handle.Target;
    }

    /// <summary>
    /// Retargets the handle without changing the slot value; like SetErrorDataLogTarget, it needs a
    /// slot filled by AllocProjectDataApiHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    unsafe internal static act* SetProjectDataApiTarget(act* handleSlot, IProjectDataAPI target)
    {
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        handle.Target = target;
        return handleSlot;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot. A second call throws in the cast instead of freeing
    /// again.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    unsafe internal static void FreeProjectDataApiHandle(act* handleSlot)
    {
        IntPtr pointer = new IntPtr(*(long*)handleSlot);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(long*)handleSlot = 0L;
    }

    /// <summary>
    /// Unlike AllocErrorDataLogHandle, this sets the target at allocation. Each call makes a new
    /// handle and overwrites the slot, so a handle already in the slot has to be freed first or it
    /// stays allocated.
    /// </summary>
    unsafe internal static act* AllocProjectDataApiHandle(act* handleSlot, IProjectDataAPI target)
    {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(target);
        *(long*)handleSlot = (long)pointer;
        return handleSlot;
    }

    /// <summary>
    /// Returns the holder's first pointer-size field as an int pointer.
    /// </summary>
    unsafe internal static int* GetIntArrayFirst(std.aah* holder)
    {
        return *(int**)holder;
    }

    unsafe internal static std.aad* AssignMap(std.aad* target, std.aad* _Right)
    {
        // AssignTree returns early when target and _Right are the same address.
        AssignTree((std.acr*)target, (std.acr*)_Right);
        return target;
    }

    unsafe internal static void PushBackNode(std.aae* vector, std.acp* _Val)
    {
        // Forwards both pointers to hae unchanged.
        hae(vector, _Val);
    }

    unsafe internal static void ReleaseResource(std.cr* resource)
    {
        fyc(resource);
    }

    unsafe internal static std.ch* AssignString(std.ch* target, std.ch* _Right)
    {
        // Delegates to AssignStringValue, which handles self-assignment, and returns target for
        // chaining.
        AssignStringValue((std.cv*)target, (std.cv*)_Right);
        return target;
    }

    /// <summary>
    /// Checks for self-assignment first, because ClearKey clears the target before CopyKey copies
    /// from _Right; without the check a key assigned to itself would copy from its own cleared
    /// state.
    /// </summary>
    unsafe internal static std.ci* AssignKey(std.ci* target, std.ci* _Right)
    {
        if (target == _Right)
        {
            return target;
        }
        ClearKey(target);
        CopyKey(target, _Right);
        return target;
    }

    /// <summary>
    /// Stores only the node; owner is neither read nor kept.
    /// </summary>
    unsafe internal static std.acs* InitTreeIterator(std.acs* iterator, std.acu* node, std.acv* owner)
    {
        *(std.acu**)iterator = node;
        return iterator;
    }

    /// <summary>
    /// Same layout as InitTreeIterator: one node pointer, with owner ignored.
    /// </summary>
    unsafe internal static std.aaf* InitMapIterator(std.aaf* iterator, std.acu* node, std.acv* owner)
    {
        *(std.acu**)iterator = node;
        return iterator;
    }

    /// <summary>
    /// Zeroes the pair's first 8 bytes so it holds no error log; the tag only selects this
    /// overload.
    /// </summary>
    unsafe internal static std.acx* InitZeroPair(std.acx* pair, std._Zero_then_variadic_args_t tag)
    {
        *(long*)pair = 0L;
        return pair;
    }

    /// <summary>
    /// Copies the component pointer held at componentSlot into the pair. The slot keeps its value,
    /// so both now point at the same component.
    /// </summary>
    unsafe internal static std.acy* InitComponentPair(std.acy* pair, std._Zero_then_variadic_args_t tag, AceDsComponentOcc** componentSlot)
    {
        *(long*)pair = *(long*)componentSlot;
        return pair;
    }

    /// <summary>
    /// Returns its argument unchanged, like the other Pass and Forward helpers in this class.
    /// </summary>
    unsafe internal static AceDsDrawingID* PassDrawingId(AceDsDrawingID* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the new pointer and returns the old one without deleting it, so the caller becomes
    /// responsible for the returned log. With *_Val = A and *_New_val = B, afterwards *_Val is B
    /// and A is returned.
    /// </summary>
    unsafe internal static AceDsErrorDataLog* ExchangeErrorLog(AceDsErrorDataLog** _Val, AceDsErrorDataLog** _New_val)
    {
        AceDsErrorDataLog* previous = *_Val;
        *_Val = *_New_val;
        return previous;
    }

    unsafe internal static int* PassIntPointer(int* _Ptr)
    {
        return _Ptr;
    }

    unsafe internal static std.acp* PassNode(std.acp* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.ch* PassString(std.ch* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.ci* PassKey(std.ci* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Does nothing; neither allocator is read.
    /// </summary>
    unsafe internal static void SwapAllocatorsNoOp(std.dn* _Left, std.dn* _Right)
    {
    }

    unsafe internal static std.ci* ForwardKey(std.ci* _Val)
    {
        return _Val;
    }

    unsafe internal static void CopyAllocatorsNoOp(std.dn* _Left, std.dn* _Right)
    {
    }

    unsafe internal static std.acq* PassValueNode(std.acq* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns the pair's address typed as a deleter; no bytes move.
    /// </summary>
    unsafe internal static std.ade* AsComponentDeleter(std.acy* pair)
    {
        return (std.ade*)pair;
    }

    unsafe internal static std.adf* AsErrorLogDeleter(std.acx* pair)
    {
        return (std.adf*)pair;
    }

    /// <summary>
    /// True when the owner's pointer slot is non-zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool HasErrorLog(std.aco* owner)
    {
        return *(long*)owner != 0L;
    }

    /// <summary>
    /// Stores _Pnode in the iterator's first field; _Plist is ignored.
    /// </summary>
    unsafe internal static std.adg* InitListIterator(std.adg* iterator, std.acu* _Pnode, std.acv* _Plist)
    {
        *(std.acu**)iterator = _Pnode;
        return iterator;
    }

    /// <summary>
    /// Uses the same 32-byte value offset as GetMapIteratorValue.
    /// </summary>
    unsafe internal static std.acq* DereferenceMapIterator(std.aaf* iterator)
    {
        return (std.acq*)(*(long*)iterator + 32L);
    }

    /// <summary>
    /// This and the other view helpers return the same address under another type; no memory is
    /// read or written.
    /// </summary>
    unsafe internal static std.acv* TreeAsValue(std.acr* tree)
    {
        return (std.acv*)tree;
    }

    unsafe internal static std.acz* TreeAsAllocator(std.acr* tree)
    {
        return (std.acz*)tree;
    }

    /// <summary>
    /// Checks for self-assignment first, because EraseTree empties the target tree before CopyTree
    /// copies the source into it.
    /// </summary>
    unsafe internal static std.acr* AssignTree(std.acr* target, std.acr* _Right)
    {
        if (target == _Right)
        {
            return target;
        }
        EraseTree(target);
        CopyTree(target, _Right);
        return target;
    }

    /// <summary>
    /// Reinterprets the vector's address as an allocator pointer.
    /// </summary>
    unsafe internal static std.ada* DrawingVectorAllocator(std.aag* vector)
    {
        return (std.ada*)vector;
    }

    unsafe internal static std.adb* NodeVectorAllocator(std.aae* vector)
    {
        return (std.adb*)vector;
    }

    /// <summary>
    /// Checks for self-assignment first, because ClearStringValue clears the target before
    /// CopyStringValue copies into it.
    /// </summary>
    unsafe internal static std.cv* AssignStringValue(std.cv* target, std.cv* _Right)
    {
        if (target == _Right)
        {
            return target;
        }
        ClearStringValue(target);
        CopyStringValue(target, _Right);
        return target;
    }

    unsafe internal static AceDsComponentOcc** PassComponentSlot(AceDsComponentOcc** _Arg)
    {
        return _Arg;
    }

    unsafe internal static AceDsDrawingID* PassDrawingIdPointer(AceDsDrawingID* _Ptr)
    {
        return _Ptr;
    }

    unsafe internal static std.acp* ForwardNode(std.acp* _Ptr)
    {
        return _Ptr;
    }

    unsafe internal static void DestroyNode(std.adb* allocator, std.acp* _Ptr)
    {
        // allocator is not used. Only DestructNode runs, and the node's memory stays allocated.
        DestructNode(_Ptr);
    }

    unsafe internal static std.acp* PassNodeArgument(std.acp* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.acq* PassValueNodeArgument(std.acq* _Val)
    {
        return _Val;
    }

    unsafe internal static std.acv* PassTreeValue(std.acv* _Val)
    {
        return _Val;
    }

    unsafe internal static std.acr* PassTree(std.acr* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Does nothing; neither allocator is read.
    /// </summary>
    unsafe internal static void SwapTreeAllocatorsNoOp(std.acz* _Left, std.acz* _Right)
    {
    }

    unsafe internal static std.cv* PassStringValue(std.cv* _Val)
    {
        return _Val;
    }

    unsafe internal static void SwapStringAllocatorsNoOp(std.dk* _Left, std.dk* _Right)
    {
    }

    unsafe internal static std.ada* DrawingVectorAsAllocator(std.adl* vector)
    {
        return (std.ada*)vector;
    }

    unsafe internal static std.adb* NodeVectorAsAllocator(std.adm* vector)
    {
        return (std.adb*)vector;
    }

    unsafe internal static std.acz* TreeNodeAsAllocator(std.adn* tree)
    {
        return (std.acz*)tree;
    }

    unsafe internal static std.acv* TreeAsScaryValue(std.acr* tree)
    {
        return (std.acv*)tree;
    }

    unsafe internal static std.acz* TreeGetAllocator(std.acr* tree)
    {
        return (std.acz*)tree;
    }

    unsafe internal static std.du* TreeAsBase(std.acr* tree)
    {
        return (std.du*)tree;
    }

    unsafe internal static std.du* TreeAsBaseAlt(std.acr* tree)
    {
        return (std.du*)tree;
    }

    unsafe internal static std.du* StringAsBase(std.cv* text)
    {
        return (std.du*)text;
    }

    /// <summary>
    /// Copies _Count UTF-16 characters, two bytes each, with memmove, so the source and destination
    /// ranges may overlap. For example, 5 characters move 10 bytes. Returns the destination start.
    /// </summary>
    unsafe internal static char* CopyChars(char* _First1, char* _First2, ulong _Count)
    {
        memmove((void*)_First1, (void*)_First2, _Count * 2UL);
        return _First1;
    }

    /// <summary>
    /// Runs DestructNode, then frees the 8-byte node only when bit 0 of flags is set. Flags 0
    /// destroys without freeing, and flags 1 does both. The pointer is returned in either case, so
    /// after a freeing call it must not be read through.
    /// </summary>
    unsafe internal static void* DestroyAndFreeNode(std.acp* node, uint flags)
    {
        DestructNode(node);
        if ((flags & 1U) != 0U)
        {
            delete((void*)node, 8UL);
        }
        return node;
    }

    unsafe internal static AceDsDrawingID* AllocateDrawingIdsByRef(std.ada* _Al, ulong* _Count)
    {
        // Reads the count through the pointer and defers to AllocateDrawingIds, which checks the
        // limit.
        return AllocateDrawingIds(_Al, *_Count);
    }

    unsafe internal static AceDsDrawingID* UnwrapDrawingIterator(AceDsDrawingID** _It)
    {
        // Returns the pointer held by the iterator slot.
        return *_It;
    }

    unsafe internal static AceDsDrawingID* UnwrapDrawingIteratorAlt(AceDsDrawingID** _It)
    {
        return *_It;
    }

    unsafe internal static std.ci* NodeKey(std.acq* _Val)
    {
        // Returns the value node's own address as the key address, so the key is read from the
        // start of the node.
        return (std.ci*)_Val;
    }

    unsafe internal static std.acu* ExchangeTreeNode(std.acu** _Val, std.acu** _New_val)
    {
        // Same exchange as ExchangeErrorLog, applied to tree node pointers.
        std.acu* previous = *_Val;
        *_Val = *_New_val;
        return previous;
    }

    unsafe internal static void DestroyTreeNodePointerNoOp(std.acu** _Obj)
    {
    }

    unsafe internal static void ConstructNodeAt(std.acp* _Obj, std.acp* value)
    {
        // Forwards to gyo; ConstructNode does the same and ignores its allocator.
        gyo(_Obj, value);
    }

    unsafe internal static std.acp* AllocateNodesByRef(std.adb* _Al, ulong* _Count)
    {
        // Reads the count through the pointer and defers to AllocateNodes.
        return AllocateNodes(_Al, *_Count);
    }

    unsafe internal static void ConstructNode(std.adb* allocator, std.acp* _Ptr, std.acp* value)
    {
        gyo(_Ptr, value);
    }

    unsafe internal static std.acp* UnwrapNodeIterator(std.acp** _It)
    {
        return *_It;
    }

    unsafe internal static std.du* PassBase(std.du* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std._Zero_then_variadic_args_t* PassZeroTag(std._Zero_then_variadic_args_t* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.dk* PassStringAllocator(std.dk* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.acv* PassTreeValueAlt(std.acv* _Val)
    {
        return _Val;
    }

    unsafe internal static std.du* StringHolderAsBase(std.adk* holder)
    {
        return (std.du*)holder;
    }

    unsafe internal static std.du* StringHolderAsBaseAlt(std.adk* holder)
    {
        return (std.du*)holder;
    }

    unsafe internal static std.acz* TreeNodeAllocator(std.adn* tree)
    {
        return (std.acz*)tree;
    }

    /// <summary>
    /// Does nothing with either argument.
    /// </summary>
    unsafe internal static void OrphanTreeNodeNoOp(std.acv* tree, std.acu* _Ptr)
    {
    }

    /// <summary>
    /// Neither range helper here checks its range; both return at once.
    /// </summary>
    unsafe internal static void VerifyDrawingRangeNoOp(std.aag* vector, AceDsDrawingID* first, AceDsDrawingID* last)
    {
    }

    unsafe internal static void VerifyNodeRangeNoOp(std.aae* vector, std.acp* first, std.acp* last)
    {
    }

    unsafe internal static std.du* StreamAsBase(std.eb* stream)
    {
        return (std.du*)stream;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool CompareKeysLess(std.du* comparer, std.ci* _Left, std.ci* _Right)
    {
        // comparer is not read; the ordering comes from KeyLess alone.
        return KeyLess(_Left, _Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool KeyLess(std.ci* _Left, std.ci* _Right)
    {
        // Defines the key order for the tree: true only when CompareKeys reports _Left before _Right.
        return CompareKeys(_Left, _Right) < 0;
    }

    unsafe internal static AceDsDrawingID** PassDrawingIdSlot(AceDsDrawingID** _Arg)
    {
        return _Arg;
    }

    unsafe internal static AceDsDrawingID* ForwardDrawingId(AceDsDrawingID* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.acq* ForwardValueNode(std.acq* _Val)
    {
        return _Val;
    }

    unsafe internal static void DestroyValueNode(std.acz* allocator, std.acq* _Ptr)
    {
        // allocator is not used; only DestructValueNode runs.
        DestructValueNode(_Ptr);
    }

    unsafe internal static std.acp* ForwardNodeValue(std.acp* _Val)
    {
        return _Val;
    }

    unsafe internal static std.acu* InsertIntoTree(std.acr* tree, std.acq* _Val)
    {
        // Delegates to InsertNodeIntoTree and returns its node pointer.
        return InsertNodeIntoTree(tree, _Val);
    }

    unsafe internal static void CopyTreeNodePointer(std.acu** _Obj, std.acu** source)
    {
        *_Obj = *source;
    }

    unsafe internal static std.da** PassDaSlot(std.da** _Arg)
    {
        return _Arg;
    }

    unsafe internal static ulong* PassCount(ulong* _Arg)
    {
        return _Arg;
    }

    unsafe internal static ulong MaxDrawingIds(std.ada* allocator)
    {
        // This is the same count limit that AllocateDrawingIds and DrawingIdBytes enforce.
        return 461168601842738790UL;
    }

    unsafe internal static ulong MaxNodes(std.adb* allocator)
    {
        // This matches the limit in AllocateNodes and NodeBytes for 8-byte elements.
        return 2305843009213693951UL;
    }

    unsafe internal static std.acu* AllocateTreeNodes(std.acz* allocator, ulong _Count)
    {
        // 144115188075855871 is 2^57 - 1, so times 128 it is 2^64 - 128, and the multiplication
        // below stays within a ulong for any count that passes.
        if (_Count > 144115188075855871UL)
        {
            ThrowBadArrayNewLength();
        }
        ulong byteCount = _Count * 128UL;
        void* ptr;
        if (byteCount == 0UL)
        {
            ptr = null;
        }
        else if (byteCount >= 4096UL)
        {
            ptr = AllocateLargeBlock(byteCount);
        }
        else
        {
            ptr = @new(byteCount);
        }
        return (std.acu*)ptr;
    }

    unsafe internal static std.acz* PassTreeAllocator(std.acz* allocator)
    {
        return allocator;
    }

    unsafe internal static std.ada* DrawingVectorGetAllocator(std.aag* vector)
    {
        return (std.ada*)vector;
    }

    unsafe internal static AceDsDrawingID* AllocateDrawingIds(std.ada* allocator, ulong _Count)
    {
        // 461168601842738790 times 40 is 18446744073709551600, just under 2^64, so the product
        // below fits in a ulong.
        if (_Count > 461168601842738790UL)
        {
            ThrowBadArrayNewLength();
        }
        ulong byteCount = _Count * 40UL;
        void* ptr;
        if (byteCount == 0UL)
        {
            ptr = null;
        }
        else if (byteCount >= 4096UL)
        {
            ptr = AllocateLargeBlock(byteCount);
        }
        else
        {
            ptr = @new(byteCount);
        }
        return (AceDsDrawingID*)ptr;
    }

    unsafe internal static std.adb* NodeVectorGetAllocator(std.aae* vector)
    {
        return (std.adb*)vector;
    }

    /// <summary>
    /// Same allocation rule with an 8-byte element and a limit of 2305843009213693951. For example,
    /// 512 nodes is exactly 4096 bytes and takes the AllocateLargeBlock path.
    /// </summary>
    unsafe internal static std.acp* AllocateNodes(std.adb* allocator, ulong _Count)
    {
        // 2305843009213693951 is 2^61 - 1, so the byte count below is at most 2^64 - 8.
        if (_Count > 2305843009213693951UL)
        {
            ThrowBadArrayNewLength();
        }
        ulong byteCount = _Count * 8UL;
        void* ptr;
        if (byteCount == 0UL)
        {
            ptr = null;
        }
        else if (byteCount >= 4096UL)
        {
            ptr = AllocateLargeBlock(byteCount);
        }
        else
        {
            ptr = @new(byteCount);
        }
        return (std.acp*)ptr;
    }

    /// <summary>
    /// Same pattern for a 96-byte value node: DestructValueNode destroys it, and only flags bit 0
    /// frees the memory.
    /// </summary>
    unsafe internal static void* DestroyAndFreeValueNode(std.acq* node, uint flags)
    {
        DestructValueNode(node);
        if ((flags & 1U) != 0U)
        {
            delete((void*)node, 96UL);
        }
        return node;
    }

    unsafe internal static std.ade* PassComponentDeleter(std.ade* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Neither _Val1 nor the tag is read; as in InitComponentPair, only the component pointer is
    /// copied.
    /// </summary>
    unsafe internal static std.acy* InitComponentPairWithDeleter(std.acy* pair, std._One_then_variadic_args_t tag, std.ade* _Val1, AceDsComponentOcc** componentSlot)
    {
        *(long*)pair = *(long*)componentSlot;
        return pair;
    }

    unsafe internal static AceDsDrawingID* PassDrawingIdValue(AceDsDrawingID* _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.acu* InsertNodeIntoTree(std.acr* tree, std.acq* node)
    {
        // Passes three things to hgc and returns its result: the tree viewed as its allocator, the
        // tree's first 8 bytes as a value, and the node.
        return hgc((std.acz*)tree, *(long*)tree, node);
    }

    unsafe internal static std.acu** PassTreeNodeSlot(std.acu** _Val)
    {
        return _Val;
    }

    unsafe internal static std.acu** ForwardTreeNodeSlot(std.acu** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Computes the byte size AllocateTreeNodes would request, without allocating; for example, 3
    /// nodes give 384 bytes.
    /// </summary>
    internal static ulong TreeNodeBytes(ulong _Count)
    {
        if (_Count > 144115188075855871UL)
        {
            ThrowBadArrayNewLength();
        }
        return _Count * 128UL;
    }

    /// <summary>
    /// Same check as AllocateDrawingIds without allocating; 3 IDs give 120 bytes.
    /// </summary>
    internal static ulong DrawingIdBytes(ulong _Count)
    {
        if (_Count > 461168601842738790UL)
        {
            ThrowBadArrayNewLength();
        }
        return _Count * 40UL;
    }

    /// <summary>
    /// Same check as AllocateNodes without allocating; 3 nodes give 24 bytes.
    /// </summary>
    internal static ulong NodeBytes(ulong _Count)
    {
        if (_Count > 2305843009213693951UL)
        {
            ThrowBadArrayNewLength();
        }
        return _Count * 8UL;
    }

    unsafe internal static std.ada* DrawingVectorValueAllocator(std.adl* vector)
    {
        return (std.ada*)vector;
    }

    unsafe internal static std.adb* NodeVectorValueAllocator(std.adm* vector)
    {
        return (std.adb*)vector;
    }

    /// <summary>
    /// Takes the component pointer out of the slot and zeroes the slot, so the caller now holds the
    /// returned component and the slot no longer refers to it.
    /// </summary>
    unsafe internal static AceDsComponentOcc* ReleaseComponentOcc(std.acp* slot)
    {
        AceDsComponentOcc* taken = *(AceDsComponentOcc**)slot;
        *(long*)slot = 0L;
        return taken;
    }

    unsafe internal static std.ade* NodeAsComponentDeleter(std.acp* node)
    {
        return (std.ade*)node;
    }

    unsafe internal static AceDsComponentOcc** PassComponentOccSlot(AceDsComponentOcc** _Arg)
    {
        return _Arg;
    }

    unsafe internal static std.acq* PassValueNodeInput(std.acq* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads the replacement through a void pointer and casts it; otherwise this is the same
    /// exchange as ExchangeErrorLog.
    /// </summary>
    unsafe internal static AceDsComponentOcc* ExchangeComponentOcc(AceDsComponentOcc** _Val, void** _New_val)
    {
        AceDsComponentOcc* previous = *_Val;
        *_Val = (AceDsComponentOcc*)(*_New_val);
        return previous;
    }

    unsafe internal static void ConstructValueNode(std.acz* allocator, std.acq* _Ptr, std.acq* value)
    {
        // Forwards to hgk; allocator is not used.
        hgk(_Ptr, value);
    }

    unsafe internal static void CopyTreeNodePointerAlt(std.acu** _Obj, std.acu** source)
    {
        *_Obj = *source;
    }

    unsafe internal static std.acu** PassTreeNodeSlotAlt(std.acu** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same exchange as ExchangeTreeNode, with the new value read through a void pointer.
    /// </summary>
    unsafe internal static std.acu* ExchangeTreeNodeWithVoid(std.acu** _Val, void** _New_val)
    {
        std.acu* previous = *_Val;
        *_Val = (std.acu*)(*_New_val);
        return previous;
    }

    /// <summary>
    /// Second placement overload that differs only in its tag type; _Where is returned as given.
    /// </summary>
    unsafe internal static void* @new(ulong size, void* _Where, f.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// EmptyStub24 through EmptyStub46 also have empty bodies.
    /// </summary>
    internal static void EmptyStub24()
    {
    }

    internal static void EmptyStub25()
    {
    }

    internal static void EmptyStub26()
    {
    }

    internal static void EmptyStub27()
    {
    }

    internal static void EmptyStub28()
    {
    }

    internal static void EmptyStub29()
    {
    }

    internal static void EmptyStub30()
    {
    }

    internal static void EmptyStub31()
    {
    }

    internal static void EmptyStub32()
    {
    }

    internal static void EmptyStub33()
    {
    }

    internal static void EmptyStub34()
    {
    }

    internal static void EmptyStub35()
    {
    }

    internal static void EmptyStub36()
    {
    }

    internal static void EmptyStub37()
    {
    }

    internal static void EmptyStub38()
    {
    }

    internal static void EmptyStub39()
    {
    }

    internal static void EmptyStub40()
    {
    }

    internal static void EmptyStub41()
    {
    }

    internal static void EmptyStub42()
    {
    }

    internal static void EmptyStub43()
    {
    }

    internal static void EmptyStub44()
    {
    }

    internal static void EmptyStub45()
    {
    }

    internal static void EmptyStub46()
    {
    }

    unsafe internal static void RegisterSecondExitHandler()
    {
        // Registers hix through _atexit_m; RunSecondCleanup calls gkx, as RunFirstCleanup does.
        _atexit_m((delegate*<void>)&hix);
    }

    unsafe internal static void RunSecondCleanup()
    {
        gkx();
    }

    /// <summary>
    /// Copies the table's first 8 bytes, read through the rows view, into result and returns
    /// result.
    /// </summary>
    unsafe internal static std.cs* GetPropertiesTableBegin(AceDsPropertiesTable* table, std.cs* result)
    {
        std.dg* rows = (std.dg*)table;
        *(long*)result = *(long*)rows;
        return result;
    }

    /// <summary>
    /// Keeps only the native bits listed in OccTypeFlags, each at the same position, and drops any
    /// other bit. For example, a native value of 1029 (1024 + 4 + 1) gives 5, because 1024 is not
    /// in the table.
    /// </summary>
    internal static OccType ToManagedOccType(AceDsOccurrence.Type nativeOccType)
    {
        int managedFlags = 0;
        foreach (int flag in OccTypeFlags)
        {
            // Tests one bit at a time; a native value of 0 leaves managedFlags at 0.
            if (((int)nativeOccType & flag) != 0)
            {
                managedFlags |= flag;
            }
        }
        // The cast keeps the combined bits even when they match no single named OccType member.
        return (OccType)managedFlags;
    }
}
