internal partial class Module1 {
    /// <summary>
    /// Gets room for _Count pointer-sized slots. GetPointerArrayByteSize turns the count into bytes
    /// at 8 per slot and checks it against its limit before AllocateBytesChecked receives the size.
    /// Example: 5 slots request 40 bytes. self is never read.
    /// </summary>
    internal static unsafe std.PointerBlock* AllocatePointerArray(std.AllocatorTraits* self, ulong _Count) {
        std.PointerBlock* result = (std.PointerBlock*)AllocateBytesChecked(GetPointerArrayByteSize(_Count));
        return result;
    }

    /// <summary>
    /// Reinterprets the handle's address as an allocator base without reading or moving any data,
    /// so the result points at the same bytes as self.
    /// </summary>
    internal static unsafe std.AllocatorBase* CastToAllocator(std.AllocatorHandle* self) {
        std.AllocatorBase* result = (std.AllocatorBase*)self;
        return result;
    }

    /// <summary>
    /// Releases a block of _Count elements at 56 bytes each through nbl. This is the same
    /// per-element size that GetElementArrayByteSize uses when AllocateElements creates such a
    /// block. Example: 3 elements release 168 bytes. The allocator argument is not read.
    /// </summary>
    internal static unsafe void DeallocateElements(std.AllocatorBase* _Al, std.PointerNode* _Ptr, ulong _Count) {
        nbl((void*)_Ptr, _Count * 56ul);
    }

    internal static unsafe float* CastToFloatPointer(std.FloatHolder* self) {
        float* result = (float*)self;
        return result;
    }

    /// <summary>
    /// Hashes the int key by forwarding to ComputeFnvHash, which supplies the starting value and
    /// hashes the key's 4 raw bytes.
    /// </summary>
    internal static unsafe ulong ComputeKeyHash(int* _Keyval) {
        ulong result = ComputeFnvHash(_Keyval);
        return result;
    }

    /// <summary>
    /// Returns self unchanged; the tag only selects this overload and is never read.
    /// ReturnFirstAllocator does the same for allocator bases.
    /// </summary>
    internal static unsafe std.AllocatorTraits* ReturnFirstArg(std.AllocatorTraits* self, std.AllocatorTag* tag) {
        return self;
    }

    internal static unsafe std.AllocatorBase* ReturnFirstAllocator(std.AllocatorBase* self, std.AllocatorTag* tag) {
        return self;
    }

    internal static unsafe std.RawBlock* IdentityVg(std.RawBlock* _Val) {
        std.RawBlock* result = _Val;
        return result;
    }

    /// <summary>
    /// Hands the object to DestroyAndFree40 with flags 0, so pho runs on it but bit 0 is clear and
    /// delete is skipped. The 40 bytes at _Ptr therefore stay allocated after this call.
    /// </summary>
    internal static unsafe void DestroyVg(std.AllocatorBase* allocator, std.RawBlock* _Ptr) {
        DestroyAndFree40(_Ptr, 0u);
    }

    internal static unsafe std.RawBlock* IdentityVgAlt(std.RawBlock* _Arg) {
        std.RawBlock* result = _Arg;
        return result;
    }

    /// <summary>
    /// The body is empty, so nothing between _First and _Last is touched or reordered.
    /// </summary>
    internal static unsafe void NoOpSwapVp(std.PointerBlock** _First, std.PointerBlock** _Last) {
    }

    /// <summary>
    /// Converts a slot count to bytes at 8 per slot. The limit is the largest count whose product
    /// with 8 still fits in a ulong, and any larger count reaches naq before the multiply.
    /// GetMaxPointerCount reports the same limit. Example: 4 slots give 32 bytes.
    /// </summary>
    internal static ulong GetPointerArrayByteSize(ulong _Count) {
        ulong result;
        if (_Count > 2305843009213693951ul) {
            naq();
        }
        result = _Count * 8ul;
        return result;
    }

    internal static unsafe void ConstructPointerSlot(std.PointerNode** _Obj, std.PointerNode** source) {
        *((long*)@new(8ul, (void*)GetPointerSlotAddress(_Obj))) = *((long*)IdentityPointerSlot(source));
    }

    /// <summary>
    /// Starts the byte hash from a fixed 64-bit seed and passes the key to HashBytesFnv. Changing
    /// the seed changes every result, so a hash computed earlier would no longer match a new one.
    /// </summary>
    internal static unsafe ulong ComputeFnvHash(int* _Keyval) {
        ulong result = HashBytesFnv(14695981039346656037ul, _Keyval);
        return result;
    }

    internal static unsafe int* CastToIntPointer(std.RawBlock* _Val) {
        int* result = (int*)_Val;
        return result;
    }

    /// <summary>
    /// Gets storage for _Count elements of 56 bytes each. GetElementArrayByteSize checks the count
    /// before AllocateBytesChecked is called. The matching release is DeallocateElements or
    /// DeallocateElementsAlt, each of which frees _Count * 56 bytes.
    /// </summary>
    internal static unsafe std.PointerNode* AllocateElements(std.AllocatorBase* self, ulong _Count) {
        std.PointerNode* result = (std.PointerNode*)AllocateBytesChecked(GetElementArrayByteSize(_Count));
        return result;
    }

    /// <summary>
    /// Fills cursor through InitializeRange with the position _Where and the container value that
    /// pjv derives from self. It returns the same cursor, so the caller works on the storage it
    /// supplied.
    /// </summary>
    internal static unsafe std.RangeCursor* AssignWhereRange(std.WhereRange* self, std.RangeCursor* cursor, std.PointerNode* _Where) {
        InitializeRange(cursor, _Where, pjv((std.wb*)self));
        std.RangeCursor* result = cursor;
        return result;
    }

    internal static unsafe std.EqualityHelper* CastToWv(std.WvHolder* self) {
        std.EqualityHelper* result = (std.EqualityHelper*)self;
        return result;
    }

    /// <summary>
    /// Returns true only when both pointed-to ints hold the same value; the result is marshalled as
    /// a single byte.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreIntsEqual(std.EqualityHelper* self, int* _Left, int* _Right) {
        int equal;
        if (*_Left == *_Right) {
            equal = 1;
        } else {
            equal = 0;
        }
        bool result = equal != 0;
        return result;
    }

    /// <summary>
    /// Calls pho on the object, then hands its 40 bytes to delete only when bit 0 of flags is set.
    /// With flags 0, as DestroyVg passes, the storage stays with the caller. The original address
    /// is returned either way.
    /// </summary>
    internal static unsafe void* DestroyAndFree40(std.RawBlock* self, uint flags) {
        pho(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 40ul);
        }
        void* result = (void*)self;
        return result;
    }

    /// <summary>
    /// Passes self (viewed as std.vv), where and container to pjp, then returns self so that
    /// AssignWhereRange can hand back the cursor it was given.
    /// </summary>
    internal static unsafe std.RangeCursor* InitializeRange(std.RangeCursor* self, std.PointerNode* where, std.wb* container) {
        pjp((std.vv*)self, where, container);
        return self;
    }

    internal static unsafe std.RangeCursor* IdentityWp(std.RangeCursor* _Arg) {
        std.RangeCursor* result = _Arg;
        return result;
    }

    internal static unsafe void ConstructInPlace40(std.AllocatorBase* allocator, std.RawBlock* _Ptr, std.RawBlock* source) {
        pnf((std.RawBlock*)@new(40ul, (void*)_Ptr), IdentityVgAlt(source));
    }

    internal static unsafe std.PointerBlock* IdentityVp(std.PointerBlock* _Arg) {
        std.PointerBlock* result = _Arg;
        return result;
    }

    internal static unsafe std.PointerNode** GetPointerSlotAddress(std.PointerNode** _Val) {
        std.PointerNode** result = _Val;
        return result;
    }

    internal static unsafe std.PointerNode** IdentityPointerSlot(std.PointerNode** _Arg) {
        std.PointerNode** result = _Arg;
        return result;
    }

    /// <summary>
    /// Feeds exactly 4 bytes starting at _Keyval to pon, with _Val as the starting value. Because
    /// the int is read as raw bytes, the result follows the machine's byte order.
    /// </summary>
    internal static unsafe ulong HashBytesFnv(ulong _Val, int* _Keyval) {
        ulong result = pon(_Val, (byte*)_Keyval, 4ul);
        return result;
    }

    /// <summary>
    /// Writes the pointer held in *_New_val into *_Val and returns what *_Val held before; both
    /// slots are moved as 64-bit values. Example: with *_Val = A and *_New_val = B, *_Val ends as
    /// B, A is returned, and *_New_val still holds B.
    /// </summary>
    internal static unsafe std.PointerNode* ExchangePointer(std.PointerNode** _Val, void** _New_val) {
        std.PointerNode* result;
        std.PointerNode* old = (std.PointerNode*)*((long*)_Val);
        *((long*)_Val) = *((long*)_New_val);
        result = old;
        return result;
    }

    /// <summary>
    /// Converts an element count to bytes at 56 per element. The limit is the largest count whose
    /// product with 56 fits in a ulong, and a larger count reaches naq first. GetMaxElementCount
    /// returns the same limit. Example: 2 elements give 112 bytes.
    /// </summary>
    internal static ulong GetElementArrayByteSize(ulong _Count) {
        ulong result;
        if (_Count > 329406144173384850ul) {
            naq();
        }
        result = _Count * 56ul;
        return result;
    }

    internal static unsafe void AssignPointerSlot(std.PointerNode** _Obj, std.PointerNode** source) {
        *((long*)@new(8ul, (void*)GetPointerSlotAddress(_Obj))) = *((long*)GetPointerSlotRef(source));
    }

    /// <summary>
    /// Reads the float stored in the target's first 4 bytes; GetFloatPointer only reinterprets the
    /// address.
    /// </summary>
    internal static unsafe float GetFloatValue(std.ClearGuardTarget* self) {
        float result = *(GetFloatPointer(self));
        return result;
    }

    internal static unsafe std.PointerBlock* IdentityPointerBlock(std.PointerBlock* _Val) {
        std.PointerBlock* result = _Val;
        return result;
    }

    internal static unsafe std.PointerNode** GetPointerSlotRef(std.PointerNode** _Arg) {
        std.PointerNode** result = _Arg;
        return result;
    }

    /// <summary>
    /// Reads the guard's first 8 bytes as a target address and calls pob on that target only when
    /// the address is non-zero. A guard holding zero makes this a no-op.
    /// </summary>
    internal static unsafe void ClearGuardRelease(std.ClearGuardTarget._Clear_guard* self) {
        if (*((long*)self) != 0L) {
            pob((std.ClearGuardTarget*)*((long*)self));
        }
    }

    /// <summary>
    /// Stores the target's address in the guard's first 8 bytes, where ClearGuardRelease looks for
    /// it. Passing null makes a later release do nothing.
    /// </summary>
    internal static unsafe std.ClearGuardTarget._Clear_guard* SetClearGuardTarget(std.ClearGuardTarget._Clear_guard* self, std.ClearGuardTarget* _Target_) {
        *((long*)self) = (long)_Target_;
        return self;
    }

    /// <summary>
    /// Returns the negation of AreHandlesEqual: true when the first 64-bit fields of the two
    /// handles differ.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreHandlesNotEqual(std.HandleBase* self, std.HandleBase* _Right) {
        int notEqual;
        if (!AreHandlesEqual(self, _Right)) {
            notEqual = 1;
        } else {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    /// <summary>
    /// Two handles count as equal when their first 64-bit fields hold the same value; nothing those
    /// fields point to is compared.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreHandlesEqual(std.HandleBase* self, std.HandleBase* _Right) {
        int equal;
        if (*((long*)self) == *((long*)_Right)) {
            equal = 1;
        } else {
            equal = 0;
        }
        bool result = equal != 0;
        return result;
    }

    /// <summary>
    /// Reads the 64-bit address stored at the start of the handle and returns the position 16 bytes
    /// past it. Example: a stored 0x1000 gives 0x1010.
    /// </summary>
    internal static unsafe std.RawBlock* GetDataPointer(std.HandleBase* self) {
        std.RawBlock* result = (std.RawBlock*)(*((long*)self) + 16L);
        return result;
    }

    /// <summary>
    /// Calls pno on the block viewed as a handle, then returns the same block.
    /// </summary>
    internal static unsafe std.PointerBlock* PrepareVp(std.PointerBlock* self) {
        pno((std.HandleBase*)self);
        std.PointerBlock* result = self;
        return result;
    }

    /// <summary>
    /// Returns 16 bytes past the address held in the block's first field, by way of GetDataPointer.
    /// </summary>
    internal static unsafe std.RawBlock* GetVpDataPointer(std.PointerBlock* self) {
        std.RawBlock* result = GetDataPointer((std.HandleBase*)self);
        return result;
    }

    /// <summary>
    /// Returns the fixed element limit that GetElementArrayByteSize enforces; the allocator is not
    /// read.
    /// </summary>
    internal static unsafe ulong GetMaxElementCount(std.AllocatorBase* allocator) {
        ulong result = 329406144173384850ul;
        return result;
    }

    /// <summary>
    /// Same release as DeallocateElements: _Count * 56 bytes go to nbl.
    /// </summary>
    internal static unsafe void DeallocateElementsAlt(std.AllocatorBase* self, std.PointerNode* _Ptr, ulong _Count) {
        nbl((void*)_Ptr, _Count * 56ul);
    }

    internal static unsafe std.AllocatorBase* GetWhereRangeAllocator(std.WhereRange* self) {
        std.AllocatorBase* result = (std.AllocatorBase*)(CastToAllocatorAlt((std.AllocatorHandle*)self));
        return result;
    }

    internal static unsafe float* GetFloatPointer(std.ClearGuardTarget* self) {
        float* result = (float*)(CastToFloatPointerAlt((std.FloatHolder*)self));
        return result;
    }

    internal static unsafe std.AllocatorTraits* CastToAllocatorTraits(std.wf* self) {
        std.AllocatorTraits* result = (std.AllocatorTraits*)self;
        return result;
    }

    /// <summary>
    /// Returns the fixed slot limit that GetPointerArrayByteSize checks; the allocator is not read.
    /// </summary>
    internal static unsafe ulong GetMaxPointerCount(std.AllocatorTraits* allocator) {
        ulong result = 2305843009213693951ul;
        return result;
    }

    internal static unsafe std.AllocatorBase* CastToAllocatorAlt(std.AllocatorHandle* self) {
        std.AllocatorBase* result = (std.AllocatorBase*)self;
        return result;
    }

    internal static unsafe float* CastToFloatPointerAlt(std.FloatHolder* self) {
        float* result = (float*)self;
        return result;
    }

    internal static unsafe void NoOpWb(std.wb* self) {
    }

    internal static unsafe std.StringAllocator* IdentityPqAlt(std.StringAllocator* _Arg) {
        std.StringAllocator* result = _Arg;
        return result;
    }

    /// <summary>
    /// The allocator only passes through IdentityPqAlt, and that result is dropped. por then runs
    /// on self viewed as a StringBuffer, and self is returned.
    /// </summary>
    internal static unsafe std.VariantPair* ConstructOneThenVariadic(std.VariantPair* self, std._One_then_variadic_args_t tag, std.StringAllocator* _Val1) {
        IdentityPqAlt(_Val1);
        por((std.StringBuffer*)self);
        return self;
    }

    /// <summary>
    /// Returns self; _Al is never read and nothing is copied.
    /// </summary>
    internal static unsafe std.StringAllocator* CopyStringAllocator(std.StringAllocator* self, std.StringAllocator* _Al) {
        std.StringAllocator* result = self;
        return result;
    }

    internal static unsafe void NoOpIteratorBase(std._Iterator_base0* self, void* container) {
    }

    internal static unsafe std.StringAllocator* AllocatorSelf(std.StringAllocator* self) {
        return self;
    }

    /// <summary>
    /// Does the same as ConstructOneThenVariadic without an allocator argument: por runs on self
    /// viewed as a StringBuffer.
    /// </summary>
    internal static unsafe std.VariantPair* ConstructZeroThenVariadic(std.VariantPair* self, std._Zero_then_variadic_args_t tag) {
        AllocatorSelf((std.StringAllocator*)self);
        por((std.StringBuffer*)self);
        return self;
    }

    /// <summary>
    /// No size cap is reported, because the result is ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong GetMaxAllocationSize(std.StringAllocator* allocator) {
        ulong result = ulong.MaxValue;
        return result;
    }

    internal static unsafe std.StringAllocator* CastToPq(std.VariantPair* self) {
        std.StringAllocator* result = (std.StringAllocator*)self;
        return result;
    }

    internal static unsafe std.StringAllocator* GetContainerBase(std.ContainerBase* self) {
        std.StringAllocator* result = CastToPq((std.VariantPair*)self);
        return result;
    }

    /// <summary>
    /// At one byte per element the byte count equals _Count, and no overflow check happens here.
    /// </summary>
    internal static ulong GetAllocationSize2(ulong _Count) {
        ulong result;
        result = _Count;
        return result;
    }

    internal static unsafe sbyte* AllocateSbyteBuffer(std.StringAllocator* self, ulong _Count) {
        sbyte* result = (sbyte*)AllocateBytesChecked(GetAllocationSize2(_Count));
        return result;
    }

    /// <summary>
    /// Reads the count through the pointer as a 64-bit value and allocates that many bytes.
    /// </summary>
    internal static unsafe sbyte* AllocateFromCount(std.StringAllocator* _Al, ulong* _Count) {
        sbyte* result = AllocateSbyteBuffer(_Al, (ulong)(*((long*)_Count)));
        return result;
    }

    /// <summary>
    /// Raises *_Capacity by one only for the allocation, so the buffer gets one byte beyond the
    /// capacity, then restores the value. Example: capacity 15 allocates 16 bytes and leaves 15 in
    /// *_Capacity. DeallocateWithSlack frees capacity + 1 to match. For ulong.MaxValue the
    /// increment wraps to 0, so zero bytes are requested.
    /// </summary>
    internal static unsafe sbyte* AllocateWithGuard(std.StringAllocator* _Al, ulong* _Capacity) {
        *((long*)_Capacity) = *((long*)_Capacity) + 1L;
        sbyte* allocated = null;
        allocated = AllocateFromCount(_Al, _Capacity);
        *((long*)_Capacity) = *((long*)_Capacity) - 1L;
        sbyte* result = allocated;
        return result;
    }

    internal static unsafe sbyte** GetStringSlotRef(sbyte** _Val) {
        sbyte** result = _Val;
        return result;
    }

    internal static unsafe sbyte** IdentityStringSlot(sbyte** _Arg) {
        sbyte** result = _Arg;
        return result;
    }

    internal static unsafe void AssignStringPointerSlot(sbyte** _Obj, sbyte** source) {
        *((long*)@new(8ul, (void*)GetStringSlotRef(_Obj))) = *((long*)IdentityStringSlot(source));
    }

    /// <summary>
    /// memcpy copies _Count bytes from _First2 to _First1. The two regions must not overlap, and
    /// the destination is returned.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count) {
        memcpy((void*)_First1, (void*)_First2, _Count);
        sbyte* result = _First1;
        return result;
    }

    /// <summary>
    /// strlen counts bytes up to the first zero byte, not including it.
    /// </summary>
    internal static unsafe ulong GetCStringLength(sbyte* _First) {
        ulong result = strlen(_First);
        return result;
    }

    internal static unsafe sbyte* IdentityStringPointer(sbyte* _Ptr) {
        sbyte* result = _Ptr;
        return result;
    }

    /// <summary>
    /// Starts from the buffer's own address. When ppo returns true, the buffer's first 8 bytes are
    /// read as an address and that address is returned instead. GetStringBufferPointerAlt repeats
    /// this logic.
    /// </summary>
    internal static unsafe sbyte* GetStringBufferPointer(std.StringBuffer* self) {
        sbyte* pointer = (sbyte*)self;
        if (ppo(self)) {
            pointer = IdentityStringPointer((sbyte*)*((long*)self));
        }
        sbyte* result = pointer;
        return result;
    }

    internal static unsafe sbyte* GetStringPointer(std.ContainerBase* self) {
        sbyte* result = GetStringBufferPointer((std.StringBuffer*)self);
        return result;
    }

    internal static unsafe void NoOpBxtyRelease(std.StringBuffer.StringBufferBase* self) {
    }

    /// <summary>
    /// The call chain ends in NoOpBxtyRelease, which has an empty body, so nothing is released.
    /// ReleasePt forwards into this same path.
    /// </summary>
    internal static unsafe void ReleaseStringBuffer(std.StringBuffer* self) {
        NoOpBxtyRelease((std.StringBuffer.StringBufferBase*)self);
    }

    internal static unsafe void ReleasePt(std.VariantPair* self) {
        ReleaseStringBuffer((std.StringBuffer*)self);
    }

    internal static unsafe std.StringAllocator* CastToPqAlt(std.VariantPair* self) {
        std.StringAllocator* result = (std.StringAllocator*)self;
        return result;
    }

    internal static unsafe std.StringAllocator* GetContainerBaseAlt(std.ContainerBase* self) {
        std.StringAllocator* result = CastToPqAlt((std.VariantPair*)self);
        return result;
    }

    /// <summary>
    /// Hands exactly _Count bytes at _Ptr to nbl. The count must cover any slack added at
    /// allocation, which DeallocateWithSlack provides.
    /// </summary>
    internal static unsafe void DeallocateBytes(std.StringAllocator* self, sbyte* _Ptr, ulong _Count) {
        nbl((void*)_Ptr, _Count);
    }

    /// <summary>
    /// Frees capacity + 1 bytes, matching the extra byte that AllocateWithGuard requests. Example:
    /// capacity 15 frees 16 bytes.
    /// </summary>
    internal static unsafe void DeallocateWithSlack(std.StringAllocator* _Al, sbyte* _Old_ptr, ulong _Capacity) {
        DeallocateBytes(_Al, _Old_ptr, _Capacity + 1ul);
    }

    internal static unsafe void NoOpStringSlotRelease(sbyte** _Obj) {
    }

    internal static unsafe void ReleaseStringSlot(std.StringBuffer.StringBufferBase* self) {
        NoOpStringSlotRelease((sbyte**)self);
    }

    /// <summary>
    /// Copies one byte from *_Right into *_Left.
    /// </summary>
    internal static unsafe void AssignByte(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }

    /// <summary>
    /// Maps 97..122 to upper case by clearing bit 5 with c &amp; 95; every other value is cast to
    /// sbyte unchanged, truncating anything outside a byte. Example: 104 becomes 72, while 65 stays
    /// 65.
    /// </summary>
    internal static sbyte UpCase(int c) {
        sbyte result;
        if (c >= 97 && c <= 122) {
            result = (sbyte)(c & 95);
        } else {
            result = (sbyte)c;
        }
        return result;
    }

    /// <summary>
    /// The width is (Len + wcslen(In)) / 2 in unsigned division. In, a space and that width go to
    /// CompleteGaucheCar, which writes to Out. Example: Len 10 with a 4-char In gives width 7.
    /// </summary>
    internal static unsafe void Centre(char* In, int Len, char* Out) {
        CompleteGaucheCar(In, ' ', (int)((ulong)(Len + (long)wcslen(In)) / 2ul), Out);
    }

    /// <summary>
    /// Calls ppx with a final argument of 1. When it returns 0, a zero char is written into Mot's
    /// first slot so Mot reads as an empty wide string. The ppx result is returned unchanged.
    /// </summary>
    internal static unsafe int ExtraitMotCheck(int Num, char* S, char* Sep, char* Mot, int SizeMot) {
        int found = ppx(Num, S, Sep, Mot, SizeMot, 1);
        if (found == 0) {
            *((short*)Mot) = 0;
        }
        int result = found;
        return result;
    }

    /// <summary>
    /// Narrow form of ExtraitMotCheck: ppy does the work, and a 0 result leaves a single zero byte
    /// at the start of Mot.
    /// </summary>
    internal static unsafe int ExtraitMotCheckA(int Num, sbyte* S, sbyte* Sep, sbyte* Mot, int SizeMot) {
        int found = ppy(Num, S, Sep, Mot, SizeMot, 1);
        if (found == 0) {
            *(Mot) = 0;
        }
        int result = found;
        return result;
    }

    /// <summary>
    /// Same as ExtraitMotCheck except that the last argument to ppx is 0; a 0 result still empties
    /// Mot.
    /// </summary>
    internal static unsafe int ExtraitMotCheck2(int Num, char* S, char* Sep, char* Mot, int SizeMot) {
        int found = ppx(Num, S, Sep, Mot, SizeMot, 0);
        if (found == 0) {
            *((short*)Mot) = 0;
        }
        int result = found;
        return result;
    }

    /// <summary>
    /// Returns 1 whenever CarSearch gives any index other than -1, and 0 otherwise.
    /// </summary>
    internal static unsafe int CharIn([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char Car, char* Liste) {
        int result;
        if (CarSearch(Car, Liste) == -1) {
            result = 0;
        } else {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Byte form of CharIn: it returns 1 unless CarSearchA gives -1.
    /// </summary>
    internal static unsafe int CharInA(sbyte Car, sbyte* Liste) {
        int result;
        if (CarSearchA(Car, Liste) == -1) {
            result = 0;
        } else {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Swaps two bytes through a temporary; passing the same pointer twice leaves the byte
    /// unchanged.
    /// </summary>
    internal static unsafe void CharSwap(sbyte* first, sbyte* second) {
        sbyte temp = *(first);
        *(first) = *(second);
        *(second) = temp;
    }

    /// <summary>
    /// Walks the zero-terminated string with CharNextA and returns the first position whose byte
    /// equals ch, or null at the terminator. Because the loop stops before the terminator,
    /// searching for 0 always gives null.
    /// </summary>
    internal static unsafe sbyte* lstrchr(sbyte* str, sbyte ch) {
        while (*(str) != 0) {
            if (ch == *(str)) {
                return str;
            }
            str = CharNextA(str);
        }
        return null;
    }

    /// <summary>
    /// *PosCar is set to -1 first, so a miss leaves -1. On a hit it receives the byte distance from
    /// Chaine to the pointer that strchr returned; a pointer 2 bytes in stores 2. The return value
    /// is 1 when found and 0 otherwise.
    /// </summary>
    internal static unsafe int PosChr(int* PosCar, sbyte* Chaine, sbyte CarSearch) {
        *(PosCar) = -1;
        sbyte* found = strchr(Chaine, CarSearch);
        if (found != null) {
            *(PosCar) = (int)((nint)found - (nint)Chaine);
        }
        int result;
        if (*(PosCar) != -1) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Wide form of PosChr: the byte distance from wcschr is shifted right by one because each char
    /// takes 2 bytes. Example: a match 6 bytes past Chaine stores 3.
    /// </summary>
    internal static unsafe int PosChrW(int* PosCar, char* Chaine, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char CarSearch) {
        *(PosCar) = -1;
        char* found = wcschr(Chaine, CarSearch);
        if (found != null) {
            *(PosCar) = (int)((nint)found - (nint)Chaine >> 1);
        }
        int result;
        if (*(PosCar) != -1) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Forwards to sxm with the same arguments and returns its pointer unchanged.
    /// </summary>
    internal static unsafe sbyte* strchr(sbyte* _String, int _Ch) {
        sbyte* result = sxm(_String, _Ch);

        return result;
    }

    /// <summary>
    /// True for any byte isalnum accepts, and also for 43 and 47; false for everything else.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsAlnumOrPlusSlash(byte c) {
        int matches;
        if (isalnum(c) == 0 && c != 43 && c != 47) {
            matches = 0;
        } else {
            matches = 1;
        }
        bool result = matches != 0;
        return result;
    }

    /// <summary>
    /// memchr scans the first _Count bytes for the byte *_Ch and returns null when that byte is
    /// absent.
    /// </summary>
    internal static unsafe sbyte* FindByteInBuffer(sbyte* _First, ulong _Count, sbyte* _Ch) {
        sbyte* result = (sbyte*)memchr((void*)_First, *((sbyte*)_Ch), _Count);
        return result;
    }

    /// <summary>
    /// Searches from _First up to _Last for the byte _Val; the value is reinterpreted as unsigned
    /// before the search.
    /// </summary>
    internal static unsafe sbyte* FindByteInRange(sbyte* _First, sbyte* _Last, sbyte _Val) {
        sbyte* result = (sbyte*)__std_find_trivial_1((void*)_First, (void*)_Last, (byte)_Val);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ReturnFalse() {
        bool result = false;
        return result;
    }

    internal static unsafe std.StringAllocator* IdentityPq(std.StringAllocator* _Arg) {
        std.StringAllocator* result = _Arg;
        return result;
    }

    internal static unsafe std.StringBuffer* IdentityPs(std.StringBuffer* _Val) {
        std.StringBuffer* result = _Val;
        return result;
    }

    /// <summary>
    /// Reinterprets both pointers as _Container_base0 and calls the overload that takes that type.
    /// </summary>
    internal static unsafe void SwapContainerBase(std.ContainerBase* self, std.ContainerBase* _Right) {
        SwapContainerBase((std._Container_base0*)self, (std._Container_base0*)_Right);
    }

    internal static unsafe sbyte** IdentitySbyteSlot(sbyte** _Arg) {
        sbyte** result = _Arg;
        return result;
    }

    internal static unsafe void AssignStringSlot(sbyte** _Obj, sbyte** source) {
        *((long*)@new(8ul, (void*)GetStringSlotRef(_Obj))) = *((long*)IdentitySbyteSlot(source));
    }

    internal static unsafe sbyte* GetStringBufferPointerAlt(std.StringBuffer* self) {
        sbyte* pointer = (sbyte*)self;
        if (ppo(self)) {
            pointer = IdentityStringPointer((sbyte*)*((long*)self));
        }
        sbyte* result = pointer;
        return result;
    }

    /// <summary>
    /// Hands the byte to pra and returns self so calls can be chained.
    /// </summary>
    internal static unsafe std.ContainerBase* AppendByteToString(std.ContainerBase* self, sbyte _Ch) {
        pra(self, _Ch);
        std.ContainerBase* result = self;
        return result;
    }

    internal static unsafe void NoOpStringRelease(std.StringBuffer* self) {
    }

    /// <summary>
    /// Placement form that returns _Where unchanged; no memory is obtained, and neither size nor
    /// tag is read.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, bw.__clr_placement_new_t tag) {
        void* result = _Where;
        return result;
    }

    /// <summary>
    /// Converts the char count into bytes at 2 per char for memcpy. Example: 5 chars copy 10 bytes.
    /// </summary>
    internal static unsafe char* wmemcpy(char* _S1, char* _S2, ulong _N) {
        char* result = (char*)memcpy((void*)_S1, (void*)_S2, _N * 2ul);
        return result;
    }

    /// <summary>
    /// Each ReturnFirst method from ReturnFirstXk through ReturnFirstZc returns self untouched and
    /// never reads value.
    /// </summary>
    internal static unsafe ATL.XkHolder* ReturnFirstXk(ATL.XkHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XmHolder* ReturnFirstXm(ATL.XmHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XoHolder* ReturnFirstXo(ATL.XoHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XqHolder* ReturnFirstXq(ATL.XqHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XsHolder* ReturnFirstXs(ATL.XsHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XuHolder* ReturnFirstXu(ATL.XuHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XwHolder* ReturnFirstXw(ATL.XwHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.XyHolder* ReturnFirstXy(ATL.XyHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YaHolder* ReturnFirstYa(ATL.YaHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YcHolder* ReturnFirstYc(ATL.YcHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YeHolder* ReturnFirstYe(ATL.YeHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YgHolder* ReturnFirstYg(ATL.YgHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YiHolder* ReturnFirstYi(ATL.YiHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YkHolder* ReturnFirstYk(ATL.YkHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YmHolder* ReturnFirstYm(ATL.YmHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YoHolder* ReturnFirstYo(ATL.YoHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YqHolder* ReturnFirstYq(ATL.YqHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YsHolder* ReturnFirstYs(ATL.YsHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YuHolder* ReturnFirstYu(ATL.YuHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YwHolder* ReturnFirstYw(ATL.YwHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.YyHolder* ReturnFirstYy(ATL.YyHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.ZaHolder* ReturnFirstZa(ATL.ZaHolder* self, char* value) {
        return self;
    }

    internal static unsafe ATL.ZcHolder* ReturnFirstZc(ATL.ZcHolder* self, char* value) {
        return self;
    }

    /// <summary>
    /// Passes the 64-bit value at the start of lp to pyg on self, then returns self for chained
    /// assignment. CopyAssignZf does the same through oox.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.ZeHolder* CopyAssignZe(ATL.ZeHolder* self, ATL.ZeHolder* lp) {
        pyg((ATL.CopyTargetAjg*)self, *((long*)lp));
        return self;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.ZfHolder* CopyAssignZf(ATL.ZfHolder* self, ATL.ZfHolder* lp) {
        oox((ATL.CopyTarget*)self, *((long*)lp));
        return self;
    }

    /// <summary>
    /// Overwrites self's first field with a new copy of src from CopyComBstr. If oid is false for
    /// src but true for self after the copy, nhs is called with a fixed error code. self is
    /// returned in every other case.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.ComBstrString* AssignComBstr(ATL.ComBstrString* self, ATL.ComBstrString* src) {
        *((long*)self) = (long)CopyComBstr(src);
        if (!oid(src) && oid(self)) {
            nhs(-2147024882);
        }
        ATL.ComBstrString* result = self;
        return result;
    }

    /// <summary>
    /// Three cases. If oid is true the result is null. If the stored pointer is non-null,
    /// SysAllocStringByteLen copies SysStringByteLen bytes from it, so embedded zeros are kept. If
    /// the stored pointer is null, an empty string is allocated with length 0.
    /// </summary>
    internal static unsafe char* CopyComBstr(ATL.ComBstrString* self) {
        char* result;
        if (oid(self)) {
            result = null;
        } else if (*((long*)self) != 0L) {
            result = SysAllocStringByteLen((sbyte*)*((long*)self), SysStringByteLen((char*)*((long*)self)));
        } else {
            result = SysAllocStringByteLen(null, 0u);
        }
        return result;
    }

    /// <summary>
    /// Clears the variant's leading 16-bit type field to 0 before self and varSrc go to pus, then
    /// returns self.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComVariant* AssignComVariant(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
        *((short*)self) = 0;
        pus(self, (tagVARIANT*)varSrc);
        return self;
    }

    /// <summary>
    /// VariantCopy clears the destination's current contents before copying pSrc into it, and its
    /// HRESULT is returned unchanged.
    /// </summary>
    internal static unsafe int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc) {
        int result = VariantCopy((tagVARIANT*)self, pSrc);
        return result;
    }

    /// <summary>
    /// Stores the manager's address in the first 8 bytes of self.
    /// </summary>
    internal static unsafe void SetNilStringManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr) {
        *((long*)self) = (long)pMgr;
    }

    /// <summary>
    /// Copies the single 64-bit span value and returns self.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span) {
        *((long*)self) = *((long*)span);
        return self;
    }

    /// <summary>
    /// Returns the first 8 bytes of the list, read as an address. GetRuntimeClass and
    /// GetDynLinkLibrary reinterpret this value.
    /// </summary>
    internal static unsafe void* GetSimpleListHead(CSimpleList* self) {
        void* result = (void*)*((long*)self);
        return result;
    }

    /// <summary>
    /// Returns self; nothing from dcSrc is copied.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* self, CDumpContext* dcSrc) {
        return self;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReturnReleaseFactories(ATL.CAtlReleaseManagedClassFactories* self) {
        return self;
    }

    internal static unsafe ATL.IAtlStringMgr* CastToStringMgr(ATL.CAtlStringMgr* self) {
        ATL.IAtlStringMgr* result = (ATL.IAtlStringMgr*)self;
        return result;
    }

    /// <summary>
    /// pvr runs on every call, and the initializer itself is returned unchanged.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitializeStringMgrStatics(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        pvr();
        return self;
    }

    internal static unsafe void* GetStringMgrInitializerPointer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        void* result = (void*)self;
        return result;
    }

    /// <summary>
    /// Delegates to CopyAec with both handles reinterpreted, then returns self.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CopyableHandle* CopyAak(CopyableHandle* self, CopyableHandle* cp) {
        CopyAec((CopyableElement*)self, (CopyableElement*)cp);
        return self;
    }

    /// <summary>
    /// The CRT routine __ExceptionPtrDestroy receives self's address.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* self) {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// The bad_variant_access, bad_cast, bad_weak_ptr and runtime_error destroyers each end in nao
    /// on the exception base. range_error and ios_base.failure reach it through the runtime_error
    /// chain.
    /// </summary>
    internal static unsafe void DestroyBadVariantAccess(std.bad_variant_access* self) {
        nao((std.exception*)self);
    }

    internal static unsafe void DestroyBadCast(std.bad_cast* self) {
        nao((std.exception*)self);
    }

    /// <summary>
    /// Copies only the first 64-bit field from _Right and returns self.
    /// </summary>
    internal static unsafe std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* self, std._Iterator_base12* _Right) {
        *((long*)self) = *((long*)_Right);
        std._Iterator_base12* result = self;
        return result;
    }

    internal static unsafe void DestroyBadWeakPtr(std.bad_weak_ptr* self) {
        nao((std.exception*)self);
    }

    internal static unsafe void DestroyRuntimeError(std.runtime_error* self) {
        nao((std.exception*)self);
    }

    internal static unsafe void DestroyRangeError(std.range_error* self) {
        DestroyRuntimeError((std.runtime_error*)self);
    }

    internal static unsafe void DestroySystemErrorBase(std._System_error* self) {
        DestroyRuntimeError((std.runtime_error*)self);
    }

    internal static unsafe void DestroySystemError(std.system_error* self) {
        DestroySystemErrorBase((std._System_error*)self);
    }

    internal static unsafe void DestroyIosFailure(std.ios_base.failure* self) {
        DestroySystemError((std.system_error*)self);
    }

    /// <summary>
    /// Allocates wcslen + 1 chars with calloc and calls qku when calloc returns null. wmemcpy then
    /// copies the text together with its terminator. Example: a 3-char string allocates 4 chars and
    /// copies 8 bytes.
    /// </summary>
    internal static unsafe char* DuplicateWideString(char* _Ptr) {
        char* copy;
        ulong length = wcslen(_Ptr) + 1ul;
        copy = (char*)calloc(length, 2ul);
        if (copy == null) {
            qku();
        }
        wmemcpy(copy, _Ptr, length);
        char* result = copy;
        return result;
    }

    /// <summary>
    /// The test MaxValue - tLeft &lt; tRight detects a sum that would wrap, without computing it.
    /// In that case the HRESULT from 534 is returned and *ptResult is untouched. Otherwise the sum
    /// is stored and 0 is returned. Example: tLeft = MaxValue - 1 with tRight = 2 fails.
    /// </summary>
    internal static unsafe int AddUnsigned64Checked(ulong* ptResult, ulong tLeft, ulong tRight) {
        int result;
        if (ulong.MaxValue - tLeft < tRight) {
            result = HRESULT_FROM_WIN32(534u);
        } else {
            *((long*)ptResult) = (long)(tLeft + tRight);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Uses the same test as AddUnsigned64Checked, compared against int.MaxValue, and writes
    /// *ptResult only on success.
    /// </summary>
    internal static unsafe int AddInt32Checked(int* ptResult, int tLeft, int tRight) {
        int result;
        if (int.MaxValue - tLeft < tRight) {
            result = HRESULT_FROM_WIN32(534u);
        } else {
            *(ptResult) = tLeft + tRight;
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Because + binds tighter than &amp;, this computes (n + nAlign - 1) with the low bits masked
    /// off. It rounds up only when nAlign is a power of two. Example: n 13 with nAlign 8 gives 20
    /// &amp; ~7 = 16.
    /// </summary>
    internal static int AlignUp(int n, uint nAlign) {
        int result = n + ((int)nAlign - 1) & ~((int)nAlign - 1);
        return result;
    }

    /// <summary>
    /// Unsigned 32-bit form of the checked add: on overflow it returns the HRESULT from 534, and
    /// otherwise it stores the sum and returns 0.
    /// </summary>
    internal static unsafe int AddUnsigned32Checked(uint* ptResult, uint tLeft, uint tRight) {
        int result;
        if (uint.MaxValue - tLeft < tRight) {
            result = HRESULT_FROM_WIN32(534u);
        } else {
            *((int*)ptResult) = (int)(tLeft + tRight);
            result = 0;
        }
        return result;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass(RuntimeClassHolder* self) {
        CRuntimeClass* result = (CRuntimeClass*)GetSimpleListHead((CSimpleList*)self);
        return result;
    }

    internal static unsafe CDynLinkLibrary* GetDynLinkLibrary(DynLinkHolder* self) {
        CDynLinkLibrary* result = (CDynLinkLibrary*)GetSimpleListHead((CSimpleList*)self);
        return result;
    }

    internal static unsafe void ReleaseAdw(ATL.AdwHandle* self) {
        pyc(self);
    }

    internal static unsafe void ReleaseAec(CopyableElement* self) {
        pyk(self);
    }

    /// <summary>
    /// Copies the first 64-bit field of cp into self, then runs pyj on self, and returns self.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CopyableElement* CopyAec(CopyableElement* self, CopyableElement* cp) {
        *((long*)self) = (long)*((long*)cp);
        pyj(self);
        return self;
    }

    internal static unsafe std.AllocatorNc* ReturnFirstNc(std.AllocatorNc* self, std.AllocatorNc* _Al) {
        std.AllocatorNc* result = self;
        return result;
    }

    /// <summary>
    /// qgs is applied to str2, and its result goes with str1 to qgu; the strings count as equal
    /// only when qgu returns 0.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreStringsEqual(ATL.StringView* str1, ATL.StringView* str2) {
        int equal;
        if (qgu(str1, qgs((ATL.StringSource*)str2)) == 0) {
            equal = 1;
        } else {
            equal = 0;
        }
        bool result = equal != 0;
        return result;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CopyTarget* CopyAssignOm(ATL.CopyTarget* self, ATL.CopyTarget* lp) {
        oow((ATL.CopyTargetBase*)self, *((long*)lp));
        return self;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.AllocatorNc* IdentityNc(std.AllocatorNc* self, std.AllocatorNc* other) {
        return self;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.StringAllocator* ReturnSecondArg(std.StringAllocator* self, std.StringAllocator* other) {
        return self;
    }

    /// <summary>
    /// Runs qgw on the store viewed as a StringView.
    /// </summary>
    internal static unsafe void ReleaseMailStore(StoreMail* self) {
        qgw((ATL.StringView*)self);
    }

    /// <summary>
    /// _localtime64 converts the time into a tm held in CRT storage, so a later call may overwrite
    /// the returned fields.
    /// </summary>
    internal static unsafe tm* GetLocalTime(long* _Time) {
        tm* result = _localtime64(_Time);
        return result;
    }

    /// <summary>
    /// _time64 returns the current time and also stores it in *_Time when that pointer is non-null.
    /// </summary>
    internal static unsafe long GetCurrentTime642(long* _Time) {
        long result = _time64(_Time);
        return result;
    }

    /// <summary>
    /// Placement delete counterpart with an empty body; nothing is freed.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* where, y.__clr_placement_new_t tag) {
    }

    internal static unsafe void* PlacementNew(ulong size, void* _Where, y.__clr_placement_new_t tag) {
        void* result = _Where;
        return result;
    }

    /// <summary>
    /// Returns without copying when n is 0, when src equals dest, or when either pointer is null.
    /// Otherwise memmove copies n bytes, which is correct even for overlapping ranges. Source comes
    /// first here, unlike memmove's destination-first order.
    /// </summary>
    internal static unsafe void mem_copy(sbyte* src, ulong n, sbyte* dest) {
        if ((n == 0ul) || (src == dest) || (src == null) || (dest == null)) {
            return;
        }
        memmove((void*)dest, (void*)src, n);
    }

    /// <summary>
    /// Starts at 32 and doubles until the capacity is at least *aSize. It gets the buffer from qgk
    /// and writes the chosen capacity back into *aSize. Examples: 100 becomes 128, 20 becomes 32,
    /// and 32 stays 32.
    /// </summary>
    internal static unsafe sbyte* AllocateRoundedCapacity(ulong* aSize) {
        ulong capacity = 32ul;
        while (capacity < (ulong)(*((long*)aSize))) {
            capacity = capacity << 1;
        }

        sbyte* result;
        sbyte* buffer = (sbyte*)qgk(capacity);
        *((long*)aSize) = (long)capacity;
        result = buffer;
        return result;
    }

    /// <summary>
    /// Calls pzh, then frees the 24 bytes only when bit 0 of flags is set, and returns the original
    /// address.
    /// </summary>
    internal static unsafe void* FreeStringRep(DwStringRep* self, uint flags) {
        pzh(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 24ul);
        }
        void* result = (void*)self;
        return result;
    }

    internal static unsafe void ReleaseStringRep(DwStringRep* self) {
    }

    /// <summary>
    /// AssignString, AssignCString and AssignChar all forward to pzz overloads; AssignChar passes a
    /// count of 1 with the character.
    /// </summary>
    internal static unsafe DwString* AssignString(DwString* self, DwString* aStr) {
        DwString* result = pzz(self, aStr);
        return result;
    }

    internal static unsafe DwString* AssignCString(DwString* self, sbyte* aCstr) {
        DwString* result = pzz(self, aCstr);
        return result;
    }

    internal static unsafe DwString* AssignChar(DwString* self, sbyte aChar) {
        DwString* result = pzz(self, 1ul, aChar);
        return result;
    }

    /// <summary>
    /// Returns a fixed maximum length one below ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong GetMaxSize(DwString* self) {
        ulong result = 0xfffffffffffffffeul;
        return result;
    }

    /// <summary>
    /// Forwards to pzq with a fill byte of 0 for any added positions.
    /// </summary>
    internal static unsafe void ResizeString(DwString* self, ulong aLen) {
        pzq(self, aLen, (sbyte)0);
    }

    internal static unsafe sbyte* GetCharAt(DwString* self, ulong aPos) {
        sbyte* result = pzw(self, aPos);
        return result;
    }

    internal static unsafe sbyte* GetCharAtConst(DwString* self, ulong aPos) {
        sbyte* result = sxo(self, aPos);
        return result;
    }

    /// <summary>
    /// The Append methods forward to pzy overloads and return its result; AppendChar passes a count
    /// of 1.
    /// </summary>
    internal static unsafe DwString* AppendString(DwString* self, DwString* aStr) {
        DwString* result = pzy(self, aStr);
        return result;
    }

    internal static unsafe DwString* AppendCString(DwString* self, sbyte* aCstr) {
        DwString* result = pzy(self, aCstr);
        return result;
    }

    internal static unsafe DwString* AppendChar(DwString* self, sbyte aChar) {
        DwString* result = pzy(self, 1ul, aChar);
        return result;
    }

    /// <summary>
    /// Calls qba with a replaced length of 0 at aPos1, so no existing characters are covered, and
    /// returns self.
    /// </summary>
    internal static unsafe DwString* ReplaceWithBuffer(DwString* self, ulong aPos1, sbyte* aBuf, ulong aLen2) {
        qba(self, aPos1, 0ul, aBuf, aLen2);
        DwString* result = self;
        return result;
    }

    /// <summary>
    /// A null aCstr is treated as length 0. Otherwise strlen supplies the byte count, and qba
    /// replaces zero characters at aPos1.
    /// </summary>
    internal static unsafe DwString* ReplaceWithCString(DwString* self, ulong aPos1, sbyte* aCstr) {
        ulong length;
        if (aCstr != null) {
            length = strlen(aCstr);
        } else {
            length = 0ul;
        }

        DwString* result;
        ulong aLen2 = length;
        qba(self, aPos1, 0ul, aCstr, aLen2);
        result = self;
        return result;
    }

    /// <summary>
    /// Passes aLen2 copies of aChar to qba at aPos1 with a replaced length of 0.
    /// </summary>
    internal static unsafe DwString* ReplaceWithCharRun(DwString* self, ulong aPos1, ulong aLen2, sbyte aChar) {
        qba(self, aPos1, 0ul, aLen2, aChar);
        DwString* result = self;
        return result;
    }

    /// <summary>
    /// The general form of the Replace methods: aLen1 characters from aPos1 are handed to qba along
    /// with aLen2 bytes from aBuf, and self is returned.
    /// </summary>
    internal static unsafe DwString* ReplaceRangeWithBuffer(DwString* self, ulong aPos1, ulong aLen1, sbyte* aBuf, ulong aLen2) {
        qba(self, aPos1, aLen1, aBuf, aLen2);
        DwString* result = self;
        return result;
    }
}
