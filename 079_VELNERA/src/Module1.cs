/*
 * Provides static helpers, each taking its object as an explicit self pointer, for MIME-message
 * types, for holders of COM interface pointers, and for low-level allocation and character
 * copying. Several message types have Write and Reset methods with empty bodies. Other message
 * helpers forward to routines with short names, such as qgu for string tests and mld for setting
 * date-times. Each COM holder keeps its interface pointer in its first 8 bytes. Init*Ptr or
 * Create* fills that slot, Get*OrThrow reads it, and Attach*, Move* and Assign* replace it. The
 * last group picks allocation routines by size and turns a character count into a byte count.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1
{
	/// <summary>
	/// The body is empty, so nothing is written to aStrm at any aDepth. The same holds for every
	/// Write* and Reset* method below for the address, address-list, body, body-part, date-time and
	/// disposition types.
	/// </summary>
	internal unsafe static void WriteAddressNested(DwAddress* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteAddressBody(DwAddress* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetAddress(DwAddress* self)
	{
	}

	internal unsafe static void WriteAddressListNested(DwAddressList* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteAddressListBody(DwAddressList* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetAddressList(DwAddressList* self)
	{
	}

	/// <summary>
	/// The result is one less than the value nvr returns for self viewed as a MultipartMessage,
	/// clamped at zero. For example, 3 from nvr gives 2, and 0 gives 0 instead of -1.
	/// </summary>
	internal unsafe static int CountAttachments(MessageWithAttachments* self)
	{
		int lastIndex = Module1.nvr((MultipartMessage*)self) - 1;
		int result;
		// Without this branch, a value of 0 or less from nvr would return a negative count.
		if (lastIndex >= 0)
		{
			result = lastIndex;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEqualsChars(StringView* str1, char* psz2)
	{
		return Module1.qgu(str1, psz2) != 0;
	}

	/// <summary>
	/// Returns the fixed value 3; no argument or state changes it.
	/// </summary>
	internal static uint GetFormatVersion()
	{
		return 3u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringNotEqualsChars(StringView* str1, char* psz2)
	{
		return Module1.qgu(str1, psz2) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEqualsString(StringView* str1, StringView* str2)
	{
		return Module1.qgu(str1, Module1.qgs((StringSource*)str2)) != 0;
	}

	/// <summary>
	/// The body is empty, matching PlacementNew, which allocates nothing; the storage stays with
	/// whoever supplied place.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place, ak.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Returns _Where unchanged and ignores size and tag, so the caller must supply storage large
	/// enough for the object built there.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, ak.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Passes self to pzl viewed as a DwString. ReleaseBinhexDecoder and ClearBodyPartStr make the
	/// same call on their own types.
	/// </summary>
	internal unsafe static void ReleaseBinhexEncoder(DwBinhexEncodeCtx* self)
	{
		Module1.pzl((DwString*)self);
	}

	internal unsafe static void ReleaseBinhexDecoder(DwBinhexDecodeCtx* self)
	{
		Module1.pzl((DwString*)self);
	}

	/// <summary>
	/// Bit 0 of flags decides whether memory is freed. With flags 1, self is cleared and then
	/// passed with 48 to the two-argument delete. With flags 0, self is only cleared. The same
	/// pointer is returned in both cases.
	/// </summary>
	internal unsafe static void* DestroyBodyPartStr(DwBodyPartStr* self, uint flags)
	{
		Module1.ClearBodyPartStr(self);
		if ((flags & 1u) != 0u)
		{
			Module1.delete(self, 48uL);
		}
		return self;
	}

	internal unsafe static void ClearBodyPartStr(DwBodyPartStr* self)
	{
		Module1.pzl((DwString*)self);
	}

	/// <summary>
	/// mji runs on the body first, and only then does ntp run on it as a DwMessageComponent.
	/// SetDateTimeFromUnix and SetDateTimeFromCalendar end with the same ntp step.
	/// </summary>
	internal unsafe static void AttachBodyToMessage(DwBody* self, DwMessage* aMessage)
	{
		Module1.mji(self, aMessage);
		Module1.ntp((DwMessageComponent*)self);
	}

	internal unsafe static void WriteBodyNested(DwBody* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteBody(DwBody* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetBody(DwBody* self)
	{
	}

	/// <summary>
	/// If self and aPart are the same pointer, self is returned at once, so nii is never called
	/// with the same entity as source and destination. Otherwise both pointers go to nii as
	/// DwEntity and self is returned.
	/// </summary>
	internal unsafe static DwBodyPart* AssignBodyPart(DwBodyPart* self, DwBodyPart* aPart)
	{
		DwBodyPart* result;
		if (self == aPart)
		{
			result = self;
		}
		else
		{
			Module1.nii((DwEntity*)self, (DwEntity*)aPart);
			result = self;
		}
		return result;
	}

	internal unsafe static void WriteBodyPartNested(DwBodyPart* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteBodyPart(DwBodyPart* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetBodyPart(DwBodyPart* self)
	{
	}

	/// <summary>
	/// Applies the same self-assignment guard as AssignBodyPart, but calls niu on the DwException
	/// views.
	/// </summary>
	internal unsafe static DwBoundsException* AssignBoundsException(DwBoundsException* self, DwBoundsException* aException)
	{
		DwBoundsException* result;
		if (self == aException)
		{
			result = self;
		}
		else
		{
			Module1.niu((DwException*)self, (DwException*)aException);
			result = self;
		}
		return result;
	}

	/// <summary>
	/// strlen counts bytes up to the first zero byte, so any bytes after an embedded zero are left
	/// out of the pattern passed to mkd.
	/// </summary>
	internal unsafe static void SetBoyerMoorePattern(DwBoyerMoore* self, sbyte* aCstr)
	{
		ulong aCstrLen = Module1.strlen(aCstr);
		Module1.mkd(self, aCstr, aCstrLen);
	}

	/// <summary>
	/// The pointer comes from qag and the length from pzo. Both pattern setters end in the same mkd
	/// call.
	/// </summary>
	internal unsafe static void SetBoyerMoorePatternString(DwBoyerMoore* self, DwString* aStr)
	{
		Module1.mkd(self, Module1.qag(aStr), Module1.pzo(aStr));
	}

	/// <summary>
	/// Sets the value through mld and then calls ntp. SetDateTimeFromCalendarValue makes the same
	/// mld call but skips ntp.
	/// </summary>
	internal unsafe static void SetDateTimeFromUnix(DwDateTime* self, uint aTime, int aConvertToLocal)
	{
		Module1.mld(self, aTime, aConvertToLocal);
		Module1.ntp((DwMessageComponent*)self);
	}

	/// <summary>
	/// mko yields a 32-bit value, which DwUnixTimeToCalendarTime widens to the 64-bit result.
	/// </summary>
	internal unsafe static long GetCalendarTime(DwDateTime* self)
	{
		uint aTime = Module1.mko(self);
		long result = Module1.DwUnixTimeToCalendarTime(aTime);
		return result;
	}

	/// <summary>
	/// This is SetDateTimeFromCalendarValue followed by ntp. Use the Value variant to set the time
	/// without the ntp step.
	/// </summary>
	internal unsafe static void SetDateTimeFromCalendar(DwDateTime* self, long aTime, int aConvertToLocal)
	{
		Module1.SetDateTimeFromCalendarValue(self, aTime, aConvertToLocal);
		Module1.ntp((DwMessageComponent*)self);
	}

	/// <summary>
	/// DwCalendarTimeToUnixTime narrows the 64-bit input to a uint before mld receives it, as in
	/// SetDateTimeFromUnix.
	/// </summary>
	internal unsafe static void SetDateTimeFromCalendarValue(DwDateTime* self, long aTime, int aConvertToLocal)
	{
		uint unixTime = Module1.DwCalendarTimeToUnixTime(aTime);
		Module1.mld(self, unixTime, aConvertToLocal);
	}

	internal unsafe static void WriteDateTimeNested(DwDateTime* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteDateTime(DwDateTime* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetDateTime(DwDateTime* self)
	{
	}

	/// <summary>
	/// Forwards to the C runtime _time64. It returns the current time and also stores it through
	/// _Time when _Time is not null.
	/// </summary>
	internal unsafe static long GetCurrentTime64(long* _Time)
	{
		return Module1._time64(_Time);
	}

	internal unsafe static void WriteDispositionNested(DwDispositionType* self, std.fl* aStrm, int aDepth)
	{
	}

	internal unsafe static void WriteDisposition(DwDispositionType* self, std.fl* aStrm)
	{
	}

	internal unsafe static void ResetDisposition(DwDispositionType* self)
	{
	}

	/// <summary>
	/// Calls mpe with -1 as its second argument.
	/// </summary>
	internal unsafe static void ReleaseStringBuffer(CCStringGetReleaseBuffer* self)
	{
		Module1.mpe(self, -1);
	}

	internal unsafe static CFastAppendString* AppendStringData(CFastAppendString* self, char* data)
	{
		return Module1.pfc(self, data);
	}

	/// <summary>
	/// Each Init*Ptr method here stores zero in the holder's first 8 bytes. After that, the
	/// matching Get*OrThrow raises an error, and any matching Has* returns false, until a pointer
	/// is attached.
	/// </summary>
	internal unsafe static kq* InitAuthConfigPtr(kq* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static kr* InitAttachmentInfoPtr(kr* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static kv* InitAuthCOMPtr(kv* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static kx* InitAuthAppPtr(kx* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static ky* InitHelperConfigPtr(ky* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static lb* InitZipArchivePtr(lb* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static lc* InitPasswordPtr(lc* self)
	{
		*(long*)self = 0L;
		return self;
	}

	/// <summary>
	/// The index goes straight to mtt; no range check is made at this level.
	/// </summary>
	internal unsafe static CMsgPartHolder** GetMsgPartHolderAt(lh* self, long nIndex)
	{
		return Module1.mtt(self, nIndex);
	}

	/// <summary>
	/// The holder's first 8 bytes are read as the interface pointer. When that value is zero,
	/// _com_issue_error is called with a fixed negative HRESULT, and the initial null is what is
	/// returned if that call comes back. Every Get*OrThrow below follows this pattern.
	/// </summary>
	internal unsafe static ZalviRo_Interop.IDVAES* GetDvaesOrThrow(ll* self)
	{
		ZalviRo_Interop.IDVAES* ppvObj = null;
		if (*(long*)self != 0L)
		{
			ppvObj = *(ZalviRo_Interop.IDVAES**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return ppvObj;
	}

	internal unsafe static void ReleaseDvaes(ll* self)
	{
		Module1.muj(self);
	}

	/// <summary>
	/// The slot is zeroed before muk runs. A negative HRESULT is passed to _com_issue_error, except
	/// for -2147467262, which is let through without an error. CreateTokenLoader and
	/// InitAuthConfigFromVariant use the same rule.
	/// </summary>
	internal unsafe static ll* CreateDvaes(ll* self, _GUID* clsid, IUnknown* pOuter, uint dwClsContext)
	{
		*(long*)self = 0L;
		int num = Module1.muk(self, clsid, pOuter, dwClsContext);
		if (num < 0 && num != -2147467262)
		{
			Module1._com_issue_error(num);
		}
		return self;
	}

	internal unsafe static Zalviro_IO_Compression.IZipArchive* GetZipArchiveOrThrow(lb* self)
	{
		Zalviro_IO_Compression.IZipArchive* result = null;
		if (*(long*)self != 0L)
		{
			result = *(Zalviro_IO_Compression.IZipArchive**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// AttachZipArchive makes this same mul call before it overwrites the slot.
	/// </summary>
	internal unsafe static void ReleaseZipArchive(lb* self)
	{
		Module1.mul(self);
	}

	/// <summary>
	/// The std.lm holder is passed to mui as a std.lq.
	/// </summary>
	internal unsafe static void ReleaseStdHolder(std.lm* self)
	{
		Module1.mui((std.lq*)self);
	}

	internal unsafe static ZalviRo_Security_Cryptography.IEncryptDecryptPassword* GetPasswordOrThrow(lc* self)
	{
		ZalviRo_Security_Cryptography.IEncryptDecryptPassword* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_Security_Cryptography.IEncryptDecryptPassword**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleasePassword(lc* self)
	{
		Module1.mum(self);
	}

	internal unsafe static ZalviRo_MailKit.IMailKitHelper* GetMailKitHelperOrThrow(ks* self)
	{
		ZalviRo_MailKit.IMailKitHelper* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_MailKit.IMailKitHelper**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleaseMailKitHelper(ks* self)
	{
		Module1.muo(self);
	}

	/// <summary>
	/// Copies the 8-byte value and then zeroes the source, so exactly one holder keeps it. No
	/// routine is called, and the old value in self is overwritten without any call. Every Move*
	/// method below works the same way.
	/// </summary>
	internal unsafe static ks* MoveFromMailKitHelper(ks* self, ks* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static ks* AssignMailKitHelper(ks* self, ks* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.mun(self);
		return self;
	}

	internal unsafe static ZalviRo_MailKit.IMailKitHelperConfig* GetMailKitConfigOrThrow(kz* self)
	{
		ZalviRo_MailKit.IMailKitHelperConfig* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_MailKit.IMailKitHelperConfig**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Unlike GetMailKitConfigOrThrow, this returns the stored value without a check, so it may be
	/// null.
	/// </summary>
	internal unsafe static ZalviRo_MailKit.IMailKitHelperConfig* GetMailKitConfigRaw(kz* self)
	{
		return *(ZalviRo_MailKit.IMailKitHelperConfig**)self;
	}

	internal unsafe static void ReleaseMailKitConfig(kz* self)
	{
		Module1.mup(self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasAttachmentInfo(kr* self, int @null)
	{
		if (@null != 0)
		{
			Module1._com_issue_error(-2147467261);
		}
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static ZalviRo_MailKit.IAttachmentExtraInformation* GetAttachmentInfoOrThrow(kr* self)
	{
		ZalviRo_MailKit.IAttachmentExtraInformation* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_MailKit.IAttachmentExtraInformation**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Returns the slot as it is, with no null check.
	/// </summary>
	internal unsafe static ZalviRo_MailKit.IAttachmentExtraInformation* GetAttachmentInfoRaw(kr* self)
	{
		return *(ZalviRo_MailKit.IAttachmentExtraInformation**)self;
	}

	internal unsafe static void ReleaseAttachmentInfo(kr* self)
	{
		Module1.mur(self);
	}

	internal unsafe static kr* MoveFromAttachmentInfo(kr* self, kr* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.ITokenDataLoaderHelperCOM* GetTokenLoaderOrThrow(ln* self)
	{
		ZalviRo_OAuth2_Client_Common.ITokenDataLoaderHelperCOM* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_OAuth2_Client_Common.ITokenDataLoaderHelperCOM**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleaseTokenLoader(ln* self)
	{
		Module1.mus(self);
	}

	/// <summary>
	/// Follows the same creation rule as CreateDvaes, using mut.
	/// </summary>
	internal unsafe static ln* CreateTokenLoader(ln* self, _GUID* clsid, IUnknown* pOuter, uint dwClsContext)
	{
		*(long*)self = 0L;
		int num = Module1.mut(self, clsid, pOuter, dwClsContext);
		if (num < 0 && num != -2147467262)
		{
			Module1._com_issue_error(num);
		}
		return self;
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.ITokenDataCOM* GetTokenDataOrThrow(la* self)
	{
		ZalviRo_OAuth2_Client_Common.ITokenDataCOM* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_OAuth2_Client_Common.ITokenDataCOM**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Returns the stored pointer with no null check.
	/// </summary>
	internal unsafe static ZalviRo_OAuth2_Client_Common.ITokenDataCOM* GetTokenDataRaw(la* self)
	{
		return *(ZalviRo_OAuth2_Client_Common.ITokenDataCOM**)self;
	}

	internal unsafe static void ReleaseTokenData(la* self)
	{
		Module1.muv(self);
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM* GetAuthConfigOrThrow(kq* self)
	{
		ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM* GetAuthConfigRaw(kq* self)
	{
		return *(ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM**)self;
	}

	internal unsafe static void ReleaseAuthConfig(kq* self)
	{
		Module1.mux(self);
	}

	/// <summary>
	/// Zeroes the slot, then fills it from varSrc through muw. It uses the same error rule as
	/// CreateDvaes.
	/// </summary>
	internal unsafe static kq* InitAuthConfigFromVariant(kq* self, _variant_t* varSrc)
	{
		*(long*)self = 0L;
		int num = Module1.muw(self, varSrc);
		if (num < 0 && num != -2147467262)
		{
			Module1._com_issue_error(num);
		}
		return self;
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* GetAuthAppOrThrow(kw* self)
	{
		ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleaseAuthApp(kw* self)
	{
		Module1.muy(self);
	}

	internal unsafe static VELNERALib.IVELNERAO5* GetSmtpO5OrThrow(kn* self)
	{
		VELNERALib.IVELNERAO5* result = null;
		if (*(long*)self != 0L)
		{
			result = *(VELNERALib.IVELNERAO5**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleaseSmtpO5(kn* self)
	{
		Module1.muz(self);
	}

	internal unsafe static kn* MoveFromSmtpO5(kn* self, kn* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	internal unsafe static VELNERALib.IVELNERAO4* GetSmtpO4OrThrow(ko* self)
	{
		VELNERALib.IVELNERAO4* result = null;
		if (*(long*)self != 0L)
		{
			result = *(VELNERALib.IVELNERAO4**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	internal unsafe static void ReleaseSmtpO4(ko* self)
	{
		Module1.mvb(self);
	}

	internal unsafe static ko* MoveFromSmtpO4(ko* self, ko* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static ko* AssignSmtpO4(ko* self, ko* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.mva(self);
		return self;
	}

	/// <summary>
	/// mvd, the same routine ReleaseUnknown calls, runs on the old value before it is overwritten.
	/// The new pointer is then stored with no further call. Each Attach* method below pairs its own
	/// Release* routine with the store in this order.
	/// </summary>
	internal unsafe static void AttachUnknown(kj* self, IUnknown* pInterface)
	{
		Module1.mvd(self);
		*(long*)self = (long)pInterface;
	}

	internal unsafe static void ReleaseUnknown(kj* self)
	{
		Module1.mvd(self);
	}

	/// <summary>
	/// Stores the pointer and calls mvc only when fAddRef is true. InitUnknownWithPtr and
	/// AssignUnknown call mvc unconditionally.
	/// </summary>
	internal unsafe static kj* InitUnknownWithRef(kj* self, IUnknown* pInterface, [MarshalAs(UnmanagedType.U1)] bool fAddRef)
	{
		*(long*)self = (long)pInterface;
		if (fAddRef)
		{
			Module1.mvc(self);
		}
		return self;
	}

	internal unsafe static kj* MoveFromUnknown(kj* self, kj* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ReverseStringNotEquals(char* psz1, StringView* str2)
	{
		return Module1.qgu(str2, psz1) == 0;
	}

	internal unsafe static void ReleaseHelperConfig(ky* self)
	{
		Module1.mvs(self);
	}

	internal unsafe static void ReleaseHelper(kx* self)
	{
		Module1.mvu(self);
	}

	internal unsafe static void ReleaseAuthCOM(kv* self)
	{
		Module1.mvw(self);
	}

	/// <summary>
	/// Exchanges the two raw 8-byte values without calling any routine, so the ownership of each
	/// holder moves with its value.
	/// </summary>
	internal unsafe static void SwapAttachmentInfo(kr* left, kr* right)
	{
		long temp = *(long*)left;
		*(long*)left = *(long*)right;
		*(long*)right = temp;
	}

	[SpecialName]
	internal unsafe static kr* AssignAttachmentInfo(kr* self, kr* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.muq(self);
		return self;
	}

	[SpecialName]
	internal unsafe static kj* AssignUnknown(kj* self, kj* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.mvc(self);
		return self;
	}

	/// <summary>
	/// Passes self to mvg viewed as a ku.CPair.
	/// </summary>
	internal unsafe static void ReleaseAssoc(ku.CAssoc* self)
	{
		Module1.mvg((ku.CPair*)self);
	}

	/// <summary>
	/// Runs qgw, then frees the object only when bit 0 of flags is set. In that case self and 8 go
	/// to the two-argument delete. self is returned either way.
	/// </summary>
	internal unsafe static void* DestroyString(StringView* self, uint flags)
	{
		Module1.qgw(self);
		if ((flags & 1u) != 0u)
		{
			Module1.delete(self, 8uL);
		}
		return self;
	}

	/// <summary>
	/// Calls mud with 0 and -1 as its two extra arguments.
	/// </summary>
	internal unsafe static void ResetLj(lj* self)
	{
		Module1.mud(self, 0L, -1L);
	}

	internal unsafe static ky* MoveFromHelperConfig(ky* self, ky* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static ky* AssignHelperConfig(ky* self, ky* cp)
	{
		*(long*)self = *(long*)cp;
		// The source remains set, and mxf runs on self after the copy.
		Module1.mxf(self);
		return self;
	}

	internal unsafe static kx* MoveFromHelper(kx* self, kx* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static kx* AssignHelper(kx* self, kx* cp)
	{
		*(long*)self = *(long*)cp;
		// The source remains set, and mxj runs on self after the copy.
		Module1.mxj(self);
		return self;
	}

	internal unsafe static kv* MoveFromAuthCOM(kv* self, kv* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static kv* AssignAuthCOM(kv* self, kv* cp)
	{
		*(long*)self = *(long*)cp;
		// The source remains set, and mxn runs on self after the copy.
		Module1.mxn(self);
		return self;
	}

	/// <summary>
	/// Passes the key to mxr on the ku.CPair view and returns self, so calls can be chained.
	/// </summary>
	internal unsafe static ku.CAssoc* SetAssocKey(ku.CAssoc* self, char* key)
	{
		Module1.mxr((ku.CPair*)self, key);
		return self;
	}

	internal unsafe static _GUID* GetIidDefault()
	{
		return Module1.mxs();
	}

	internal unsafe static void AttachZipArchive(lb* self, Zalviro_IO_Compression.IZipArchive* pInterface)
	{
		Module1.mul(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer first and then calls mxt, the same routine AssignZipArchive uses.
	/// </summary>
	internal unsafe static lb* InitZipArchiveWithPtr(lb* self, Zalviro_IO_Compression.IZipArchive* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.mxt(self);
		return self;
	}

	internal unsafe static lb* MoveFromZipArchive(lb* self, lb* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static lb* AssignZipArchive(lb* self, lb* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.mxt(self);
		return self;
	}

	internal unsafe static _GUID* GetIidZipArchive()
	{
		return Module1.mxv();
	}

	internal unsafe static void AttachPassword(lc* self, ZalviRo_Security_Cryptography.IEncryptDecryptPassword* pInterface)
	{
		Module1.mum(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer and then calls mxw, which is shared with AssignPassword.
	/// </summary>
	internal unsafe static lc* InitPasswordWithPtr(lc* self, ZalviRo_Security_Cryptography.IEncryptDecryptPassword* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.mxw(self);
		return self;
	}

	internal unsafe static lc* MoveFromPassword(lc* self, lc* cp)
	{
		*(long*)self = *(long*)cp;
		*(long*)cp = 0L;
		return self;
	}

	[SpecialName]
	internal unsafe static lc* AssignPassword(lc* self, lc* cp)
	{
		*(long*)self = *(long*)cp;
		Module1.mxw(self);
		return self;
	}

	internal unsafe static _GUID* GetIidPassword()
	{
		return Module1.mxy();
	}

	internal unsafe static void AttachMailKitHelper(ks* self, ZalviRo_MailKit.IMailKitHelper* pInterface)
	{
		Module1.muo(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer and then calls mun, which is shared with AssignMailKitHelper.
	/// </summary>
	internal unsafe static ks* InitMailKitHelperWithPtr(ks* self, ZalviRo_MailKit.IMailKitHelper* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.mun(self);
		return self;
	}

	internal unsafe static _GUID* GetIidMailKitHelper()
	{
		return Module1.mxz();
	}

	internal unsafe static void AttachMailKitConfig(kz* self, ZalviRo_MailKit.IMailKitHelperConfig* pInterface)
	{
		Module1.mup(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer, then calls mya on the holder.
	/// </summary>
	internal unsafe static kz* InitMailKitConfigWithPtr(kz* self, ZalviRo_MailKit.IMailKitHelperConfig* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.mya(self);
		return self;
	}

	internal unsafe static _GUID* GetIidMailKitConfig()
	{
		return Module1.myb();
	}

	internal unsafe static _GUID* GetIidAttachmentInfo()
	{
		return Module1.myd();
	}

	internal unsafe static void AttachTokenData(la* self, ZalviRo_OAuth2_Client_Common.ITokenDataCOM* pInterface)
	{
		Module1.muv(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer, then calls muu on the holder.
	/// </summary>
	internal unsafe static la* InitTokenDataWithPtr(la* self, ZalviRo_OAuth2_Client_Common.ITokenDataCOM* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.muu(self);
		return self;
	}

	internal unsafe static _GUID* GetIidTokenData()
	{
		return Module1.mye();
	}

	internal unsafe static void AttachAuthApp(kw* self, ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* pInterface)
	{
		Module1.muy(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer, then calls myh on the holder.
	/// </summary>
	internal unsafe static kw* InitAuthAppWithPtr(kw* self, ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.myh(self);
		return self;
	}

	internal unsafe static _GUID* GetIidAuthApp()
	{
		return Module1.myi();
	}

	internal unsafe static void AttachSmtpO5(kn* self, VELNERALib.IVELNERAO5* pInterface)
	{
		Module1.muz(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer, then calls myj on the holder.
	/// </summary>
	internal unsafe static kn* InitSmtpO5WithPtr(kn* self, VELNERALib.IVELNERAO5* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.myj(self);
		return self;
	}

	internal unsafe static _GUID* GetIidSmtpO5()
	{
		return Module1.myk();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasSmtpO4(ko* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasUnknown(kj* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static IUnknown* GetUnknownOrThrow(kj* self)
	{
		IUnknown* result = null;
		if (*(long*)self != 0L)
		{
			result = *(IUnknown**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasHelperConfig(ky* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static ZalviRo_MailKit.IMailKitHelperConfig* GetHelperConfigOrThrow(ky* self)
	{
		ZalviRo_MailKit.IMailKitHelperConfig* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_MailKit.IMailKitHelperConfig**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Delegates to GetIidMailKitConfig, so ky and kz holders report the same GUID. Their
	/// Get*OrThrow methods also return the same interface type.
	/// </summary>
	internal unsafe static _GUID* GetIidHelperConfig()
	{
		return Module1.GetIidMailKitConfig();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasHelper(kx* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static ZalviRo_MailKit.IMailKitHelper* GetHelperOrThrow(kx* self)
	{
		ZalviRo_MailKit.IMailKitHelper* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_MailKit.IMailKitHelper**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Delegates to GetIidMailKitHelper, so kx and ks holders share a GUID.
	/// </summary>
	internal unsafe static _GUID* GetIidHelper()
	{
		return Module1.GetIidMailKitHelper();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasAuthCOM(kv* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* GetAuthCOMOrThrow(kv* self)
	{
		ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM* result = null;
		if (*(long*)self != 0L)
		{
			result = *(ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppCOM**)self;
		}
		else
		{
			Module1._com_issue_error(-2147467261);
		}
		return result;
	}

	/// <summary>
	/// Delegates to GetIidAuthApp, so kv and kw holders share a GUID and interface type.
	/// </summary>
	internal unsafe static _GUID* GetIidAuthCOM()
	{
		return Module1.GetIidAuthApp();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasZipArchive(lb* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasPassword(lc* self)
	{
		bool result;
		if (*(long*)self != 0L)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static _GUID* GetIidSmtpO4()
	{
		return Module1.myn();
	}

	internal unsafe static void AttachAuthConfig(kq* self, ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM* pInterface)
	{
		Module1.mux(self);
		*(long*)self = (long)pInterface;
	}

	/// <summary>
	/// Stores the pointer, then calls myo on the holder.
	/// </summary>
	internal unsafe static kq* InitAuthConfigWithPtr(kq* self, ZalviRo_OAuth2_Client_Common.IAuthorizeNativeAppConfigCOM* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.myo(self);
		return self;
	}

	internal unsafe static _GUID* GetIidAuthConfig()
	{
		return Module1.myp();
	}

	internal unsafe static kj* InitUnknownWithPtr(kj* self, IUnknown* pInterface)
	{
		*(long*)self = (long)pInterface;
		Module1.mvc(self);
		return self;
	}

	internal unsafe static _GUID* GetIidUnknown()
	{
		return Module1.myq();
	}

	/// <summary>
	/// This body and ReleaseObject's body are empty, so dc receives nothing.
	/// </summary>
	internal unsafe static void DumpObject(CObject* self, CDumpContext* dc)
	{
	}

	internal unsafe static void ReleaseObject(CObject* self)
	{
	}

	/// <summary>
	/// By default, the object's own address is returned as the character pointer. When nbj(self) is
	/// true, the first 8 bytes are instead read as a long and passed to nbd, and nbd's result is
	/// returned.
	/// </summary>
	internal unsafe static char* GetStringDataPtr(std.na* self)
	{
		char* result = (char*)self;
		if (Module1.nbj(self))
		{
			result = Module1.nbd(*(long*)self);
		}
		return result;
	}

	/// <summary>
	/// The byte count is _Count × 2 because a C# char takes two bytes, so 5 chars move 10 bytes.
	/// memmove allows the source and destination ranges to overlap.
	/// </summary>
	internal unsafe static char* CopyChars(char* _First1, char* _First2, ulong _Count)
	{
		Module1.memmove((void*)_First1, (void*)_First2, _Count * 2uL);
		return _First1;
	}

	internal unsafe static std.lr* ReturnSameLr(std.lr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static AllocatorNc* ReturnSameNc(AllocatorNc* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The result of ReturnSameNc is discarded. The only effect is mzt on self viewed as std.na.
	/// </summary>
	internal unsafe static std.nd* ConstructOneThenArgs(std.nd* self, std._One_then_variadic_args_t tag, AllocatorNc* _Val1)
	{
		Module1.ReturnSameNc(_Val1);
		Module1.mzt((std.na*)self);
		return self;
	}

	internal unsafe static AllocatorNc* ReturnSameNcAgain(AllocatorNc* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void SwapContainerBaseAlloc(std._Container_base0* self, std._Fake_allocator* allocator)
	{
	}

	internal unsafe static std.na* ReturnSameNa(std.na* _Val)
	{
		return _Val;
	}

	internal unsafe static void SwapContainerBase(std._Container_base0* self, std._Container_base0* other)
	{
	}

	internal unsafe static void SwapLr(std.lr* self, std.lr* _Right)
	{
		Module1.SwapContainerBase((std._Container_base0*)self, (std._Container_base0*)_Right);
	}

	internal unsafe static char** ReturnSameCharPtr(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructCharPtrAt(char** _Obj, char** value)
	{
		*(long*)Module1.@new(8uL, (void*)Module1.nav(_Obj)) = *(long*)Module1.ReturnSameCharPtr(value);
	}

	internal unsafe static void DestroyNa(std.na* self)
	{
	}

	/// <summary>
	/// Throws through AfxThrowInvalidArgException when either pointer is null. Otherwise returns 1
	/// when the strings are equal according to StringEqualsChars and 0 when they differ.
	/// </summary>
	internal unsafe static int CompareStringPtrs(StringView* pElement1, char** pElement2)
	{
		int result;
		if (pElement1 != null && pElement2 != null)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		int isMatch;
		// result only records whether both pointers are non-null and is used only for this guard.
		// The string test comes after it.
		if (result == 0)
		{
			Module1.AfxThrowInvalidArgException();
		}
		if (Module1.StringEqualsChars(pElement1, *pElement2))
		{
			isMatch = 1;
		}
		else
		{
			isMatch = 0;
		}
		return isMatch;
	}

	/// <summary>
	/// qhc reports how many bytes it read. Any shortfall, such as 6 read when 8 were asked for,
	/// leads to AfxThrowArchiveException with code 3 and 0.
	/// </summary>
	internal unsafe static void ReadArchiveChecked(CArchive* self, void* lpBuf, uint nCount)
	{
		uint num = Module1.qhc(self, lpBuf, nCount);
		if (num != nCount)
		{
			Module1.AfxThrowArchiveException(3, 0L);
		}
	}

	internal unsafe static AllocatorNc* ReturnNcPtr(AllocatorNc* self)
	{
		return self;
	}

	/// <summary>
	/// Like ConstructOneThenArgs, but no allocator argument is passed, and mzt runs on self
	/// directly.
	/// </summary>
	internal unsafe static std.nd* ConstructZeroThenArgs(std.nd* self, std._Zero_then_variadic_args_t tag)
	{
		Module1.ReturnNcPtr((AllocatorNc*)self);
		Module1.mzt((std.na*)self);
		return self;
	}

	/// <summary>
	/// Returns self unchanged; allocator and container are ignored.
	/// </summary>
	internal unsafe static std._Fake_proxy_ptr_impl* ReturnFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
	{
		return self;
	}

	/// <summary>
	/// The allocator is ignored, and the result equals long.MaxValue, the same value
	/// GetMaxLongValue returns.
	/// </summary>
	internal unsafe static ulong GetMaxSizeValue(AllocatorNc* allocator)
	{
		ulong result = 9223372036854775807uL;
		return result;
	}

	internal unsafe static AllocatorNc* CastToNc(std.nd* self)
	{
		return (AllocatorNc*)self;
	}

	internal unsafe static AllocatorNc* CastLrToNc(std.lr* self)
	{
		return Module1.CastToNc((std.nd*)self);
	}

	/// <summary>
	/// If the values are equal, _Left is returned, so both 7 gives _Left. The result is a pointer
	/// to the larger value, not a copy.
	/// </summary>
	internal unsafe static ulong* MaxUlongPtr(ulong* _Left, ulong* _Right)
	{
		ulong* result;
		if (*_Left < *_Right)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	/// <summary>
	/// On a tie, _Left is also returned here, because _Right is chosen only when it is strictly
	/// smaller.
	/// </summary>
	internal unsafe static ulong* MinUlongPtr(ulong* _Left, ulong* _Right)
	{
		ulong* result;
		if (*_Right < *_Left)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal static long GetMaxLongValue()
	{
		long result = long.MaxValue;
		return result;
	}

	internal unsafe static void* AllocateBytes(ulong _Bytes)
	{
		void* result = Module1.@new(_Bytes);
		return result;
	}

	/// <summary>
	/// Zero bytes returns null with no allocation. Requests of 4096 bytes or more go to nae, and
	/// smaller ones go to AllocateBytes. For example, 4095 uses AllocateBytes and 4096 uses nae.
	/// </summary>
	internal unsafe static void* AllocateBytesChecked(ulong _Bytes)
	{
		void* result;
		if (_Bytes == 0uL)
		{
			result = null;
		}
		else if (_Bytes >= 4096uL)
		{
			result = Module1.nae(_Bytes);
		}
		else
		{
			result = Module1.AllocateBytes(_Bytes);
		}
		return result;
	}

	/// <summary>
	/// Hands self down the base chain. ThrowBadAlloc in turn passes it to nao viewed as
	/// std.exception.
	/// </summary>
	internal unsafe static void ThrowBadArrayLength(std.bad_array_new_length* self)
	{
		Module1.ThrowBadAlloc((std.bad_alloc*)self);
	}

	internal unsafe static void ThrowBadAlloc(std.bad_alloc* self)
	{
		Module1.nao((std.exception*)self);
	}

	/// <summary>
	/// Counts above long.MaxValue go to naq before the multiplication. The largest count that
	/// passes the check, 2^63−1, doubles to 2^64−2, which still fits in ulong. A count of 10 gives
	/// 20 bytes.
	/// </summary>
	internal static ulong GetAllocationSize(ulong _Count)
	{
		if (_Count > 9223372036854775807uL)
		{
			Module1.naq();
		}
		ulong result = _Count * 2uL;
		return result;
	}
}
