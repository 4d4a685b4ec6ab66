// Stand-in for Visual Studio .NET 2003 (devenv.exe), not Visual Studio itself.
// "devenv /setup" records the item template folders as VS's setup leaves them;
// "devenv <file.vsz> <project folder> <new item name>" is Add New Item on that .vsz.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using EnvDTE;
using Microsoft.Win32;

namespace VisualStudio
{
	public class Program
	{
		static string _sDir = AppDomain.CurrentDomain.BaseDirectory;

		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0] == "/setup") {
				Setup();
				return 0;
			}
			if (args.Length != 3) {
				Console.Error.WriteLine("Usage: devenv /setup | devenv <file.vsz> <project folder> <new item name>");
				return 1;
			}
			DTE dte = new DTE();
			Console.WriteLine(AddNewItem(dte, args[0], args[1], args[2]));
			dte.SaveAll();
			return 0;
		}

		// The item template folders of C#, VB and C++, each beside devenv
		static void Setup()
		{
			string[] projects = {
				"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "CSharpProjectItems",
				"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "VBProjectItems",
				"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", "VCProjectItems" };
			for (int i = 0; i < projects.Length; i += 2) {
				string dir = Directory.CreateDirectory(Path.Combine(_sDir, projects[i + 1])).FullName;
				RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\7.1\Projects\" + projects[i]);
				rk.SetValue("ItemTemplatesDir", dir);
				rk.Close();
				Console.WriteLine(projects[i] + " ItemTemplatesDir = " + dir);
			}
		}

		// Runs the wizard that the .vsz names, as Add New Item does
		public static wizardResult AddNewItem(DTE dte, string sVszFile, string sProjectDir, string sNewItemName)
		{
			string wizard_name = null;
			ArrayList custom_params = new ArrayList();
			foreach (string line in File.ReadAllLines(sVszFile)) {
				if (line.StartsWith("Wizard=")) {
					wizard_name = line.Substring(7).Trim();
				} else if (line.StartsWith("Param=")) {
					custom_params.Add(line.Substring(6).Trim().Trim('"'));
				}
			}
			IDTWizard wizard = (IDTWizard)Activator.CreateInstance(FindType(wizard_name));

			string project_dir = Path.GetFullPath(sProjectDir).TrimEnd(Path.DirectorySeparatorChar);
			object[] context = { "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", Path.GetFileName(project_dir),
				StandIn.Wrap(new ProjectItems(dte, project_dir)), project_dir, sNewItemName, _sDir, false };
			object[] custom = custom_params.ToArray();
			wizardResult result = wizardResult.wizardResultFailure;
			// The owner window handle is always zero here, where Visual Studio passes its own main
			// window.
			wizard.Execute(StandIn.Wrap(dte), IntPtr.Zero, ref context, ref custom, ref result);
			return result;
		}

		// The ProgID is the full type name; the wizard's assembly lies beside devenv
		static Type FindType(string sProgId)
		{
			foreach (string file in Directory.GetFiles(_sDir, "*.dll")) {
				Type type = Assembly.LoadFrom(file).GetType(sProgId);
				if (type != null) {
					return type;
				}
			}
			throw new Exception("Wizard not registered: " + sProgId);
		}
	}
}
