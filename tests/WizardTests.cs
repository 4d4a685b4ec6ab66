/*
 * Drives the wizard through the devenv stub's AddNewItem. Each test has its own install folder,
 * registered as InstallDir, and a project folder named Shop. AddNewItem writes Item.txt and
 * Item.vsz into the install folder, runs the wizard for Customer.cs, saves, and returns the saved
 * text. Dialogs are answered through Machine.Answer queued before the call, because the wizard
 * blocks until they close.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using EnvDTE;
using VisualStudio;
using Xunit;

namespace Norvilin.TemplateManager.Tests
{
	public class WizardTests
	{
		string _sInstallDir;
		string _sProjectDir;

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets fresh folders and its own
		/// InstallDir value.
		/// </summary>
		public WizardTests()
		{
			_sInstallDir = Machine.NewDir();
			Directory.CreateDirectory(Path.Combine(_sInstallDir, "Schemas"));
			File.Copy(Path.Combine(Machine.Src, "Schemas/schema.xsd"), Path.Combine(_sInstallDir, "Schemas/schema.xsd"));
			Machine.SetInstallDir(_sInstallDir);
			// The folder name Shop is what the namespace and projectname variables are expected to
			// give.
			_sProjectDir = Path.Combine(Machine.NewDir(), "Shop");
			Directory.CreateDirectory(_sProjectDir);
		}

		// Add New Item, as devenv runs it, on a template and .vsz of the test's own
		wizardResult AddNewItem(string sTemplate, string sParam, out string sItem)
		{
			File.WriteAllText(Path.Combine(_sInstallDir, "Item.txt"), sTemplate);
			string vsz = Path.Combine(_sInstallDir, "Item.vsz");
			// The stub resolves the Wizard= line as a type name in the dlls beside it and passes
			// the Param= value with its quotes trimmed.
			File.WriteAllText(vsz, "VSWIZARD 7.0\nWizard=Norvilin.TemplateManager.Wizard\nParam=\"" + sParam + "\"\n");
			VisualStudio.DTE dte = new VisualStudio.DTE();
			wizardResult result = VisualStudio.Program.AddNewItem(dte, vsz, _sProjectDir, "Customer.cs");
			dte.SaveAll();
			// The wizard edits the document in memory; only SaveAll writes it, so the file is read
			// after that call.
			sItem = File.ReadAllText(Path.Combine(_sProjectDir, "Customer.cs"));
			return result;
		}

		wizardResult AddNewItem(string sTemplate, out string sItem)
		{
			// The default parameter points TEMPLATE_FILE at Item.txt through the installdir
			// variable, so it only works once InstallDir is set.
			return AddNewItem(sTemplate, "TEMPLATE_FILE=[%<variable type='standard' name='installdir'/>%]\\Item.txt", out sItem);
		}

		static string Standard(string sName)
		{
			return "[%<variable type=\"standard\" name=\"" + sName + "\"/>%]";
		}

		[Fact]
		public void ReplacesEachVariable()
		{
			Environment.SetEnvironmentVariable("NTM_SET", "set value");
			string[] names = { "fullfilename", "filename", "filenamebase", "directory", "namespace", "domainname", "username",
				"domainusername", "machinename", "projectname", "curdate", "installdir", "nosuch" };
			string template = "";
			foreach (string name in names) {
				template += name + "=" + Standard(name) + "\n";
			}
			template += "[%<variable type=\"environment\" name=\"NTM_SET\"/>%] [%<variable type=\"environment\" name=\"NTM_UNSET\"/>%]";

			string item;
			Assert.Equal(wizardResult.wizardResultSuccess, AddNewItem(template, out item));
			// The values follow the order of names; for example, filenamebase of Customer.cs gives
			// "Customer", and directory gives the Shop folder.
			string[] values = { Path.Combine(_sProjectDir, "Customer.cs"), "Customer.cs", "Customer", _sProjectDir, "Shop",
				Environment.UserDomainName, Environment.UserName, WindowsIdentity.GetCurrent().Name, Environment.MachineName,
				"Shop", DateTime.Today.ToShortDateString(), _sInstallDir, "[Unknown standard variable: nosuch]" };
			string expected = "";
			for (int i = 0; i < names.Length; i++) {
				expected += names[i] + "=" + values[i] + "\n";
			}
			// An unknown standard variable and an unset environment variable each become a
			// bracketed message in the item text instead of stopping the wizard.
			Assert.Equal(expected + "set value [Environment variable not found: NTM_UNSET]", item);
		}

		[Fact]
		public void ErrorsEndTheItem()
		{
			string item;
			Machine.Answer(Machine.Press("OK"));
			// Removing "%]" leaves the tag unterminated; the error dialog must be closed with OK
			// before the result comes back as Cancel.
			Assert.Equal(wizardResult.wizardResultCancel, AddNewItem("class " + Standard("filenamebase").Replace("%]", ""), out item));
			Machine.Answer(Machine.Press("OK"));
			Assert.Equal(wizardResult.wizardResultCancel, AddNewItem("[%<variable type=\"bogus\" name=\"x\"/>%]", out item));

			// A parameter without "=" throws instead of returning a result.
			Exception e = Assert.Throws<Exception>(() => AddNewItem("", "TEMPLATE_FILE", out item));
			Assert.StartsWith("Bad parameter format", e.Message);

			// The first context GUID differs from the one the devenv stub passes, and with it the
			// wizard reports failure.
			object[] context = { "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", "{guid}", "Shop", _sProjectDir, false, "", false };
			object[] custom = { };
			wizardResult result = wizardResult.wizardResultSuccess;
			new Wizard().Execute(null, IntPtr.Zero, ref context, ref custom, ref result);
			Assert.Equal(wizardResult.wizardResultFailure, result);

			Machine.SetInstallDir(null);
			// Once InstallDir is deleted, the constructor itself throws.
			e = Assert.Throws<Exception>(() => new Wizard());
			Assert.Equal("InstallDir not found in the registry!", e.Message);
		}

		[Fact]
		public void PagesAskForTheCustomVariables()
		{
			string template = "[%<wizard>"
				+ "<page><title>Table</title><description>The table</description><variable name=\"table\"/></page>"
				+ "<page><title>Author</title><description>Who writes it</description><variable name=\"author\"/></page>"
				+ "</wizard>%]table=[%<variable type=\"custom\" name=\"table\"/>%] author=[%<variable type=\"custom\" name=\"author\"/>%]";
			string shown_again = null;
			// The steps type ORDERS, go Next and back, read the field again, go Next, type Jane
			// and finish; shown_again proves that going back keeps the value entered.
			Machine.Answer(
				delegate(Form f) { Machine.Find(f, "textValue").Text = "ORDERS"; },
				Machine.Press("cmbNext"),
				Machine.Press("cmbPrevious"),
				delegate(Form f) { shown_again = Machine.Find(f, "textValue").Text; },
				Machine.Press("cmbNext"),
				delegate(Form f) { Machine.Find(f, "textValue").Text = "Jane"; },
				Machine.Press("cmbNext"));
			string item;
			Assert.Equal(wizardResult.wizardResultSuccess, AddNewItem(template, out item));
			Assert.Equal("ORDERS", shown_again);
			Assert.Equal("table=ORDERS author=Jane", item);

			// Cancel on the first page, then OK on the dialog that follows, gives a Cancel result.
			Machine.Answer(Machine.Press("cmbCancel"), Machine.Press("OK"));
			Assert.Equal(wizardResult.wizardResultCancel, AddNewItem(template, out item));
		}
	}
}
