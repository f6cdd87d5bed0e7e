using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace PtxUtils
{
	/// <summary>
	/// Reads the Windows registry (which Mono keeps in files).
	/// </summary>
	public static class RegistryU
	{
		private static readonly Dictionary<string, RegistryHive> hives =
			new Dictionary<string, RegistryHive>(StringComparer.OrdinalIgnoreCase)
			{
				{ "hkey_local_machine", RegistryHive.LocalMachine },
				{ "hkey_current_user", RegistryHive.CurrentUser },
				{ "hkey_classes_root", RegistryHive.ClassesRoot },
				{ "hkey_users", RegistryHive.Users }
			};

		/// <summary>
		/// The values of a key as "name=value" lines; none when the key does not exist.
		/// </summary>
		/// <param name="hive">hive's name, e.g. "hkey_local_machine"</param>
		/// <param name="keyPath">path of the key in the hive</param>
		/// <param name="view">a RegistryView value (0 for the default view)</param>
		public static StringList List(string hive, string keyPath, int view)
		{
			var list = new StringList();
			using (var baseKey = RegistryKey.OpenBaseKey(hives[hive], (RegistryView)view))
			using (var key = baseKey.OpenSubKey(keyPath))
			{
				if (key != null)
				{
					foreach (string name in key.GetValueNames())
						list.Add(name + "=" + key.GetValue(name));
				}
			}
			return list;
		}
	}
}
