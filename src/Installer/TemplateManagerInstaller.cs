/*
 * Installer that, after the base install, reads the product's install directory from the registry
 * and the item-templates directories of three project types, then copies the bundled template
 * files into a subfolder of each templates directory it found. GetPaths must run before the copy
 * steps, because the three path fields it fills decide which languages get copied, and a null
 * field skips that language. CopyAllFiles asks the user before it overwrites any file that already
 * exists in the target.
 */
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norvilin.TemplateManager.Installer
{
	[RunInstaller(true)]
	public class TemplateManagerInstaller : System.Configuration.Install.Installer
	{
		/// <summary>
		/// Item-templates directories read by GetPaths; each is null when its registry key is
		/// missing, which makes OnAfterInstall skip that language.
		/// </summary>
		string _sCSProjItemPath;
		string _sVBProjItemPath;
		string _sCPPProjItemPath;

		public TemplateManagerInstaller()
		{
		}
		/// <summary>
		/// The copy work happens in OnAfterInstall; these overrides only pass through to the base
		/// installer.
		/// </summary>
		public override void Install(IDictionary stateSaver)
		{
			base.Install (stateSaver);
		}
		public override void Commit (System.Collections.IDictionary savedState)
		{
			base.Commit(savedState);
		}
		public override void Rollback (System.Collections.IDictionary savedState)
		{
			base.Rollback (savedState);
		}
		public override void Uninstall (System.Collections.IDictionary savedState)
		{
			base.Uninstall (savedState);
		}

		private void GetPaths()
		{
			// Get CSProj Path from Registry
			RegistryKey rkProj = Registry.LocalMachine.OpenSubKey("SOFTWARE")
				.OpenSubKey("Microsoft").OpenSubKey("VisualStudio").OpenSubKey("7.1").OpenSubKey("Projects")
				.OpenSubKey("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");
			// A missing final key gives null here, and GetValue also returns null for a missing
			// value, so either case turns that language off.
			_sCSProjItemPath = rkProj == null ? null : (string)rkProj.GetValue("ItemTemplatesDir");

			// VBProjProj
			rkProj = Registry.LocalMachine.OpenSubKey("SOFTWARE")
				.OpenSubKey("Microsoft").OpenSubKey("VisualStudio").OpenSubKey("7.1").OpenSubKey("Projects")
				.OpenSubKey("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");
			_sVBProjItemPath = rkProj == null ? null : (string)rkProj.GetValue("ItemTemplatesDir");

			// CPProj
			rkProj = Registry.LocalMachine.OpenSubKey("SOFTWARE")
				.OpenSubKey("Microsoft").OpenSubKey("VisualStudio").OpenSubKey("7.1").OpenSubKey("Projects")
				.OpenSubKey("{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}");
			_sCPPProjItemPath = rkProj == null ? null : (string)rkProj.GetValue("ItemTemplatesDir");
		}

		private void CopyAllFiles(string sSourceDir, string sDestDir)
		{
			if (Directory.Exists(sDestDir) == false) {
				// Create target dir
				Directory.CreateDirectory(sDestDir);
			}
			// Only the top-level files of the source directory are copied; its subdirectories are
			// not walked.
			foreach (string file_name in Directory.GetFiles(sSourceDir)) {
				string full_file_name = Path.Combine(sDestDir, Path.GetFileName(file_name));
				if (File.Exists(full_file_name)) {
					DialogResult dr = MessageBox.Show("The file\n\n" + full_file_name + "\n\nalready exists. Overwrite?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (dr == DialogResult.No) {
						// Skip file
						continue;
					}
				}
				// Overwrite is true because either no file existed or the user has just agreed to
				// replace it.
				File.Copy(file_name, full_file_name, true);
			}
		}

		protected override void OnAfterInstall(System.Collections.IDictionary savedState) 
		{
			base.OnAfterInstall (savedState);
			// Fills the three path fields that the checks below depend on.
			GetPaths();
			RegistryKey rkHK= Registry.LocalMachine.OpenSubKey ("SOFTWARE")
				.OpenSubKey("Norvilin Software").OpenSubKey("Template Manager");

			string dir_name = (string)rkHK.GetValue("InstallDir");

			string source_dir, target_dir;
			// Copy CS Templates, where VS has the language
			if (_sCSProjItemPath != null) {
				source_dir = Path.Combine(dir_name, @"VSZ files\CSharp\Project Items\Norvilin Template Manager");
				target_dir = Path.Combine(_sCSProjItemPath, "Norvilin Template Manager");
				CopyAllFiles(source_dir, target_dir);
			}
			// Copy VisualBasic Templates
			if (_sVBProjItemPath != null) {
				source_dir = Path.Combine(dir_name, @"VSZ files\VB\Project Items\Norvilin Template Manager");
				target_dir = Path.Combine(_sVBProjItemPath, "Norvilin Template Manager");
				CopyAllFiles(source_dir, target_dir);
			}
			// Copy CPP Templates
			if (_sCPPProjItemPath != null) {
				source_dir = Path.Combine(dir_name, @"VSZ files\VC++\Project Items\Norvilin Template Manager");
				target_dir = Path.Combine(_sCPPProjItemPath, "Norvilin Template Manager");
				CopyAllFiles(source_dir, target_dir);
			}
		}
	}
}
