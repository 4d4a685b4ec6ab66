// Stand-in for Windows Installer running this product's setup, not Windows Installer itself.
// "setup <install folder>" records InstallDir as the setup does, then runs the custom action
// through Mono's installutil.exe.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Setup
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 1) {
				Console.Error.WriteLine("Usage: setup <install folder>");
				return 1;
			}
			RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Norvilin Software\Template Manager");
			rk.SetValue("InstallDir", Path.GetFullPath(args[0]));
			rk.Close();

			// installutil takes a name starting with / for an option: run it beside the dll
			ProcessStartInfo psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe Norvilin.TemplateManager.Installer.dll");
			psi.UseShellExecute = false;
			psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Process installutil = Process.Start(psi);
			installutil.WaitForExit();
			return installutil.ExitCode;
		}
	}
}
