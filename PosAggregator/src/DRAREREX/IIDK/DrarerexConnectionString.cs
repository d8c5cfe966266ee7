using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace DRAREREX.IIDK
{
	static public class DrarerexConnectionString
	{
		private const string MODULES = @"modules";
		private const string CONNECTIONSTRINGDLL = @"cs.dll";

		static DrarerexConnectionString()
		{
			string path = Assembly.GetAssembly(typeof(DrarerexConnectionString)).Location;

			string dllLocation = Path.GetDirectoryName(path);

			// The folder name is compared case-insensitively and only when cs.dll is absent beside
			// this assembly.
			if (!File.Exists(Path.Combine(dllLocation, CONNECTIONSTRINGDLL)) &&
				dllLocation.EndsWith(MODULES, StringComparison.InvariantCultureIgnoreCase))
			{
				//The dll should not be placed inside the modules directory.
				//We can't force anyone to do anything, in case of a rewrite of the installation
				//Use this.
				SetDllDirectory(Path.GetDirectoryName(dllLocation));
			}
		}

		static public string Get(string value)
		{
			try
			{
				// Capacity is 1024 * 10 = 10240 characters for the native call to fill.
				StringBuilder str = new StringBuilder(1024 * 10);
				GetData(value, str);
				return str.ToString();
			}
			catch (Exception ex)
			{
				// Any failure shows a message box and yields an empty string, so callers never see
				// the exception.
				MessageBox.Show(ex.Message, ex.Source);
			}
			return string.Empty;
		}

		[DllImport(CONNECTIONSTRINGDLL, EntryPoint = "GetData2")]
		static extern void GetData([MarshalAs(UnmanagedType.LPStr)] string value, StringBuilder str);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool SetDllDirectory(string lpPathName);
	}
}
