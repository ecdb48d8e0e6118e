/*
 * Helpers for native-style code: COM interface-pointer holders, bounds-checked memory copies, CRT
 * file-handle and directory wrappers, string and hex utilities, prime-based hash-table sizing, and
 * the plumbing of a node-based container with iterators and allocator handles. The holder helpers
 * keep a raw pointer in a holder's first 8 bytes. Each helper calls a companion routine either
 * before the overwrite (Attach, so the routine sees the old pointer) or after it (Assign, so it
 * sees the new one). The file wrappers return raw CRT results, while their Check variants collapse
 * those results to 1 for success and 0 for failure. Drive numbers are zero-based here and
 * converted to the CRT's one-based numbering. Many methods return their first argument so that
 * calls can be chained.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Writes the interface pointer over the holder's first 8 bytes and only then calls mva, so mva
    /// operates on the new value. Nothing is called with the previous pointer before it is
    /// replaced. Returns the holder for chaining.
    /// </summary>
    internal static unsafe ko* AssignSmtpO4(ko* self, VELNERALib.IVELNERAO4* pInterface)
    {
        *(long*)self = (long)pInterface;
        mva(self);
        return self;
    }

    internal static unsafe _GUID* GetSmtpO4Guid()
    {
        _GUID* result = otz();
        return result;
    }

    /// <summary>
    /// Calls nxa while the holder still contains its old pointer, then stores the new pointer
    /// without calling anything on it. This is the opposite order to AssignSmtpO3, which calls otm
    /// after the store.
    /// </summary>
    internal static unsafe void AttachSmtpO3(qp* self, VELNERALib.IVELNERAO3* pInterface)
    {
        nxa(self);
        *(long*)self = (long)pInterface;
    }

    /// <summary>
    /// Store-then-call order: otm runs with the holder already containing pInterface. The holder is
    /// returned.
    /// </summary>
    internal static unsafe qp* AssignSmtpO3(qp* self, VELNERALib.IVELNERAO3* pInterface)
    {
        *(long*)self = (long)pInterface;
        otm(self);
        return self;
    }

    internal static unsafe _GUID* GetSmtpO3Guid()
    {
        _GUID* result = oua();
        return result;
    }

    /// <summary>
    /// Same ordering as AttachSmtpO3: oto sees the previous pointer, and the new one is written
    /// afterwards.
    /// </summary>
    internal static unsafe void AttachMsgPart(lo* self, VELNERALib.INRSMTPMsgPartXO* pInterface)
    {
        oto(self);
        *(long*)self = (long)pInterface;
    }

    /// <summary>
    /// Stores first, then calls otn with the updated holder.
    /// </summary>
    internal static unsafe lo* AssignMsgPart(lo* self, VELNERALib.INRSMTPMsgPartXO* pInterface)
    {
        *(long*)self = (long)pInterface;
        otn(self);
        return self;
    }

    internal static unsafe _GUID* GetMsgPartGuid()
    {
        _GUID* result = oub();
        return result;
    }

    /// <summary>
    /// Returns nothing and routes MemMoveSafe's code (0, 22 or 34) to AfxCrtErrorCheck, which
    /// decides how a nonzero code is reported.
    /// </summary>
    internal static unsafe void CheckedMemMove(void* _S1, ulong _S1max, void* _S2, ulong _N)
    {
        AfxCrtErrorCheck(MemMoveSafe(_S1, _S1max, _S2, _N));
    }

    /// <summary>
    /// Intentionally empty counterpart of PlacementNew: the storage came from the caller's _Where,
    /// so there is nothing to free here.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place, aa.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Thin pass-through to _time64, which also writes the time through _Time when that pointer is
    /// non-null.
    /// </summary>
    internal static unsafe long Time64(long* _Time)
    {
        long result = _time64(_Time);
        return result;
    }

    /// <summary>
    /// Converts a null-terminated wide string into lpa using code page acp; nChars is the capacity
    /// of lpa in bytes. Returns null if either buffer is null or the conversion fails.
    /// </summary>
    internal static unsafe sbyte* AtlW2AHelper(sbyte* lpa, char* lpw, int nChars, uint acp)
    {
        sbyte* result;
        if (lpa == null || lpw == null)
        {
            result = null;
        }
        else
        {
            *lpa = 0;
            // A source length of -1 makes the API stop at, and also copy, the wide string's
            // terminating null, so a successful result is null-terminated.
            int converted = WideCharToMultiByte(acp, 0u, lpw, -1, lpa, nChars, null, null);
            // A zero count means failure, for example when the converted text does not fit in
            // nChars bytes.
            if (converted == 0)
            {
                result = null;
            }
            else
            {
                result = lpa;
            }
        }
        return result;
    }

    /// <summary>
    /// Placement form: size and tag are ignored and the caller-supplied address is returned
    /// unchanged.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, aa.__clr_placement_new_t tag)
    {
        void* result = _Where;
        return result;
    }

    /// <summary>
    /// Returns 0 on success, or the errno value it sets: 22 (EINVAL) for a null pointer, 34
    /// (ERANGE) when the destination is too small. For example, _DestinationSize 8 with _SourceSize
    /// 10 copies nothing and returns 34.
    /// </summary>
    internal static unsafe int MemMoveSafe(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        // The zero-length test comes first, so a zero-byte move succeeds even when both pointers
        // are null.
        if (_SourceSize == 0ul)
        {
            return 0;
        }
        if (_Destination == null || _Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        // memmove handles overlapping source and destination regions.
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    /// <summary>
    /// Same result codes as MemMoveSafe. Unlike MemMoveSafe, a null source or an undersized
    /// destination zero-fills the whole destination before reporting the error.
    /// </summary>
    internal static unsafe int MemCpySafe(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        if (_SourceSize == 0ul)
        {
            return 0;
        }
        // A null destination is reported without writing anything, because there is nowhere to
        // zero-fill.
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null || _DestinationSize < _SourceSize)
        {
            // Clears all _DestinationSize bytes, not just _SourceSize. For example, destination
            // size 4 with source size 6 zeroes 4 bytes and returns 34.
            memset(_Destination, 0, _DestinationSize);
            int error = _Source == null ? 22 : 34;
            *_errno() = error;
            _invalid_parameter_noinfo();
            return error;
        }
        // memcpy assumes the two regions do not overlap; overlapping regions need MemMoveSafe.
        memcpy(_Destination, _Source, _SourceSize);
        return 0;
    }

    internal static unsafe void PrintParameterDebugInfo(DwParameter* self, std.fl* aStrm, int aDepth)
    {
    }

    internal static unsafe void PrintParameterDebugInfo(DwParameter* self, std.fl* aStrm)
    {
    }

    internal static unsafe void CheckParameterInvariants(DwParameter* self)
    {
    }

    /// <summary>
    /// Hands oxk the two values that qag and pzo derive from aStr, with the second narrowed to int,
    /// and returns oxk's result unchanged.
    /// </summary>
    internal static unsafe int SendSmtpData(DwSmtpClient* self, DwString* aStr)
    {
        int result = oxk(self, qag(aStr), (int)pzo(aStr));
        return result;
    }

    internal static unsafe void delete(void* pointer, void* place, ai.__clr_placement_new_t tag)
    {
    }

    internal static unsafe void* PlacementNew(ulong size, void* _Where, ai.__clr_placement_new_t tag)
    {
        void* result = _Where;
        return result;
    }

    /// <summary>
    /// This and the following reserved string and short accessors all return 0 without reading
    /// newVal or writing through pVal. A caller's output variable keeps whatever it held before the
    /// call.
    /// </summary>
    internal static unsafe int GetReservedString1(CVELNERAO4* self, char** pVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int PutReservedString1(CVELNERAO4* self, char* newVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int GetReservedString2(CVELNERAO4* self, char** pVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int PutReservedString2(CVELNERAO4* self, char* newVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int GetReservedString3(CVELNERAO4* self, char** pVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int PutReservedString3(CVELNERAO4* self, char* newVal)
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// Like the string variants, *pVal is left untouched while 0 is returned.
    /// </summary>
    internal static unsafe int GetReservedShort(CVELNERAO4* self, short* pVal)
    {
        int result = 0;
        return result;
    }

    internal static unsafe int PutReservedShort(CVELNERAO4* self, short newVal)
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// pszDest is never examined; only the counts are checked. A cchDest of 0, or one larger than
    /// cchMax, yields a negative failure HRESULT. For example, cchDest equal to cchMax passes and
    /// returns 0.
    /// </summary>
    internal static unsafe int ValidateDestSize(char* pszDest, ulong cchDest, ulong cchMax)
    {
        int hr = 0;
        if (cchDest == 0ul || cchDest > cchMax)
        {
            hr = -2147024809;
        }
        int result = hr;
        return result;
    }

    /// <summary>
    /// Puts a null pointer in the holder's first 8 bytes so later release calls have nothing stale
    /// to act on.
    /// </summary>
    internal static unsafe ui* InitCreateErrorInfoPtr(ui* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal static unsafe uj* InitErrorInfoPtr(uj* self)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Passes the current pointer to oyr before nulling the slot, then exposes the slot's address.
    /// This suits out-parameter calls that write a fresh pointer into it.
    /// </summary>
    internal static unsafe IErrorInfo** ErrorInfoAddressOf(uj* self)
    {
        oyr(self);
        *(long*)self = 0L;
        IErrorInfo** result = (IErrorInfo**)self;
        return result;
    }

    /// <summary>
    /// Returns the stored pointer as is; the holder keeps it, and no release happens.
    /// </summary>
    internal static unsafe IErrorInfo* GetErrorInfoPtr(uj* self)
    {
        IErrorInfo* result = (IErrorInfo*)*(long*)self;
        return result;
    }

    internal static unsafe void ReleaseErrorInfoPtr(uj* self)
    {
        oyr(self);
    }

    /// <summary>
    /// Dereference accessor: a null holder does not return null but goes to _com_issue_error with a
    /// failure HRESULT, which raises a COM error.
    /// </summary>
    internal static unsafe ICreateErrorInfo* CreateErrorInfoArrow(ui* self)
    {
        ICreateErrorInfo* result = default;
        if (*(long*)self != 0L)
        {
            result = (ICreateErrorInfo*)*(long*)self;
        }
        else
        {
            _com_issue_error(-2147467261);
        }
        return result;
    }

    /// <summary>
    /// Same release-then-null-then-expose sequence as ErrorInfoAddressOf, using oys for this holder
    /// type.
    /// </summary>
    internal static unsafe ICreateErrorInfo** CreateErrorInfoAddressOf(ui* self)
    {
        oys(self);
        *(long*)self = 0L;
        ICreateErrorInfo** result = (ICreateErrorInfo**)self;
        return result;
    }

    internal static unsafe void ReleaseCreateErrorInfoPtr(ui* self)
    {
        oys(self);
    }

    internal static unsafe std.lr* AssignWString(std.lr* self, char* _Ptr)
    {
        // Passes the raw pointer together with a count computed by nbb from nbc of that same
        // pointer.
        std.lr* result = myy(self, _Ptr, nbb(nbc(_Ptr)));
        return result;
    }

    /// <summary>
    /// Wide-character Win32 call; it returns nDefault when the key is not found in the section.
    /// </summary>
    internal static unsafe uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        uint result = GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
        return result;
    }

    internal static unsafe char* GetGenericNotImplementedMessage()
    {
        // Returns the static pointer itself, so every call yields the same address.
        char* result = ijp;
        return result;
    }

    internal static unsafe char* GetGenericOutOfMemoryMessage()
    {
        char* result = ijo;
        return result;
    }

    /// <summary>
    /// Asks HeapValidate about the block at ptr in the default process heap with no flags. The
    /// nonzero/zero result becomes 1/0, so a block from any other heap also yields 0.
    /// </summary>
    internal static unsafe int IsPointerInHeap(void* ptr)
    {
        int valid;
        if (HeapValidate(GetProcessHeap(), 0u, ptr) != 0)
        {
            valid = 1;
        }
        else
        {
            valid = 0;
        }
        int result = valid;
        return result;
    }

    internal static unsafe void InitializeGlobalValue()
    {
        // Caches oyt's result in the static field ijl, which other code reads.
        ijl = oyt();
    }

    /// <summary>
    /// Probes writability by reading each byte and storing the same value back, counting successful
    /// bytes. The attribute lets the catch receive access-violation faults, so the result is the
    /// number of bytes before the first fault. For example, size 16 with a fault at offset 5
    /// returns 5; a size of zero or less returns 0.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    internal static unsafe int CanWriteMemory(void* address, int size)
    {
        int written = 0;
        int result;
        try
        {
            for (int index = 0; index < size; index = index + 1)
            {
                // Bytes keep their values, but each one is genuinely written, which is what
                // triggers a fault on read-only pages.
                sbyte value = *((sbyte*)address + index);
                *((sbyte*)address + index) = value;
                written = written + 1;
            }
            result = written;
        }
        catch
        {
            result = written;
        }
        return result;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass1()
    {
        CRuntimeClass* result = qje();
        return result;
    }

    /// <summary>
    /// Reads up to Len bytes from a CRT handle, but returns -1 without reading whenever _eof is
    /// nonzero. That covers both end of file and _eof's own -1 error result. Otherwise it returns
    /// _read's byte count, or -1 on error.
    /// </summary>
    internal static unsafe int Lit(int Handle, void* Buf, uint Len)
    {
        int result;
        if (_eof(Handle) != 0)
        {
            result = -1;
        }
        else
        {
            result = _read(Handle, Buf, Len);
        }
        return result;
    }

    /// <summary>
    /// No end-of-file test: at end of file _read returns 0 rather than -1.
    /// </summary>
    internal static unsafe int Lit3(int Handle, void* Buf, uint Len)
    {
        int result = _read(Handle, Buf, Len);
        return result;
    }

    internal static unsafe int Ecrit(int Handle, void* Buf, uint Len)
    {
        int result = _write(Handle, Buf, Len);
        return result;
    }

    /// <summary>
    /// Returns the new offset from the start of the file, or -1 on error. FromWhere takes the CRT
    /// origin values.
    /// </summary>
    internal static int Cherche(int Handle, int Offset, int FromWhere)
    {
        int result = _lseek(Handle, Offset, FromWhere);
        return result;
    }

    /// <summary>
    /// Returns 0 on success and -1 on failure, following _close.
    /// </summary>
    internal static int Ferme(int Handle)
    {
        int result = _close(Handle);
        return result;
    }

    /// <summary>
    /// Sets the caller's handle to -1 whatever the close result, so the stored handle never refers
    /// to a descriptor that was passed to close.
    /// </summary>
    internal static unsafe int Ferme2(int* Handle)
    {
        int result;
        int closed = Ferme(*Handle);
        *Handle = -1;
        result = closed;
        return result;
    }

    /// <summary>
    /// Skips the close for negative handles and returns 0 then, so calling it twice on the same
    /// variable closes only once. For example, a handle of -1 yields 0 with no CRT call.
    /// </summary>
    internal static unsafe int Ferme3(int* Handle)
    {
        int closed = 0;
        if (*Handle >= 0)
        {
            closed = Ferme(*Handle);
        }
        *Handle = -1;
        int result = closed;
        return result;
    }

    /// <summary>
    /// File length in bytes from _filelength, or -1 on error; the result is an int.
    /// </summary>
    internal static int Taille(int Handle)
    {
        int result = _filelength(Handle);
        return result;
    }

    /// <summary>
    /// Returns 1 only when Lit delivered exactly Len bytes. Short reads, end of file (-1) and
    /// errors give 0; for example, Len 10 with 7 bytes read yields 0.
    /// </summary>
    internal static unsafe int LitCheck(int Handle, void* Buf, uint Len)
    {
        int result;
        if (Lit(Handle, Buf, Len) == (int)Len)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// 1 only if all Len bytes were written; a partial write counts as failure.
    /// </summary>
    internal static unsafe int EcritCheck(int Handle, void* Buf, uint Len)
    {
        int result;
        if (Ecrit(Handle, Buf, Len) == (int)Len)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static int FermeCheck(int Handle)
    {
        int result;
        if (Ferme(Handle) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// The result of remove is discarded, so a missing or locked file goes unnoticed; the same
    /// holds for MyDeleteFile.
    /// </summary>
    internal static unsafe void EraseFile(sbyte* FileName)
    {
        @remove(FileName);
    }

    internal static unsafe void MyDeleteFile(sbyte* Chn)
    {
        @remove(Chn);
    }

    /// <summary>
    /// Treats the first int of the file structure as its handle.
    /// </summary>
    internal static unsafe int FFerme(FFileStruct_* FS)
    {
        int result = Ferme(*(int*)FS);
        return result;
    }

    /// <summary>
    /// Passes the address of that embedded int, so the structure's handle is reset to -1 in place;
    /// FFerme3 does the same through Ferme3.
    /// </summary>
    internal static unsafe int FFerme2(FFileStruct_* FS)
    {
        int result = Ferme2((int*)FS);
        return result;
    }

    internal static unsafe int FFerme3(FFileStruct_* FS)
    {
        int result = Ferme3((int*)FS);
        return result;
    }

    /// <summary>
    /// _getdrive numbers drives from 1 (A: is 1) and returns 0 on failure. This maps them to
    /// 0-based numbers, or -1. For example, drive C: gives 3 and is returned as 2.
    /// </summary>
    internal static int GetCurrentDisk()
    {
        int result;
        int drive = _getdrive();
        if (drive < 1)
        {
            result = -1;
        }
        else
        {
            result = drive - 1;
        }
        return result;
    }

    /// <summary>
    /// Converts the 0-based Disk back to the CRT's 1-based number. Returns 1 when _chdrive reports
    /// 0 (success) and 0 otherwise; for example, Disk 2 calls _chdrive(3).
    /// </summary>
    internal static int SetCurrentDisk(int Disk)
    {
        int result;
        if (_chdrive(Disk + 1) != 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// SizeBuffer is a count of wide characters. Returns 1 when the directory fits and 0 when
    /// _wgetcwd fails.
    /// </summary>
    internal static unsafe int GetCurrentDir(char* Buffer, int SizeBuffer)
    {
        int result;
        if (_wgetcwd(Buffer, SizeBuffer) == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    internal static unsafe int SetCurrentDir(char* NewDir)
    {
        int result;
        if (_wchdir(NewDir) != 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Optionally saves the current directory into OldDir, then changes to NewDir unless NewDir is
    /// empty. NewDir must not be null, since its first character is always read.
    /// </summary>
    internal static unsafe int GotoDirectory(char* NewDir, char* OldDir, int SizeOldDir)
    {
        int success = 1;
        if (OldDir != null)
        {
            *(short*)OldDir = 0;
            // Bitwise AND of 0/1 values keeps the overall result at 0 after a failure but still
            // lets the directory change run.
            success = success & GetCurrentDir(OldDir, SizeOldDir);
        }
        if (*(ushort*)NewDir != 0)
        {
            success = success & FullSetCurrentDir(NewDir);
        }
        int result = success;
        return result;
    }

    internal static unsafe CFastAppendString* AppendString(CFastAppendString* self, char* data)
    {
        CFastAppendString* result = pfc(self, data);
        return result;
    }

    internal static unsafe void ApplyRange(up* @out, int first, int last, [MarshalAs(UnmanagedType.U1)] bool throwOnError)
    {
        pae(@out, first, last, throwOnError);
    }

    internal static unsafe void DestroyException(CException* self)
    {
        ncc((CObject*)self);
    }

    internal static unsafe ATL.CTime* InitTime(ATL.CTime* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal static unsafe int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        // Returns nonzero on success; on failure the reason is available from GetLastError.
        int result = CreateDirectoryW(lpPathName, lpSecurityAttributes);
        return result;
    }

    /// <summary>
    /// Same contract as MemCpySafe: 0 on success, and 22 or 34 in errno and the return value. A
    /// null source or short destination zero-fills the entire destination before returning.
    /// </summary>
    internal static unsafe int CopyMemorySafe(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        if (_SourceSize == 0ul)
        {
            return 0;
        }
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null || _DestinationSize < _SourceSize)
        {
            memset(_Destination, 0, _DestinationSize);
            int error = _Source == null ? 22 : 34;
            *_errno() = error;
            _invalid_parameter_noinfo();
            return error;
        }
        memcpy(_Destination, _Source, _SourceSize);
        return 0;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass2()
    {
        CRuntimeClass* result = qjl();
        return result;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass3()
    {
        CRuntimeClass* result = pav();
        return result;
    }

    internal static unsafe void DestroyClException(clException* self)
    {
        // Forwards to the CException teardown through a pointer cast.
        DestroyException((CException*)self);
    }

    internal static int GetGlobalValue1()
    {
        int result = iyf;
        return result;
    }

    internal static int GetGlobalValue2()
    {
        int result = iyd;
        return result;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass4()
    {
        CRuntimeClass* result = pay();
        return result;
    }

    internal static unsafe void ReleaseBufferA(RENVEREX.CCStringAGetReleaseBuffer* self)
    {
        pcd(self, -1);
    }

    internal static unsafe void ReleaseBufferW(RENVEREX.CCStringWGetReleaseBuffer* self)
    {
        pci(self, -1);
    }

    /// <summary>
    /// Nonzero CaseSensitive selects wcscmp, zero selects _wcsicmp. Either way the result is
    /// negative, zero or positive in the usual ordering sense.
    /// </summary>
    internal static unsafe int MyStrCmp(char* Str1, char* Str2, int CaseSensitive)
    {
        int result;
        if (CaseSensitive != 0)
        {
            result = wcscmp(Str1, Str2);
        }
        else
        {
            result = _wcsicmp(Str1, Str2);
        }
        return result;
    }

    /// <summary>
    /// Measures szIn with wcslen, so szIn must be non-null and terminated, and hands that length
    /// with nMax to StrnCpyChk.
    /// </summary>
    internal static unsafe int StrCpyChk(char* szOut, char* szIn, int nMax)
    {
        int result;
        int length = (int)wcslen(szIn);
        result = StrnCpyChk(szOut, szIn, length, nMax);
        return result;
    }

    /// <summary>
    /// Narrow-string twin that measures with strlen and defers to StrnCpyChkA.
    /// </summary>
    internal static unsafe int StrCpyChkA(sbyte* szOut, sbyte* szIn, int nMax)
    {
        int result;
        int length = (int)strlen(szIn);
        result = StrnCpyChkA(szOut, szIn, length, nMax);
        return result;
    }

    internal static unsafe int StrCpyChkW(char* szOut, char* szIn, int nMax)
    {
        int result;
        int length = (int)wcslen(szIn);
        result = StrnCpyChkW(szOut, szIn, length, nMax);
        return result;
    }

    internal static unsafe char* rTrim(char* s)
    {
        // Supplies the string's current length so that rTrimLen works from the last character.
        char* result = rTrimLen(s, (int)wcslen(s));
        return result;
    }

    internal static unsafe char* Trim(char* s)
    {
        // Trims the right end first, then passes the result to lTrim, so the returned pointer can
        // lie past the start of s.
        char* result = lTrim(rTrim(s));
        return result;
    }

    /// <summary>
    /// Accepts every value: the arguments are ignored and 1 is returned.
    /// </summary>
    internal static unsafe int AcceptValue(void* V, char* S, int Pos)
    {
        int result = 1;
        return result;
    }

    /// <summary>
    /// Maps 0..15 to an uppercase hex character code: n + 48 gives '0'..'9', and n + 55 gives
    /// 'A'..'F'. For example, 11 gives 66, which is 'B'. Values outside 0..15 are not checked.
    /// </summary>
    internal static sbyte HexDigit(int n)
    {
        sbyte result;
        if (n < 10)
        {
            result = (sbyte)(n + 48);
        }
        else
        {
            result = (sbyte)(n + 65 - 10);
        }
        return result;
    }

    internal static unsafe byte* GetBytes(clCharBuffer* self)
    {
        byte* result = (byte*)pcu(self);
        return result;
    }

    internal static unsafe byte* GetConstBytes(clCharBuffer* self)
    {
        byte* result = (byte*)pcy(self);
        return result;
    }

    internal static unsafe void DestroyCharBuffer2(clCharBuffer2* self)
    {
        pct((clCharBuffer*)self);
    }

    internal static unsafe void OnPart(RENVEREX.CSplitDelimitedAndNonDelimitedStrings* self, StringView* partOfStr, [MarshalAs(UnmanagedType.U1)] bool delimited)
    {
    }

    internal static unsafe CFastAppendString* AppendBstr(CFastAppendString* self, _bstr_t* data)
    {
        CFastAppendString* result;
        // The wide text obtained from the _bstr_t by nde goes through the same pfc append as
        // AppendString.
        char* text = nde(data);
        result = pfc(self, text);
        return result;
    }

    internal static unsafe CFastAppendString* GetString(CFastAppendString* self, StringView* @out, int bClearBuffer, int bShrink)
    {
        qhy(@out, pff(self));
        if (bClearBuffer != 0)
        {
            pfh(self, bShrink);
        }
        CFastAppendString* result = self;
        return result;
    }

    internal static unsafe void Ansi2TCHAR(sbyte* cb, StringView* dest)
    {
        qhy(dest, cb);
    }

    internal static unsafe StringView* TrimLeft(StringView* s)
    {
        qjm(s);
        StringView* result;
        result = s;
        return result;
    }

    internal static unsafe StringView* TrimRight(StringView* s)
    {
        qjn(s);
        StringView* result;
        result = s;
        return result;
    }

    internal static unsafe StringView* Trim(StringView* s)
    {
        // Calls the same routines as TrimRight (qjn) and then TrimLeft (qjm), matching the
        // right-then-left order of the char* Trim.
        qjn(s);
        qjm(s);
        StringView* result;
        result = s;
        return result;
    }

    /// <summary>
    /// Borrows a fixed 261-character writable buffer from dest, lets BuildPathCheck compose Path
    /// and Name into it with that size, then finishes the buffer with qif and -1.
    /// </summary>
    internal static unsafe void BuildPath(char* Path, char* Name, StringView* dest)
    {
        int size = 261;
        char* buffer = qig((StringSource*)dest, size);
        BuildPathCheck(Path, Name, buffer, size);
        qif((StringSource*)dest, -1);
    }

    internal static unsafe void ReplaceStr(StringView* dest, char* Old, char* New)
    {
        qjp(dest, Old, New);
    }

    /// <summary>
    /// Inverse of HexDigit for one character. Digits up to '9' subtract 48; anything else is
    /// uppercased and has 55 subtracted. For example, 'c' becomes 'C' (67), giving 12. There is no
    /// validation, so non-hex input produces arbitrary bytes.
    /// </summary>
    internal static byte HexValue([MarshalAs(UnmanagedType.U2)] char c)
    {
        byte result;
        if (c <= '9')
        {
            result = (byte)(c - 48u);
        }
        else
        {
            c = (char)towupper(c);
            result = (byte)(c - 55u);
        }
        return result;
    }

    internal static unsafe void EncodeBuffer(clCharBuffer* @in, StringView* @out)
    {
        byte* data;
        // The length from pdb and the read-only byte view are passed together to pfs, which writes
        // into @out.
        int length = pdb(@in);
        data = GetConstBytes(@in);
        pfs(data, length, @out);
    }

    internal static unsafe sbyte* GetCharPointer(ATL.vb* self)
    {
        // Reads the char pointer stored in the first 8 bytes of the object.
        sbyte* result = (sbyte*)*(long*)self;
        return result;
    }

    /// <summary>
    /// Frees pBuff only when it is not the caller's fixed buffer, so fixed or stack storage is
    /// never passed to free. nFixedBufferLength is not used.
    /// </summary>
    internal static unsafe void FreeTempBuffer(sbyte* pBuff, sbyte* pszFixedBuffer, int nFixedBufferLength)
    {
        if (pBuff != pszFixedBuffer)
        {
            free((void*)pBuff);
        }
    }

    internal static void ThrowLastError()
    {
        // Must run straight after the failing Win32 call, before anything else can overwrite the
        // thread's last-error value. The code is turned into an HRESULT and passed to nhs.
        uint error = GetLastError();
        nhs(HRESULT_FROM_WIN32(error));
    }

    internal static unsafe uint GetEnvironmentVariable(char* lpName, char* lpBuffer, uint nSize)
    {
        // Returns the number of characters copied, excluding the terminator. If nSize is too small
        // it returns the required size including the terminator, and 0 if the variable does not
        // exist.
        uint result = GetEnvironmentVariableW(lpName, lpBuffer, nSize);
        return result;
    }

    internal static unsafe char* wcschr(char* _String, [MarshalAs(UnmanagedType.U2)] char _C)
    {
        char* result = swz(_String, _C);
        return result;
    }

    internal static unsafe void RemoveAllStrings(CStringArray* self)
    {
        qjt(self, 0L, -1L);
    }

    /// <summary>
    /// Forwards to Like with caller-chosen wildcard characters, so patterns do not need to use '*'
    /// and '?'.
    /// </summary>
    internal static unsafe int c_Like(char* Chn, char* Mask, [MarshalAs(UnmanagedType.U2)] char Star, [MarshalAs(UnmanagedType.U2)] char QuestionMark)
    {
        int result = Like(Chn, Mask, Star, QuestionMark);
        return result;
    }

    /// <summary>
    /// Returns the smallest prime that is at least from; anything at or below 2 gives 2.
    /// </summary>
    internal static long NextPrime(long from)
    {
        long divisor, result;
        if (from <= 3L)
        {
            if (from <= 2L)
            {
                result = 2L;
            }
            else
            {
                result = 3L;
            }
        }
        else
        {
            // Even candidates are bumped to the next odd number; for example, from 4 becomes 5.
            if (0L == (from & 1L))
            {
                from = from + 1L;
            }
            while (true)
            {
                // The +2 margin keeps the bound above the square root despite floating-point
                // rounding. Any composite's smallest odd factor is at most the square root, so it
                // stays strictly below limit.
                long limit = (long)(sqrt(from) + 2d);
                // Only odd divisors are tried because the candidate is always odd.
                for (divisor = 3L; divisor <= limit; divisor = divisor + 2L)
                {
                    if (0L == from % divisor)
                    {
                        break;
                    }
                }
                // A divisor that reached or passed limit means no factor was found. For example,
                // 25 breaks at 5 (below limit 7), so 27 is tried, then 29. For 29 the divisor ends
                // at 7, which is at least 7, so 29 is returned.
                if (divisor >= limit)
                {
                    result = from;
                    break;
                }
                from = from + 2L;
            }
        }
        return result;
    }

    /// <summary>
    /// Sizes a table to 1.2 times the expected keys plus 1, rounded down, then moves up to a prime.
    /// For example, 100 keys gives 121, and NextPrime rejects 121, 123 and 125 before returning
    /// 127; 0 keys gives 1, which yields 2.
    /// </summary>
    internal static long HashTableSize(long maxExpectedKeys)
    {
        long result, prime;
        long size = (long)floor(maxExpectedKeys * 1.2 + 1d);
        prime = NextPrime(size);
        result = prime;
        return result;
    }

    internal static unsafe HINSTANCE__* GetInstanceHandle()
    {
        HINSTANCE__* result;
        HINSTANCE__* instance = AfxGetInstanceHandle();
        result = instance;
        return result;
    }

    internal static unsafe void GetModuleFullName(StringView* dest, HINSTANCE__* Inst)
    {
        pgq(0, dest, Inst);
    }

    internal static unsafe void GetModuleFileNameOnly(StringView* dest, HINSTANCE__* Inst)
    {
        // Passes a leading 0 to the three-argument overload; GetModulePathOnly below does the
        // same.
        GetModuleFileNameOnly(0, dest, Inst);
    }

    internal static unsafe void GetModulePathOnly(StringView* dest, HINSTANCE__* Inst)
    {
        GetModulePathOnly(0, dest, Inst);
    }

    /// <summary>
    /// Inclusive count, pgv minus pgu plus 1. For example, 4 and 0 give 5, while equal values give
    /// 1.
    /// </summary>
    internal static unsafe int SafeArrayCount(COleSafeArray* tab)
    {
        int result = pgv(tab) - pgu(tab) + 1;
        return result;
    }

    internal static unsafe void WriteLog(BRAROVEX.CSimpleLogFileWriter* self, char* data)
    {
        phi(self, data);
    }

    /// <summary>
    /// Assignment that copies nothing from other and just returns self.
    /// </summary>
    [SpecialName]
    internal static unsafe std.vq* AssignVq(std.vq* self, std.vq* other)
    {
        return self;
    }

    internal static uint CeilingLog2(ulong _Value)
    {
        // Computed as qkp of _Value - 1, plus 1. A _Value of 0 wraps the subtraction to
        // ulong.MaxValue before qkp sees it.
        uint result = qkp(_Value - 1ul) + 1u;
        return result;
    }

    internal static unsafe void ClearGuard(std.vr* self)
    {
        phq((ClearGuardTarget*)self);
    }

    internal static unsafe int GetSystemMessage(int hr, StringView* Msg)
    {
        // Delegates to the buffer-based overload with a fixed final argument of 8; the char*
        // overload passes the same 8 to GetSystemMessageEx.
        int result = GetSystemMessage(hr, Msg, 8);
        return result;
    }

    internal static unsafe int GetSystemMessage(int hr, char* Msg, int SizeMsg)
    {
        int result = GetSystemMessageEx(hr, Msg, SizeMsg, 8);
        return result;
    }

    internal static unsafe void DestroyContainer(std.vu* self)
    {
        pjf(self);
    }

    /// <summary>
    /// Exact negation of IteratorEqual.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.vv* self, std.vv* _Right)
    {
        int flag;
        if (!IteratorEqual(self, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }

    internal static unsafe RawBlock* IteratorValue(std.vv* self)
    {
        // Computes the value address with NodeValue; UnfancyBlock hands it back unchanged.
        RawBlock* result = UnfancyBlock(NodeValue(self));
        return result;
    }

    internal static unsafe void DestroyRange(WhereRange* self)
    {
        TidyRange(self);
    }

    /// <summary>
    /// This and the following Forward overloads are identity functions that return their argument
    /// untouched.
    /// </summary>
    internal static unsafe uint* Forward(uint* _Arg)
    {
        uint* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.tp* Forward(f.tp* _Arg)
    {
        f.tp* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vh* Forward(f.vh* _Arg)
    {
        f.vh* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vi* Forward(f.vi* _Arg)
    {
        f.vi* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vj* Forward(f.vj* _Arg)
    {
        f.vj* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vk* Forward(f.vk* _Arg)
    {
        f.vk* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vl* Forward(f.vl* _Arg)
    {
        f.vl* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.tn* Forward(f.tn* _Arg)
    {
        f.tn* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vm* Forward(f.vm* _Arg)
    {
        f.vm* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vn* Forward(f.vn* _Arg)
    {
        f.vn* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.tq* Forward(f.tq* _Arg)
    {
        f.tq* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.qr* Forward(f.qr* _Arg)
    {
        f.qr* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.tw* Forward(f.tw* _Arg)
    {
        f.tw* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.vo* Forward(f.vo* _Arg)
    {
        f.vo* result;
        result = _Arg;
        return result;
    }

    internal static unsafe f.jh* Forward(f.jh* _Arg)
    {
        f.jh* result;
        result = _Arg;
        return result;
    }

    /// <summary>
    /// The GetHasher call only reinterprets self, and its result is discarded. The hash is computed
    /// from the key alone, so self does not affect it.
    /// </summary>
    internal static unsafe ulong HashOf(FloatHolder* self, int* _Keyval)
    {
        GetHasher((std.we*)self);
        ulong result = HashKey(_Keyval);
        return result;
    }

    internal static unsafe RawBlock* UnfancyBlock(RawBlock* _Val)
    {
        RawBlock* result = Forward(_Val);
        return result;
    }

    /// <summary>
    /// Compares only the node pointers in the first 8 bytes; the list pointer given to InitHandle
    /// plays no part in equality.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.vv* self, std.vv* _Right)
    {
        int flag;
        if (*(long*)self == *(long*)_Right)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }

    /// <summary>
    /// The value sits 16 bytes past the node's address; for example, a node at 0x1000 yields
    /// 0x1010.
    /// </summary>
    internal static unsafe RawBlock* NodeValue(std.vv* self)
    {
        RawBlock* result = (RawBlock*)(*(long*)self + 16L);
        return result;
    }

    /// <summary>
    /// Obtains the allocator first, runs nbi on the list, then passes the list's stored head
    /// pointer to pjt and pju in that order.
    /// </summary>
    internal static unsafe void TidyRange(WhereRange* self)
    {
        AllocatorBase* allocator;
        std.wb* list;
        allocator = GetAllocator(self);
        list = (std.wb*)self;
        nbi((std._Container_base0*)list);
        pjt(allocator, *(long*)list);
        // The head field is read again here, so any change pjt makes to it is visible to pju.
        pju(allocator, *(long*)list);
    }

    internal static unsafe std.vv* MakeIterator(WhereRange* self, std.vv* iterator, PointerNode* _Where)
    {
        ConstructIterator(iterator, _Where, Forward((std.wb*)self));
        std.vv* result = iterator;
        return result;
    }

    internal static unsafe std.vv* BeginIterator(WhereRange* self, std.vv* iterator)
    {
        // Starts the iterator at the node pointer stored in the range's first 8 bytes.
        ConstructIterator(iterator, (PointerNode*)*(long*)self, Forward((std.wb*)self));
        std.vv* result = iterator;
        return result;
    }

    internal static unsafe AllocatorTag* SelectAllocator(AllocatorTag* self)
    {
        return self;
    }

    internal static unsafe std.vv* ConstructIterator(std.vv* self, PointerNode* node, std.wb* list)
    {
        InitHandle((HandleBase*)self, node, list);
        return self;
    }

    internal static unsafe RawBlock* Forward(RawBlock* _Val)
    {
        RawBlock* result;
        result = _Val;
        return result;
    }

    internal static unsafe void DestroyPointerRange(PointerBlock* _First, PointerBlock* _Last)
    {
    }

    internal static unsafe std.wb* Forward(std.wb* _Val)
    {
        std.wb* result;
        result = _Val;
        return result;
    }

    internal static unsafe std.we* ConstructMaxLoad(std.we* self, std._Zero_then_variadic_args_t tag, std._Zero_then_variadic_args_t* args, float* value)
    {
        // The tag is ignored; the float pointed to by value is copied into self's first 4 bytes
        // through ConstructWvHolder.
        ConstructWvHolder((WvHolder*)self, *Forward(args), Forward(value));
        return self;
    }

    internal static unsafe AllocatorTraits* GetAllocatorTraits(std.wf* self)
    {
        AllocatorTraits* result = (AllocatorTraits*)self;
        return result;
    }

    internal static unsafe void DeallocatePointers(AllocatorTraits* self, PointerBlock* _Ptr, ulong _Count)
    {
        // Each element is 8 bytes, so the byte count is _Count * 8; for example, 3 elements
        // release 24 bytes.
        nbl((void*)_Ptr, _Count * 8ul);
    }

    internal static unsafe RawBlock* GetBlock(std.vf* self)
    {
        RawBlock* result = (RawBlock*)*(long*)self;
        return result;
    }

    /// <summary>
    /// Stores the node pointer at offset 0, which is what IteratorEqual compares, then gives the
    /// list pointer to NoOpIteratorBase.
    /// </summary>
    internal static unsafe HandleBase* InitHandle(HandleBase* self, PointerNode* _Pnode, std.wb* _Plist)
    {
        *(long*)self = (long)_Pnode;
        NoOpIteratorBase((std._Iterator_base0*)self, (void*)_Plist);
        return self;
    }

    internal static unsafe AllocatorBase* GetAllocator(WhereRange* self)
    {
        AllocatorBase* result = CastToAllocator((AllocatorHandle*)self);
        return result;
    }

    internal static unsafe PointerBlock* BeginPointerBlock(WhereRange* self, PointerBlock* block)
    {
        // Same start node as BeginIterator, but with no owning list attached.
        ConstructPointerBlock(block, (PointerNode*)*(long*)self, null);
        PointerBlock* result = block;
        return result;
    }

    internal static unsafe WhereRange* ConstructWhereRange(WhereRange* self, AllocatorTag* _Al)
    {
        std._One_then_variadic_args_t tag = default;
        // A default tag value selects the allocator-taking construction, after which plg completes
        // the range's setup.
        ConstructAllocatorHandle((AllocatorHandle*)self, tag, _Al);
        plg(self);
        return self;
    }

    internal static unsafe std.wi* GetHasher(std.we* self)
    {
        std.wi* result = (std.wi*)self;
        return result;
    }

    internal static unsafe ulong HashKey(int* _Keyval)
    {
        ulong result = ComputeKeyHash(_Keyval);
        return result;
    }

    internal static unsafe float* GetMaxLoadFactor(ClearGuardTarget* self)
    {
        float* result = CastToFloatPointer((FloatHolder*)self);
        return result;
    }

    internal static unsafe PointerBlock* ConstructPointerBlock(PointerBlock* self, PointerNode* node, std.wb* list)
    {
        InitHandle((HandleBase*)self, node, list);
        return self;
    }

    internal static unsafe WvHolder* ConstructWvHolder(WvHolder* self, std._Zero_then_variadic_args_t tag, float* value)
    {
        *(float*)self = *Forward(value);
        return self;
    }

    internal static unsafe int* BlockAsInt(RawBlock* _Val)
    {
        int* result = (int*)_Val;
        return result;
    }

    /// <summary>
    /// Exact negation of AreIntsEqual applied to the two keys.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool KeysDiffer(FloatHolder* self, int* _Keyval1, int* _Keyval2)
    {
        int flag;
        if (!AreIntsEqual(CastToWv((WvHolder*)self), _Keyval1, _Keyval2))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }

    internal static unsafe void DestroyNode(PointerNode** _Obj)
    {
    }

    internal static unsafe AllocatorTag* Forward(AllocatorTag* _Arg)
    {
        AllocatorTag* result;
        result = _Arg;
        return result;
    }

    internal static unsafe std.wf* ConstructAllocatorTraits(std.wf* self, std._One_then_variadic_args_t tag, AllocatorTag* _Val1)
    {
        // The value ReturnFirstArg returns is discarded before pmb runs on the same object.
        ReturnFirstArg((AllocatorTraits*)self, Forward(_Val1));
        pmb((std.wu*)self);
        return self;
    }

    internal static unsafe std._Zero_then_variadic_args_t* Forward(std._Zero_then_variadic_args_t* _Arg)
    {
        std._Zero_then_variadic_args_t* result;
        result = _Arg;
        return result;
    }

    internal static unsafe float* Forward(float* _Arg)
    {
        float* result;
        result = _Arg;
        return result;
    }

    internal static unsafe PointerBlock* UnwrapPointerBlock(PointerBlock** _It)
    {
        // Dereferences _It to fetch the block pointer it holds.
        PointerBlock* result = (PointerBlock*)*(long*)_It;
        return result;
    }

    internal static unsafe AllocatorHandle* ConstructAllocatorHandle(AllocatorHandle* self, std._One_then_variadic_args_t tag, AllocatorTag* _Val1)
    {
        // Hands the allocator to ReturnFirstAllocator, then initialises the list part with pmc,
        // and returns self.
        ReturnFirstAllocator((AllocatorBase*)self, Forward(_Val1));
        pmc((std.wb*)self);
        return self;
    }
}
