/*
 * Runs the installer's after-install step against the tests' own registry and folders. It checks
 * that each language with an ItemTemplatesDir gets its Class.vsz. It then checks that answering No
 * to the three prompts keeps an edited copy, and answering Yes replaces it.
 */
using System.Collections;
using System.IO;
using Norvilin.TemplateManager.Installer;
using Xunit;

namespace Norvilin.TemplateManager.Tests
{
	public class InstallerTests
	{
		// The custom action as installutil runs it after the install
		class CustomAction : TemplateManagerInstaller
		{
			public void RunAfterInstall()
			{
				// OnAfterInstall is protected, so this subclass exposes it; an empty Hashtable is
				// passed as the saved state.
				OnAfterInstall(new Hashtable());
			}
		}

		[Fact]
		public void CopiesTheVszFilesAndAsksBeforeOverwriting()
		{
			string vs = Machine.NewDir();
			string[] languages = {
				"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "CSharp",
				"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "VB",
				"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", "VC++" };
			// With InstallDir at src, the .vsz files are read from src/VSZ
			// files/<language>/Project Items/..., as the comparison below expects.
			Machine.SetInstallDir(Machine.Src);

			// VS with C# alone: C# still gets its file
			Machine.SetValue(@"SOFTWARE\Microsoft\VisualStudio\7.1\Projects\" + languages[0], "ItemTemplatesDir", Path.Combine(vs, "CSharp alone"));
			new CustomAction().RunAfterInstall();
			Assert.True(File.Exists(Path.Combine(vs, "CSharp alone/Norvilin Template Manager/Class.vsz")));

			for (int i = 0; i < languages.Length; i += 2) {
				Machine.SetValue(@"SOFTWARE\Microsoft\VisualStudio\7.1\Projects\" + languages[i], "ItemTemplatesDir", Path.Combine(vs, languages[i + 1]));
			}
			new CustomAction().RunAfterInstall();
			string[] copied = new string[3];
			for (int i = 0; i < 3; i++) {
				// Index 2 * i + 1 picks the folder name from the GUID/name pairs, e.g. i = 1 gives
				// languages[3], "VB".
				copied[i] = Path.Combine(vs, languages[2 * i + 1] + "/Norvilin Template Manager/Class.vsz");
				Assert.Equal(File.ReadAllText(Path.Combine(Machine.Src, "VSZ files/" + languages[2 * i + 1] + "/Project Items/Norvilin Template Manager/Class.vsz")), File.ReadAllText(copied[i]));
			}

			File.WriteAllText(copied[0], "changed");
			Machine.Answer(Machine.Press("No"), Machine.Press("No"), Machine.Press("No"));
			new CustomAction().RunAfterInstall();
			Assert.Equal("changed", File.ReadAllText(copied[0]));

			Machine.Answer(Machine.Press("Yes"), Machine.Press("Yes"), Machine.Press("Yes"));
			new CustomAction().RunAfterInstall();
			// After Yes the edited file is overwritten again, so "changed" is gone and the copied
			// .vsz text mentions Class.cs.
			Assert.Contains("Class.cs", File.ReadAllText(copied[0]));
		}
	}
}
