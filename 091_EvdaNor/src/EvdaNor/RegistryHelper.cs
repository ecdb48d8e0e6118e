using System;
using Microsoft.Win32;

namespace EvdaNor
{
	public class RegistryHelper
	{
		public static bool regDoes_Key_Exist(RegistryKey rkey, string path)
		{
			using (RegistryKey registryKey = rkey.OpenSubKey(path, false))
			{
				return registryKey != null;
			}
		}

		public static RegistryKey regCreate_A_Key(RegistryKey RootKey, string strRegKeyPath)
		{
			try
			{
				RegistryKey registryKey = RootKey.CreateSubKey(strRegKeyPath);
				return registryKey;
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static object regQuery_A_Key(RegistryKey RootKey, string strRegKeyPath, string strRegSubKey)
		{
			using (RegistryKey registryKey = RootKey.OpenSubKey(strRegKeyPath))
			{
				return registryKey.GetValue(strRegSubKey);
			}
		}

		public static void regCreate_Key_Value(RegistryKey RootKey, string strRegKeyPath, string strRegSubKey, object varRegData, bool ForceToString)
		{
			using (RegistryKey registryKey = RootKey.OpenSubKey(strRegKeyPath, writable: true))
			{
				RegistryValueKind valueKind = ((!ForceToString) ? ((!(varRegData.GetType() == typeof(int))) ? RegistryValueKind.String : RegistryValueKind.DWord) : RegistryValueKind.String);
				registryKey.SetValue(strRegSubKey, varRegData, valueKind);
			}
		}

		public static bool regDelete_Sub_Key(RegistryKey lngRootKey, string strRegKeyPath, string strRegSubKey)
		{
			bool result = false;
			if (regDoes_Key_Exist(lngRootKey, strRegKeyPath))
			{
				RegistryKey registryKey = lngRootKey.OpenSubKey(strRegKeyPath, writable: true);
				registryKey.DeleteValue(strRegSubKey, throwOnMissingValue: false);
				result = true;
				registryKey.Close();
			}
			return result;
		}

		public static bool regDelete_A_Key(RegistryKey lngRootKey, string strRegKeyPath, string strRegKeyName)
		{
			bool result = false;
			if (regDoes_Key_Exist(lngRootKey, strRegKeyPath))
			{
				RegistryKey registryKey = lngRootKey.OpenSubKey(strRegKeyPath, writable: true);
				registryKey.DeleteSubKeyTree(strRegKeyName);
				result = true;
			}
			return result;
		}
	}
}
