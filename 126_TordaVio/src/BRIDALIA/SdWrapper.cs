using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ComponentModel;

namespace TordaVio.BRIDALIA
{
    /// <summary>
    /// Gives one user account launch rights on an AppID by rebuilding its LaunchPermission security
    /// descriptor under HKLM\SOFTWARE\Classes\AppID. If the AppID has no descriptor of its own, the
    /// machine-wide DefaultLaunchPermission is used as the starting point.
    /// </summary>
    public sealed class SdWrapper : IDisposable
    {

        #region dtor
        public SdWrapper()
        {
        }

        /// <summary>
        /// Nothing unmanaged is held between calls, so Dispose(false) from the finalizer does
        /// nothing. Only an explicit Dispose suppresses finalization.
        /// </summary>
        private void Dispose(bool Disposing)
        {
            // there are no unmanaged resources to release, 
            // but if we add them, they need to be released here
            if (Disposing)
            {
                // Get rid of managed resources
                GC.SuppressFinalize(this);
            }
        }

        ~SdWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region helper functions
        /// <summary>
        /// Zero-fills the block so any field the Win32 calls don't set reads as 0. The caller frees
        /// it with MarshalFreeCoTaskMem.
        /// </summary>
        IntPtr MarshalAllocCoTaskMem(int cb)
        {
            IntPtr ptrMem = Marshal.AllocCoTaskMem(cb);
            for (int i = 0; i < cb; i++)
            {
                Marshal.WriteByte(ptrMem, i, 0);
            }

            return ptrMem;
        }

        /// <summary>
        /// Resets the caller's pointer after freeing, so a second call on the same variable does
        /// nothing.
        /// </summary>
        private void MarshalFreeCoTaskMem(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(ptr);
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Only its size is used, to size the absolute descriptor in InitNewSD. That is 40 bytes on
        /// 64-bit (4 header bytes, 4 padding, four 8-byte pointers) and 20 bytes on 32-bit.
        /// </summary>
        private struct SECURITY_DESCRIPTOR
        {
            internal byte revision;
            internal byte size;
            internal short control;
            internal System.IntPtr owner;
            internal System.IntPtr group;
            internal System.IntPtr sacl;
            internal System.IntPtr dacl;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ACL_SIZE_INFORMATION
        {
            internal uint AceCount;
            internal uint AclBytesInUse;
            internal uint AclBytesFree;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ACL_REVISION_INFORMATION
        {
            internal uint AclRevision;
        }

        private enum ACL_INFORMATION_CLASS : uint
        {
            AclRevisionInformation = 1,
            AclSizeInformation = 2
        }

        /// <summary>
        /// Copy of the 8-byte ACL header. AddLaunchRight reads AceCount from it to walk the old
        /// DACL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ACL
        {
            internal byte AclRevision;
            internal byte Sbz1;
            internal ushort AclSize;
            internal ushort AceCount;
            internal ushort Sbz2;
        }

        /// <summary>
        /// WHAT_ZALVIRO_NEED is OR-ed into the user's ACE or used for a new one. WHAT_SYS_NEED
        /// goes only to the three well-known SIDs added when starting from the default.
        /// </summary>
        [Flags]
        private enum ACCESS_MASK : uint
        {
            WHAT_ZALVIRO_NEED = 11,
            WHAT_SYS_NEED = 31
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ACE_HEADER
        {
           internal  byte AceType; // ACCESS_ALLOWED_ACE_TYPE = 0x0;
           internal byte AceFlags;
           internal ushort AceSize;
        }

        /// <summary>
        /// SidStart is at offset 8. The SID starts there and runs past the end of the struct, so
        /// only the address of SidStart is used, never its value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ACCESS_ALLOWED_ACE
        {
            internal ACE_HEADER Header;
            internal ACCESS_MASK Mask;
            internal uint SidStart;
        }
        #endregion

        #region addPublic
        /// <summary>
        /// user_sid must be in the "S-1-..." text form that ConvertSidToStringSid produces, because
        /// ACEs are matched by exact string comparison. Throws on any registry or Win32 failure.
        /// </summary>
        public void AddLaunchRight(string user_sid, string AppID)
        {
            uint LengthNewDacl;
            uint LengthNewSD;
            bool FromDefault;
            IntPtr ptrSD = GetSD(AppID, out FromDefault);

            // Put us into the list 
            IntPtr ptrSID = GetUSID(AppID, user_sid);
            ACL Dacl;
            IntPtr ptrDacl = GetDACL(AppID, ptrSD, out Dacl);
            bool user_found = false;

            #region get_uacl
            // This first pass only finds out whether the user already has an ACE. InitNewDACL then
            // reserves room for one more ACE only when needed.
            for (int i = 0; i < Dacl.AceCount; i++)
            {
                IntPtr AceOffset;

                Win32Sec.GetAce(ptrDacl, (uint)i, out AceOffset);
                ACCESS_ALLOWED_ACE pAce = (ACCESS_ALLOWED_ACE)Marshal.PtrToStructure(AceOffset, typeof(ACCESS_ALLOWED_ACE));
                IntPtr ptrAceSID = IntPtr.Zero;
                if (IntPtr.Size == 4)
                {
                    // ToInt32 would overflow on 64-bit addresses, so the arithmetic follows the
                    // pointer size.
                    ptrAceSID = (IntPtr)(AceOffset.ToInt32() + (int)Marshal.OffsetOf(typeof(ACCESS_ALLOWED_ACE), "SidStart"));
                }
                else
                {
                    ptrAceSID = (IntPtr)(AceOffset.ToInt64() + (int)Marshal.OffsetOf(typeof(ACCESS_ALLOWED_ACE), "SidStart"));
                }
                if (!Win32Sec.IsValidSid(ptrAceSID))
                {
                    throw new Exception(AppID + " has an invalid SID");
                }

                IntPtr pStringSid;
                if (!Win32Sec.ConvertSidToStringSid(ptrAceSID, out pStringSid))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot ConvertSidToStringSid, error: " + w32ex.Message);
                }
                // Case-sensitive ordinal comparison. A lowercase "s-1-..." would not match and
                // would add a second ACE.
                if (Marshal.PtrToStringAuto(pStringSid) == user_sid)
                {
                    user_found = true;
                }
            }
            #endregion

            // Must come after the first pass, because user_found decides the new DACL's size.
            IntPtr ptrNewDacl = InitNewDACL(AppID, ptrDacl, user_found, ptrSID, out LengthNewDacl);
            // When starting from the default, old entries are not copied. Interactive (S-1-5-4),
            // LocalSystem (S-1-5-18) and Administrators (S-1-5-32-544) get WHAT_SYS_NEED instead,
            // ahead of any other ACE.
            if (FromDefault)
            {
                // We need to make default launch use default ones
                #region myhack
                IntPtr user_id = GetUSID(AppID, "S-1-5-4");
                if (!Win32Sec.AddAccessAllowedAce(ptrNewDacl, Win32Sec.ACL_REVISION,
                      (uint)ACCESS_MASK.WHAT_SYS_NEED, user_id))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot AddAccessAllowedAce, error: " + w32ex.Message);
                }

                IntPtr sys_id = GetUSID(AppID, "S-1-5-18");
                if (!Win32Sec.AddAccessAllowedAce(ptrNewDacl, Win32Sec.ACL_REVISION,
                      (uint)ACCESS_MASK.WHAT_SYS_NEED, sys_id))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot AddAccessAllowedAce, error: " + w32ex.Message);
                }

                IntPtr admin_id = GetUSID(AppID, "S-1-5-32-544");
                if (!Win32Sec.AddAccessAllowedAce(ptrNewDacl, Win32Sec.ACL_REVISION,
                      (uint)ACCESS_MASK.WHAT_SYS_NEED, admin_id))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot AddAccessAllowedAce, error: " + w32ex.Message);
                }
                #endregion
            }


            // The new descriptor's owner and group point into ptrSD, so ptrSD must stay allocated
            // until SetNewSD has serialized it.
            IntPtr ptrNewSD = InitNewSD(AppID, ptrSD, ptrSID, LengthNewDacl, out LengthNewSD);

            // Second pass: copies the old ACEs, widening the user's mask on the way.
            for (int i = 0; i < Dacl.AceCount; i++)
            {
                IntPtr ptrAce;
                Win32Sec.GetAce(ptrDacl, (uint)i, out ptrAce);
                // Get pointer to SID 
                IntPtr AceSid = IntPtr.Zero;
                if (IntPtr.Size == 4)
                {
                    AceSid = (IntPtr)(ptrAce.ToInt32() + (int)Marshal.OffsetOf(typeof(ACCESS_ALLOWED_ACE), "SidStart"));
                }
                else
                {
                    AceSid = (IntPtr)(ptrAce.ToInt64() + (int)Marshal.OffsetOf(typeof(ACCESS_ALLOWED_ACE), "SidStart"));
                }

                if (!Win32Sec.IsValidSid(AceSid))
                {
                    throw new Exception(AppID + " has an invalid SID");
                }

                ACCESS_ALLOWED_ACE oldACE = (ACCESS_ALLOWED_ACE)Marshal.PtrToStructure(ptrAce, typeof(ACCESS_ALLOWED_ACE));
                IntPtr pStringSid;
                if (!Win32Sec.ConvertSidToStringSid(AceSid, out pStringSid))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot ConvertSidToStringSid, error: " + w32ex.Message);
                }

                if (Marshal.PtrToStringAuto(pStringSid) == user_sid)
                {
                    // Our SID
                    user_found = true;
                    // OR keeps every right the ACE already granted.
                    oldACE.Mask |= (ACCESS_MASK.WHAT_ZALVIRO_NEED);
                }
                // Writes the ACE back into the old DACL inside ptrSD. This also rewrites the first
                // four SID bytes with the same values that were read.
                Marshal.StructureToPtr(oldACE, ptrAce, true);
                // Passing i as the insert index keeps the original ACE order.
                if (!FromDefault)
                    if (!Win32Sec.AddAce(ptrNewDacl, Win32Sec.ACL_REVISION, (uint)i, ptrAce, oldACE.Header.AceSize))
                    {
                        Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                        throw new Exception(AppID + " cannot AddAce, error: " + w32ex.Message);
                    }
            }

            // A new ACE for the user goes after all copied ones.
            if (!user_found)
            {
                // We didn't find our SID in the existing DACL
                if (!Win32Sec.AddAccessAllowedAce(ptrNewDacl, Win32Sec.ACL_REVISION,
                     (uint)ACCESS_MASK.WHAT_ZALVIRO_NEED, ptrSID))
                {
                    Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                    throw new Exception(AppID + " cannot AddAccessAllowedAce, error: " + w32ex.Message);
                }
            }

            // Checked before the DACL is attached, so a malformed ACL never reaches the registry.
            if (!Win32Sec.IsValidAcl(ptrNewDacl))
            {
                throw new Exception(AppID + " has an invalid ACL");
            }

            // The DACL must be attached before SetNewSD serializes the descriptor.
            AddNewDacl(AppID, ptrNewSD, ptrNewDacl);
            SetNewSD(AppID, ptrNewSD);

            // Freed only after SetNewSD has copied everything to bytes. Until then the new
            // descriptor points at ptrNewDacl and into ptrSD.
            MarshalFreeCoTaskMem(ref ptrSD);
            MarshalFreeCoTaskMem(ref ptrNewSD);
            MarshalFreeCoTaskMem(ref ptrNewDacl);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns a CoTaskMem copy of the stored self-relative descriptor, which the caller frees.
        /// FromDefault is true when the OLE default was used.
        /// </summary>
        private IntPtr GetSD(string AppID, out bool FromDefault)
        {
            FromDefault = false;
            // Open the appropriate registry key
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                "SOFTWARE\\Classes\\AppID\\" + AppID, true);

            if (key == null)
                throw new Exception(
                 string.Format("Cannot find registry entry for {0}", AppID));


            // Null when the value is absent. The cast throws InvalidCastException if the value
            // isn't binary.
            byte[] ba = (byte[])key.GetValue("LaunchPermission");
            if (ba == null)
            {
                RegistryKey def_key = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\Ole", true);
                if (def_key == null)
                    throw new Exception(
                     string.Format("Cannot find registry entry DefaultLaunchPermission for OLE"));
                ba = (byte[])def_key.GetValue("DefaultLaunchPermission");
                if (ba == null)
                    throw new Exception(
                     string.Format("Cannot find registry SOFTWARE\\Microsoft\\Ole\\DefaultLaunchPermission"));

                FromDefault = true; // must make them default too...
                def_key.Close();
            }

            key.Close();
            // The buffer is exactly the registry value's length.
            IntPtr Result = this.MarshalAllocCoTaskMem(ba.Length);

            //initialize security descriptor 
            if (!Win32Sec.InitializeSecurityDescriptor(Result, Win32Sec.SECURITY_DESCRIPTOR_REVISION))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot InitializeSecurityDescriptor, error: " + w32ex.Message);
            }

            // read into blank SD
            for (int I = 0; I < ba.Length; I++)
            {
                // A self-relative descriptor stores offsets, not pointers, so a plain byte copy
                // works at any address. It replaces what InitializeSecurityDescriptor wrote.
                Marshal.WriteByte(Result, I, ba[I]);
            }

            if (!Win32Sec.IsValidSecurityDescriptor(Result))
                throw new Exception(AppID + " has an invalid Security Descriptor");

            UInt32 SDLen = Win32Sec.GetSecurityDescriptorLength(Result);
            return Result;
        }

        /// <summary>
        /// Converts a string SID to a binary SID allocated by the system.
        /// </summary>
        IntPtr GetUSID(string AppID, string USID)
        {
            IntPtr Result;

            if (!Win32Sec.ConvertStringSidToSid(Marshal.StringToBSTR(USID), out Result))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot ConvertStringSidToSid, error: " + w32ex.Message);
            }
            return Result;
        }

        /// <summary>
        /// The returned DACL pointer points into ptrSD and is valid only while ptrSD is allocated.
        /// </summary>
        IntPtr GetDACL(string AppID, IntPtr ptrSD, out ACL Dacl)
        {

            IntPtr Result;
            bool lpbDaclPresent;
            bool defaulted;

            if (!Win32Sec.GetSecurityDescriptorDacl(ptrSD, out lpbDaclPresent, out Result, out defaulted))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot GetSecurityDescriptorDacl, error: " + w32ex.Message);
            }

            if (!Win32Sec.IsValidAcl(Result))
                throw new Exception(AppID + " has an invalid ACL");

            Dacl = (ACL)Marshal.PtrToStructure(Result, typeof(ACL));

            return Result;
        }

        /// <summary>
        /// Allocates an empty DACL big enough for the old ACEs plus, if the user wasn't found, one
        /// more ACE.
        /// </summary>
        private IntPtr InitNewDACL(string AppID, IntPtr ptrDacl, bool user_found, IntPtr ptrUSID, out uint LengthNewDacl)
        {
            IntPtr ptrAclInformation = MarshalAllocCoTaskMem(Marshal.SizeOf(typeof(ACL_SIZE_INFORMATION)));
            if (!Win32Sec.GetAclInformation(ptrDacl, ptrAclInformation,
                (UInt32)Marshal.SizeOf(typeof(ACL_SIZE_INFORMATION)), Win32Sec.ACL_SIZE_INFORMATION))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot GetAclInformation, error: " + w32ex.Message);
            }

            ACL_SIZE_INFORMATION info = (ACL_SIZE_INFORMATION)
                    Marshal.PtrToStructure(ptrAclInformation, typeof(ACL_SIZE_INFORMATION));

            LengthNewDacl = info.AclBytesInUse;

            if (!user_found)
            {
                // SidStart overlaps the SID's first 4 bytes, hence the subtraction below. For a
                // SID with 5 subauthorities (8 + 5*4 = 28 bytes) that is 12 + 28 - 4 = 36 extra
                // bytes.
                LengthNewDacl += (uint)Marshal.SizeOf(typeof(ACCESS_ALLOWED_ACE));
                LengthNewDacl += Win32Sec.GetLengthSid(ptrUSID);
                LengthNewDacl -= (uint)Marshal.SizeOf(typeof(UInt32));
            }

            LengthNewDacl = (LengthNewDacl * (uint)Marshal.SizeOf(typeof(UInt32)) + ((uint)Marshal.SizeOf(typeof(UInt32)) - 1)) / (uint)Marshal.SizeOf(typeof(UInt32));

            // Get memory for new Dacl
            IntPtr Result = MarshalAllocCoTaskMem((int)LengthNewDacl);

            // The ACL starts empty. AddAce and AddAccessAllowedAce fail if it runs out of room,
            // and that failure is thrown.
            if (!Win32Sec.InitializeAcl(Result, LengthNewDacl, Win32Sec.ACL_REVISION))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot InitializeAcl, error: " + w32ex.Message);
            }

            return Result;
        }

        /// <summary>
        /// Builds an absolute descriptor that reuses the old owner and group. The DACL is attached
        /// later by AddNewDacl.
        /// </summary>
        private IntPtr InitNewSD(string AppID, IntPtr ptrSD, IntPtr ptrUSID, uint LengthNewDacl, out uint LengthNewSD)
        {
            LengthNewSD = (uint)Marshal.SizeOf(typeof(SECURITY_DESCRIPTOR)) + LengthNewDacl;

            // Get memory for new SD
            IntPtr Result = MarshalAllocCoTaskMem((int)LengthNewSD);

            // InitializeSecurityDescriptor the new SD and allocate appropriate memory 
            if (!Win32Sec.InitializeSecurityDescriptor(Result, Win32Sec.SECURITY_DESCRIPTOR_REVISION))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot InitializeSecurityDescriptor, error: " + w32ex.Message);
            }

            IntPtr ptrGroupSID = IntPtr.Zero;
            bool lpbGroupDefaulted;
            bool lpbOwnerDefaulted;
            // Only pointers are copied, not the SIDs themselves.
            if (!Win32Sec.GetSecurityDescriptorGroup(ptrSD, out ptrGroupSID, out lpbGroupDefaulted))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot GetSecurityDescriptorGroup, error: " + w32ex.Message);
            }

            if (!Win32Sec.SetSecurityDescriptorGroup(Result, ptrGroupSID, lpbGroupDefaulted))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot SetSecurityDescriptorGroup, error: " + w32ex.Message);
            }

            IntPtr ptrOwnerSID = IntPtr.Zero;
            if (!Win32Sec.GetSecurityDescriptorOwner(ptrSD, out ptrOwnerSID, out lpbOwnerDefaulted))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot GetSecurityDescriptorOwner, error: " + w32ex.Message);
            }
            if (!Win32Sec.SetSecurityDescriptorOwner(Result, ptrOwnerSID, lpbOwnerDefaulted))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot SetSecurityDescriptorOwner, error: " + w32ex.Message);
            }
            return Result;
        }

        /// <summary>
        /// Marks the DACL present and not defaulted. The descriptor now refers to m_ptrNewDacl,
        /// which must outlive SetNewSD.
        /// </summary>
        private void AddNewDacl(string AppID, IntPtr ptrNewSD, IntPtr m_ptrNewDacl)
        {
            // Add new Dacl to new SD
            if (!Win32Sec.SetSecurityDescriptorDacl(ptrNewSD, true, m_ptrNewDacl, false))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot SetSecurityDescriptorDacl, error: " + w32ex.Message);
            }

            // Validate SecurityDescriptor
            if (!Win32Sec.IsValidSecurityDescriptor(ptrNewSD))
                throw new Exception(AppID + " has an invalid Security Descriptor");

            // Test Dacl
            IntPtr ptrAclInformation = MarshalAllocCoTaskMem(Marshal.SizeOf(typeof(ACL_SIZE_INFORMATION)));
            if (!Win32Sec.GetAclInformation(m_ptrNewDacl, ptrAclInformation,
                (UInt32)Marshal.SizeOf(typeof(ACL_SIZE_INFORMATION)), Win32Sec.ACL_SIZE_INFORMATION))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot GetAclInformation, error: " + w32ex.Message);
            }

            ACL_SIZE_INFORMATION info = (ACL_SIZE_INFORMATION)
                Marshal.PtrToStructure(ptrAclInformation, typeof(ACL_SIZE_INFORMATION));
        }

        /// <summary>
        /// Serializes the absolute descriptor to self-relative form and stores it as the AppID's
        /// LaunchPermission.
        /// </summary>
        private void SetNewSD(string AppID, IntPtr ptrNewSD)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                "SOFTWARE\\Classes\\AppID\\" + AppID, true);
            if (key == null)
                throw new Exception(
                 string.Format("Cannot find registry entry for {0}", AppID));

            // Make SelfRelative SD ( C# Marshaler seems not support  Pointer and Length)
            UInt32 dwSDLen = 0;
            IntPtr ptrDefaultSD = IntPtr.Zero;
            // With a zero-length buffer this call fails on purpose and returns the required size
            // in dwSDLen, so its result is ignored.
            Win32Sec.MakeSelfRelativeSD(ptrNewSD, ptrDefaultSD, ref dwSDLen);
            ptrDefaultSD = MarshalAllocCoTaskMem((int)dwSDLen);

            // Copy to blank and valid SecurityDescriptor
            if (!Win32Sec.MakeSelfRelativeSD(ptrNewSD, ptrDefaultSD, ref dwSDLen))
            {
                Win32Exception w32ex = new Win32Exception((int)Win32Sec.GetLastError());
                throw new Exception(AppID + " cannot MakeSelfRelativeSD, error: " + w32ex.Message);
            }
            else
            {
                if (!Win32Sec.IsValidSecurityDescriptor(ptrDefaultSD))
                    throw new Exception(AppID + " has an invalid Security Descriptor");

                UInt32 SDLen = Win32Sec.GetSecurityDescriptorLength(ptrDefaultSD);
                // Length comes from the descriptor itself, not from dwSDLen.
                byte[] ba = new byte[SDLen];
                for (int I = 0; I < ba.Length; I++)
                {
                    ba[I] = Marshal.ReadByte(ptrDefaultSD, I);
                }
                // Free DefaultSD
                MarshalFreeCoTaskMem(ref ptrDefaultSD);

                // A byte[] is stored as REG_BINARY. After a default-based run the AppID has its
                // own value, so later runs read it instead of the default.
                key.SetValue("LaunchPermission", ba);
            }
            key.Close();
        }
        #endregion
    }
}
