/*
 * Helpers over native string buffers and the C runtime. Copy and move routines check sizes and
 * return errno codes. String handles keep one 64-bit slot pointing at the first character, with a
 * CStringData header 24 bytes below it. Conversions between code-page bytes and UTF-16 use
 * MultiByteToWideChar and WideCharToMultiByte in two passes: first measure, then reserve with bia
 * or bld, write, and set the length with bic or bli. Many overloads cast a wide (da/db) or narrow
 * (dn/dp) handle to its base type and forward, so behaviour lives in a few methods.
 */
using System;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Bounded memcpy that reports errno-style codes: 0 on success, 22 (EINVAL) for a null pointer,
    /// 34 (ERANGE) when the destination is too small. blq, bqv and brf have the same body.
    /// </summary>
    internal static unsafe int bij(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        // A zero-byte copy succeeds before any pointer is checked, so both pointers may be null
        // when _SourceSize is 0.
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null || _DestinationSize < _SourceSize)
        {
            // When the destination exists but the copy cannot go ahead, all _DestinationSize bytes
            // are zeroed first, so on failure it holds zeros instead of old data. Example:
            // destination 8 bytes, source 16 bytes, so 8 bytes are cleared and 34 is returned.
            memset(_Destination, 0, _DestinationSize);
            if (_Source == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            }
            else
            {
                *_errno() = 34;
                _invalid_parameter_noinfo();
                result = 34;
            }
        }
        else
        {
            // memcpy does not allow overlapping ranges; the memmove-based variants below are the
            // ones to use when source and destination may overlap.
            memcpy(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// Writes the 64-bit pointer that bil returns for the header into the handle's only slot.
    /// </summary>
    internal static unsafe void bim(db* ptr, CStringData* raw)
    {
        *(long*)ptr = (long)bil(raw);
    }

    [SpecialName]
    internal static unsafe db* bgp(db* @this, db* strSrc)
    {
        CStringData* ptr = bin(strSrc);
        CStringData* raw = bik(ptr);
        bim(@this, raw);
        return @this;
    }

    [SpecialName]
    internal static unsafe da* bgc(da* @this, da* strSrc)
    {
        // da is handled as its db base by a pointer cast, so it shares the same slot layout and
        // assignment code.
        bgp((db*)@this, (db*)strSrc);
        return @this;
    }

    internal static unsafe CStringData* bin(db* str)
    {
        // The slot points at the characters, and the header sits 24 bytes below them. If the slot
        // holds P, the header is at P - 24. blg does the same for narrow handles.
        CStringData* result = (CStringData*)(*(long*)str - 24);
        return result;
    }

    internal static unsafe void bip(db* @this)
    {
        // Passes this string's header to bio.
        CStringData* ptr = bin(@this);
        bio(ptr);
    }

    internal static unsafe void biq(da* @this)
    {
        bip((db*)@this);
    }

    internal static unsafe char* bis(db* @this)
    {
        // Reads the slot directly as the character pointer, with no header offset.
        return (char*)*(long*)@this;
    }

    internal static int biz()
    {
        return wh;
    }

    internal static int bja()
    {
        return wf;
    }

    internal static unsafe da* bjp(da* s)
    {
        // Runs bjt on s first, then bjs, and returns what bjs returns.
        return bjs(bjt(s));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bjr(db* str)
    {
        int result;
        // Returns true only when bif reports 0 for the handle.
        if (bif(str) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    internal static unsafe da* bjt(da* s)
    {
        // Scans once from the start. ptr marks where the current run of whitespace began and is
        // reset at each non-whitespace character, so after the loop it marks the trailing run, or
        // is null when the string does not end in whitespace.
        char* wp = bgk((db*)s);
        char* ptr = null;
        while (*wp != 0)
        {
            if (bjx(*wp) != 0)
            {
                if (ptr == null)
                {
                    ptr = wp;
                }
            }
            else
            {
                ptr = null;
            }

            // The cursor moves forward through bjw instead of by a plain increment.
            wp = bjw(wp);
        }

        if (ptr != null)
        {
            // The byte distance is halved because each char is 2 bytes. Example: for "ab  " the
            // run starts 4 bytes in, giving length 2. An all-space string gets length 0, and an
            // empty string is left unchanged.
            int nNewLength = (int)((nint)ptr - (nint)bgk((db*)s) >> 1);
            bju((db*)s, nNewLength);
        }

        return s;
    }

    internal static unsafe void bju(db* @this, int nNewLength)
    {
        // Calls bia with the new length and then bic. The same pair follows every
        // reserve-and-write sequence in this class.
        bia(@this, nNewLength);
        bic(@this, nNewLength);
    }

    internal static unsafe void bjv(void* _S1, ulong _S1max, void* _S2, ulong _N)
    {
        // The errno-style result of blp is passed to bex instead of being returned.
        bex(blp(_S1, _S1max, _S2, _N));
    }

    internal static int bjx([MarshalAs(UnmanagedType.U2)] char ch)
    {
        // Nonzero when iswspace classifies the character as whitespace. bjt uses this test.
        return iswspace(ch);
    }

    internal unsafe static char* bjy(char* pszBlock, char* pszMatch)
    {
        return dcs(pszBlock, pszMatch);
    }

    internal static unsafe int MessageBox(HWND__* hWnd, char* lpText, char* lpCaption, uint uType)
    {
        return MessageBoxW(hWnd, lpText, lpCaption, uType);
    }

    internal static unsafe void bge(db* @this, db* strSrc)
    {
        // Forwards the source's characters and the length from bif to the three-argument bge.
        bge(@this, bgk(strSrc), bif(strSrc));
    }

    internal static unsafe db* bgd(db* @this, db* strSrc)
    {
        bge(@this, strSrc);
        return @this;
    }

    internal static unsafe da* bgb(da* @this, db* str)
    {
        bgd((db*)@this, str);
        return @this;
    }

    internal static unsafe sbyte* bjz(dp* @this)
    {
        return (sbyte*)*(long*)@this;
    }

    internal static unsafe HINSTANCE__* bka(uint nID)
    {
        // Forwards nID with 0 to bkn. bko below is identical.
        return bkn(nID, 0);
    }

    internal static unsafe int bkb(char* pszSrc, int nLength)
    {
        // Returns nLength unchanged; pszSrc is not read.
        return nLength;
    }

    internal static unsafe int bkc(char* str)
    {
        // A null pointer counts as length 0 instead of being passed to wcslen.
        if (str == null)
        {
            return 0;
        }

        return (int)wcslen(str);
    }

    internal static unsafe int bkb(char* pszSrc)
    {
        return bkc(pszSrc);
    }

    internal static unsafe void bkd(char* _S1, ulong _N1, char* _S2, ulong _N)
    {
        // wmemcpy_s counts in wide characters, not bytes. Its error code goes to bex.
        bex(wmemcpy_s(_S1, _N1, _S2, _N));
    }

    internal static unsafe void bke(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        // -1 means "copy up to and including the terminator". Example: "abc" becomes a count of 4.
        if (nSrcLength == -1)
        {
            nSrcLength = bkb(pszSrc) + 1;
        }

        bkd(pszDest, (ulong)nDestLength, pszSrc, (ulong)nSrcLength);
    }

    internal static unsafe int bkf(da* @this, uint nID)
    {
        HINSTANCE__* hInst = bka(nID);
        int result;
        // Returns 0 without loading anything when no module instance is found for nID.
        if (hInst != null)
        {
            result = bkf(@this, hInst, nID);
        }
        else
        {
            result = 0;
        }

        return result;
    }

    internal unsafe static int bkb(sbyte* pszSrc)
    {
        // Passing -1 as the source length makes the API include the terminator in its count, so 1
        // is subtracted. Example: "abc" reports 4, which gives 3.
        return MultiByteToWideChar(bee(), 0u, pszSrc, -1, null, 0) - 1;
    }

    internal unsafe static void bke(char* pszDest, int nDestLength, sbyte* pszSrc, int nSrcLength)
    {
        // Converts with the code page from bee(). With -1 the source is read up to its terminator.
        MultiByteToWideChar(bee(), 0u, pszSrc, nSrcLength, pszDest, nDestLength);
    }

    internal unsafe static da* bgg(da* @this, sbyte* pszSrc)
    {
        // A null source is treated like an empty one; both end in bgj instead of reserving a
        // buffer.
        int b = ((pszSrc != null) ? bkb(pszSrc) : 0);
        if (b > 0)
        {
            // Measure, reserve b characters, convert, then set the length to b.
            char* d = bia((db*)@this, b);
            bke(d, b, pszSrc, -1);
            bic((db*)@this, b);
        }
        else
        {
            bgj((db*)@this);
        }

        return @this;
    }

    internal static unsafe void bkh(dn* @this)
    {
        bkl((dp*)@this);
    }

    internal static unsafe IAtlStringMgr* bkk()
    {
        return bhs();
    }

    internal static unsafe void bkl(dp* @this)
    {
        CStringData* ptr = blg(@this);
        bio(ptr);
    }

    internal static unsafe ATLSTRINGRESOURCEIMAGE* bkm(HINSTANCE__* hInstance, uint id, ushort wLanguage)
    {
        // Type 6 is RT_STRING. String resources come in blocks of 16, so the block id is (id >> 4)
        // + 1, masked to 16 bits. Example: id 35 gives block 3.
        HRSRC__* ptr = FindResourceExW(hInstance, 6L, (ulong)(uint)(ushort)((id >> 4) + 1u & 65535u), wLanguage);
        if (ptr == null)
        {
            return null;
        }

        // Returns null when the block is missing; otherwise bkp gets the module, the block handle
        // and the id.
        return bkp(hInstance, ptr, id);
    }

    internal static unsafe HINSTANCE__* bko(uint nID)
    {
        return bkn(nID, 0);
    }

    internal static unsafe ATLSTRINGRESOURCEIMAGE* bkm(HINSTANCE__* hInstance, uint id)
    {
        // Same block lookup as the language-specific overload, but through FindResourceW, so it
        // takes no language argument.
        HRSRC__* ptr = FindResourceW(hInstance, (ulong)(uint)(ushort)((id >> 4) + 1u & 65535u), 6L);
        if (ptr == null)
        {
            return null;
        }

        return bkp(hInstance, ptr, id);
    }

    internal static unsafe int bkq(char* pszSource, int nLength)
    {
        // A null output buffer with size 0 makes WideCharToMultiByte return the number of bytes
        // needed.
        return WideCharToMultiByte(bee(), 0u, pszSource, nLength, null, 0, null, null);
    }

    internal static unsafe void bkr(sbyte* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        WideCharToMultiByte(bee(), 0u, pszSrc, nSrcLength, pszDest, nDestLength, null, null);
    }

    internal static unsafe int bks(dn* @this, uint nID)
    {
        HINSTANCE__* hInst = bko(nID);
        int result;
        if (hInst != null)
        {
            // Like bkf: 0 is returned when no module instance is found for nID.
            result = bks(@this, hInst, nID);
        }
        else
        {
            result = 0;
        }

        return result;
    }

    internal static unsafe sbyte* bkw(dp* @this)
    {
        return (sbyte*)*(long*)@this;
    }

    internal static void bky()
    {
        // Passes a fixed HRESULT to bew. bqc passes the same value when allocation fails.
        bew(-2147024882);
    }

    internal static unsafe void bkz(dp* ptr, CStringData* raw)
    {
        *(long*)ptr = (long)bil(raw);
    }

    internal static unsafe sbyte* bld(dp* @this, int nMinBufferLength)
    {
        return blc(@this, nMinBufferLength);
    }

    internal static unsafe void ble(sbyte* pchDest, ulong nDestLen, sbyte* pchSrc, int nChars)
    {
        // The errno-style result of blp is discarded, so failures are visible only through errno
        // and the CRT invalid-parameter handler.
        blp((void*)pchDest, nDestLen, (void*)pchSrc, (ulong)nChars);
    }

    internal static unsafe CStringData* blg(dp* @this)
    {
        return (CStringData*)(*(long*)@this - 24);
    }

    internal static unsafe void bli(dp* @this, int nNewLength)
    {
        blh(@this, nNewLength);
    }

    internal static unsafe int blk(sbyte* psz)
    {
        // Null counts as length 0, as in bkc.
        if (psz == null)
        {
            return 0;
        }

        return (int)strlen(psz);
    }

    internal static unsafe void blj(dp* @this, sbyte* pszSrc)
    {
        // Measures the source with blk, so a null source goes on with length 0.
        blj(@this, pszSrc, blk(pszSrc));
    }

    internal static unsafe dp* bll(dp* @this, sbyte* pszSrc)
    {
        blj(@this, pszSrc);
        return @this;
    }

    internal static unsafe dn* blm(dn* @this, sbyte* pszSrc)
    {
        bll((dp*)@this, pszSrc);
        return @this;
    }

    /// <summary>
    /// Bounded memmove with errno-style results. Unlike bij, it checks both pointers together and
    /// never clears the destination on error. bqm and bre have the same body.
    /// </summary>
    internal static unsafe int blp(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null || _Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            result = 34;
        }
        else
        {
            // memmove allows the source and destination ranges to overlap.
            memmove(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal static unsafe int blq(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null || _DestinationSize < _SourceSize)
        {
            memset(_Destination, 0, _DestinationSize);
            if (_Source == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            }
            else
            {
                *_errno() = 34;
                _invalid_parameter_noinfo();
                result = 34;
            }
        }
        else
        {
            memcpy(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal static unsafe void bgo(db* @this, char* pszSrc)
    {
        // Length comes from bie before the three-argument bgo is called.
        bgo(@this, pszSrc, bie(pszSrc));
    }

    internal static unsafe db* bgf(db* @this, char* pszSrc)
    {
        bgo(@this, pszSrc);
        return @this;
    }

    internal static unsafe da* bgg(da* @this, char* pszSrc)
    {
        bgf((db*)@this, pszSrc);
        return @this;
    }

    internal static unsafe uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
    }

    internal static unsafe int MyStrCmp(char* Str1, char* Str2, int CaseSensitive)
    {
        int result;
        // A nonzero CaseSensitive selects wcscmp; zero selects _wcsicmp. Either way the result
        // follows the usual negative, zero or positive ordering.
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

    internal unsafe static int StrCpyChk(char* szOut, char* szIn, int nMax)
    {
        // The length does not count the terminator. The actual bounded copy against nMax happens
        // in StrnCpyChk, as in the A and W variants below.
        int num = (int)wcslen(szIn);
        return StrnCpyChk(szOut, szIn, num, nMax);
    }

    internal unsafe static int StrCpyChkA(sbyte* szOut, sbyte* szIn, int nMax)
    {
        int num = (int)strlen(szIn);
        return StrnCpyChkA(szOut, szIn, num, nMax);
    }

    internal unsafe static int StrCpyChkW(char* szOut, char* szIn, int nMax)
    {
        int num = (int)wcslen(szIn);
        return StrnCpyChkW(szOut, szIn, num, nMax);
    }

    internal unsafe static char* rTrim(char* s)
    {
        // Trims from the end using the full wcslen length.
        return rTrimLen(s, (int)wcslen(s));
    }

    internal unsafe static char* Trim(char* s)
    {
        // Trims the end first, then the start, on the same buffer.
        return lTrim(rTrim(s));
    }

    internal static unsafe int blr(void* v, char* s, int p)
    {
        // Ignores all its arguments and returns 1.
        return 1;
    }

    internal static sbyte blu(int n)
    {
        sbyte result;
        // Maps a digit value to an uppercase ASCII digit: 0 to 9 give '0' to '9', and 11 gives
        // 'B'. Nothing is range-checked, so negatives fall below '0' and values from 36 up pass
        // 'Z'.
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

    internal static unsafe byte* bmd(clCharBuffer* @this)
    {
        return (byte*)bmc(@this);
    }

    internal unsafe static byte* bmh(clCharBuffer* @this)
    {
        return (byte*)bmg(@this);
    }

    internal unsafe static void bmt(clCharBuffer2* @this)
    {
        bmb((clCharBuffer*)@this);
    }

    internal static unsafe CFastAppendString* boc(CFastAppendString* @this, _bstr_t* data)
    {
        char* w = bql(data);
        // Takes the wide text out of the _bstr_t through bql (null when it holds no data) and
        // appends that.
        return boc(@this, w);
    }

    internal unsafe static CFastAppendString* bog(CFastAppendString* @this, da* @out, int bClearBuffer, int bShrink)
    {
        // Copies the buffer's text into @out first; only afterwards may boh clear it, with bShrink
        // passed through.
        bgg(@out, bof(@this));
        if (bClearBuffer != 0)
        {
            boh(@this, bShrink);
        }

        return @this;
    }

    internal static unsafe clString* boo(clString* @this)
    {
        // Each boo overload calls boj before assigning anything.
        boj(@this);
        return @this;
    }

    [SpecialName]
    internal unsafe static clString* boo(clString* @this, clString* str)
    {
        boj(@this);
        bot(@this, bow(str));
        return @this;
    }

    internal unsafe static clString* boo(clString* @this, char* sz)
    {
        boj(@this);
        bom(@this, sz);
        return @this;
    }

    internal static unsafe void bop(clString* @this)
    {
        boq(@this);
    }

    internal unsafe static void boq(clString* @this)
    {
        // Does nothing when the slot is already zero; otherwise csl gets the slot value and then
        // boj runs.
        if (0L != *(long*)@this)
        {
            csl(*(long*)@this);
            boj(@this);
        }
    }

    internal unsafe static int bor(clString* @this)
    {
        int num;
        // Returns 1 when StrLenChk reports length 0, and 0 otherwise.
        if (0 == StrLenChk(*(long*)@this))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        return num;
    }

    internal unsafe static int bos(clString* @this)
    {
        return StrLenChk(*(long*)@this);
    }

    internal unsafe static void bot(clString* @this, char* sz)
    {
        bom(@this, sz);
    }

    internal unsafe static char* bov(clString* @this, int MinLen, int WantThisLength)
    {
        // The slot is read only after bol returns, so the pointer reflects any change bol makes to
        // it.
        bol(@this, MinLen, WantThisLength);
        return (char*)*(long*)@this;
    }

    internal unsafe static char* bow(clString* @this)
    {
        return bou(@this);
    }

    internal static unsafe clString* box(clString* @this, char* sz)
    {
        bot(@this, sz);
        return @this;
    }

    internal unsafe static clString* box(clString* @this, clString* str)
    {
        bot(@this, bow(str));
        return @this;
    }

    internal unsafe static void Ansi2TCHAR(sbyte* cb, da* dest)
    {
        bgg(dest, cb);
    }

    internal static unsafe da* TrimLeft(da* s)
    {
        // bjs's return value is ignored, and s itself is returned.
        bjs(s);
        return s;
    }

    internal unsafe static da* TrimRight(da* s)
    {
        bjt(s);
        return s;
    }

    internal unsafe static da* Trim(da* s)
    {
        // Trims the end with bjt first, then calls bjs.
        bjt(s);
        bjs(s);
        return s;
    }

    internal unsafe static void SplitPath(char* Path, da* Letter, da* Dir, da* File, da* Ext)
    {
        // Fixed buffers: 3 characters for the drive and 256 each for directory, name and
        // extension. _wsplitpath writes into them before each handle is passed to bgi with -1.
        char* ptr4 = bia((db*)Letter, 3);
        char* ptr = bia((db*)Dir, 256);
        char* ptr2 = bia((db*)File, 256);
        char* ptr3 = bia((db*)Ext, 256);
        _wsplitpath(Path, ptr4, ptr, ptr2, ptr3);
        bgi((db*)Letter, -1);
        bgi((db*)Dir, -1);
        bgi((db*)File, -1);
        bgi((db*)Ext, -1);
    }

    internal unsafe static void BuildPath(char* Path, char* Name, da* dest)
    {
        // Reserves 261 characters; BuildPathCheck gets the same size as its limit.
        int num = 261;
        char* destPath = bia((db*)dest, num);
        BuildPathCheck(Path, Name, destPath, num);
        bgi((db*)dest, -1);
    }

    internal static unsafe void ReplaceStr(da* dest, char* Old, char* New)
    {
        bpl(dest, Old, New);
    }

    internal static byte bph([MarshalAs(UnmanagedType.U2)] char c)
    {
        byte result;
        // Converts a hex digit: '7' gives 7, 'b' becomes 'B' (66) and 66 - 55 gives 11. There is
        // no validation, so a character that is not a hex digit yields a meaningless byte.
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

    internal unsafe static void bpj(clCharBuffer* @in, da* @out)
    {
        // Gets the length through bmj and the bytes through bmh, then calls the byte-pointer
        // overload.
        int orig = bmj(@in);
        byte* data = bmh(@in);
        bpj(data, orig, @out);
    }

    internal static unsafe dn* blm(dn* @this, char* pszSrc)
    {
        // Wide-to-narrow mirror of bgg: measure with bkq, reserve with bld, convert with bkr, set
        // the length with bli. A null or empty source goes to bku instead.
        int b = ((pszSrc != null) ? bkq(pszSrc) : 0);
        if (b > 0)
        {
            sbyte* pszDest = bld((dp*)@this, b);
            bkr(pszDest, b, pszSrc, -1);
            bli((dp*)@this, b);
        }
        else
        {
            bku((dp*)@this);
        }

        return @this;
    }

    [SpecialName]
    internal static unsafe dn* bln(dn* @this, dn* strSrc)
    {
        bkj((dp*)@this, (dp*)strSrc);
        return @this;
    }

    internal static unsafe dn* bln(dn* @this)
    {
        // Gets a string manager from bkk (through bhs) and hands it to bkj.
        bkj((dp*)@this, bkk());
        return @this;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bpk(da* str1, char* psz2)
    {
        int num;
        // bpw returns a wcscmp result, so this is true when the two strings differ and false when
        // they match.
        if (bpw(str1, psz2) != 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        return num != 0;
    }

    internal static unsafe sbyte* bpn(dq* @this)
    {
        return (sbyte*)*(long*)@this;
    }

    internal static unsafe void bpq(sbyte* pBuff, sbyte* pszFixedBuffer, int nFixedBufferLength)
    {
        // Frees only a heap buffer; a buffer equal to the fixed inline buffer is left alone.
        // nFixedBufferLength is not used.
        if (pBuff != pszFixedBuffer)
        {
            free((void*)pBuff);
        }
    }

    internal unsafe static char* bpr(dr* @this, ulong nElements)
    {
        // Passes nElements and 2, the byte size of a char, through beq before bqa.
        return bqa(@this, beq(nElements, 2ul));
    }

    internal static unsafe char* bps(dr* @this)
    {
        return (char*)*(long*)@this;
    }

    internal static unsafe dr* bpu(dr* @this)
    {
        *(long*)@this = 0L;
        return @this;
    }

    internal static unsafe int bkq(char* pszSource)
    {
        // With -1 the count includes the terminator, so 1 is subtracted, as in bkb.
        return WideCharToMultiByte(bee(), 0u, pszSource, -1, null, 0, null, null) - 1;
    }

    internal static unsafe int bpw(da* @this, char* psz)
    {
        int num;
        // bqf only tests for null (its length limit is ignored). A null psz sends a fixed HRESULT
        // to bew before the comparison.
        if (bqf(psz, 2147483647ul) != 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        int num2 = num;
        if (num2 == 0)
        {
            bew(-2147467259);
        }

        // Case-sensitive comparison of the handle's characters with psz.
        return bqe(bgk((db*)@this), psz);
    }

    [SpecialName]
    internal static unsafe dp* bkj(dp* @this, dp* strSrc)
    {
        // Narrow copy-assignment: the source header goes through bqb and the result is stored
        // through bkz.
        CStringData* ptr = blg(strSrc);
        CStringData* raw = bqb(ptr);
        bkz(@this, raw);
        return @this;
    }

    internal static unsafe void bpz(dr* @this)
    {
        // Passes the raw slot value to bej.
        bej(*(long*)@this);
    }

    internal unsafe static void bqc(dr* @this, ulong nBytes)
    {
        // Allocates through bem. The pointer is stored in the slot after the null check.
        char* ptr = (char*)bem(nBytes);
        if (ptr == null)
        {
            bew(-2147024882);
        }

        *(long*)@this = (long)ptr;
    }

    internal static void bqd()
    {
        // GetLastError is read first, before any other call can overwrite it, then turned into an
        // HRESULT for bew.
        uint lastError = GetLastError();
        bew(HRESULT_FROM_WIN32(lastError));
    }

    internal static unsafe int bqe(char* pszA, char* pszB)
    {
        return wcscmp(pszA, pszB);
    }

    internal static unsafe int bqf(char* psz, ulong nMaxLength)
    {
        int num;
        // nMaxLength is not checked; the result is 1 for any non-null pointer.
        if (psz != null)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        return num;
    }

    internal unsafe static int bqg(char* pszBuffer, ulong nLength, char* pszFormat, sbyte* args)
    {
        // Uses the CRT's current printf options with an extra flag bit. A negative result becomes
        // -1; otherwise the count of characters written is returned.
        int num = __stdio_common_vswprintf_s((ulong)(*(long*)__local_stdio_printf_options() | 4L), pszBuffer, nLength, pszFormat, null, args);
        int num2;
        if (num >= 0)
        {
            num2 = num;
        }
        else
        {
            num2 = -1;
        }

        return num2;
    }

    internal unsafe static int bqh(char* pszFormat, sbyte* args)
    {
        // Called with a null buffer of size 0, so nothing is written. Any negative result becomes
        // -1.
        int num = __stdio_common_vswprintf((ulong)(*(long*)__local_stdio_printf_options() | 2L | 4L), null, 0ul, pszFormat, null, args);
        int num2;
        if (num >= 0)
        {
            num2 = num;
        }
        else
        {
            num2 = -1;
        }

        return num2;
    }

    internal unsafe static char* dct(char* pszBlock, char* pszMatch)
    {
        return bjy(pszBlock, pszMatch);
    }

    internal unsafe static int bqj(char* psz)
    {
        int result;
        if (psz != null)
        {
            // Null gives 0 instead of being passed to wcslen.
            result = (int)wcslen(psz);
        }
        else
        {
            result = 0;
        }

        return result;
    }

    internal static unsafe uint GetEnvironmentVariable(char* lpName, char* lpBuffer, uint nSize)
    {
        return GetEnvironmentVariableW(lpName, lpBuffer, nSize);
    }

    internal unsafe static char** bqk(_bstr_t.Data_t* @this)
    {
        return (char**)@this;
    }

    internal unsafe static char* bql(_bstr_t* @this)
    {
        long result;
        // The _bstr_t slot points at a Data_t whose first field is the wide string pointer. An
        // empty _bstr_t gives null.
        if (*(long*)@this != 0L)
        {
            result = *(long*)bqk((_bstr_t.Data_t*)*(long*)@this);
        }
        else
        {
            result = 0L;
        }

        return (char*)result;
    }

    internal unsafe static char* wcschr(char* _String, [MarshalAs(UnmanagedType.U2)] char _C)
    {
        return dcz(_String, _C);
    }

    internal static unsafe int bqm(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null || _Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            result = 34;
        }
        else
        {
            memmove(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal unsafe static void bqp(CCStringGetReleaseBuffer* @this)
    {
        // Each of these release wrappers passes -1 as its length argument. bqt and bra do the
        // same.
        bqo(@this, -1);
    }

    internal unsafe static void bqt(RENVEREX.CCStringWGetReleaseBuffer* @this)
    {
        bqs(@this, -1);
    }

    internal static unsafe int bqv(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null || _DestinationSize < _SourceSize)
        {
            memset(_Destination, 0, _DestinationSize);
            if (_Source == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            }
            else
            {
                *_errno() = 34;
                _invalid_parameter_noinfo();
                result = 34;
            }
        }
        else
        {
            memcpy(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal static unsafe int bqx(sbyte* psz, ulong sizeInXChar)
    {
        int result;
        if (psz == null)
        {
            result = 0;
        }
        else
        {
            // strnlen stops after sizeInXChar bytes, so an unterminated buffer is never read past
            // that bound. Null gives 0.
            result = (int)strnlen(psz, sizeInXChar);
        }

        return result;
    }

    internal unsafe static void bra(RENVEREX.CCStringAGetReleaseBuffer* @this)
    {
        bqz(@this, -1);
    }

    internal static unsafe void brd(da* dest, HINSTANCE__* Inst)
    {
        // Forwards with 0 as the leading argument, like the two module-name helpers below.
        brd(0, dest, Inst);
    }

    internal static unsafe void GetModuleFileNameOnly(da* dest, HINSTANCE__* Inst)
    {
        GetModuleFileNameOnly(0, dest, Inst);
    }

    internal static unsafe void GetModulePathOnly(da* dest, HINSTANCE__* Inst)
    {
        GetModulePathOnly(0, dest, Inst);
    }

    internal static unsafe int bre(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null || _Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            result = 34;
        }
        else
        {
            memmove(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal static unsafe int brf(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        int result;
        if (_SourceSize == 0)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null || _DestinationSize < _SourceSize)
        {
            memset(_Destination, 0, _DestinationSize);
            if (_Source == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            }
            else
            {
                *_errno() = 34;
                _invalid_parameter_noinfo();
                result = 34;
            }
        }
        else
        {
            memcpy(_Destination, _Source, _SourceSize);
            result = 0;
        }

        return result;
    }

    internal static uint brg(ulong _Value)
    {
        // A _Value of 0 wraps to ulong.MaxValue before csq is called.
        return csq(_Value - 1ul) + 1u;
    }

    internal unsafe static void brk(std.ep* @this)
    {
        // Forwards to brl by treating the std.ep handle as a std.eq.
        brl((std.eq*)@this);
    }

    internal static unsafe int GetSystemMessage(int hr, da* Msg)
    {
        // Supplies 8 as the default final argument.
        return GetSystemMessage(hr, Msg, 8);
    }

    internal unsafe static int GetSystemMessage(int hr, char* Msg, int SizeMsg)
    {
        return GetSystemMessageEx(hr, Msg, SizeMsg, 8);
    }

    internal static unsafe void bsa(std.er* @this)
    {
        // Forwards straight to bta.
        bta(@this);
    }
}
