/*
 * Visual Studio wizard that adds a project item from a template and then expands each [% ... %]
 * directive in its text. Execute creates and opens the item and hands its TextDocument to
 * ProcessDocument, which passes each directive's inner XML to EvaluateFragment and puts the
 * returned text in its place. EvaluateFragment either resolves one variable through
 * EvaluateVariable or gathers pages into _pages and shows frmPage, which writes the answers into
 * _custom_variables. Both collections live as long as the Wizard instance, so pages and answers
 * from one directive stay visible to later ones.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using EnvDTE;
using System.Windows.Forms;
using Thread = System.Threading.Thread;

namespace Norvilin.TemplateManager
{
	[Guid("13BCFA47-E838-4fd1-BC5C-68413CCB1C1B")]
	public class Wizard : IDTWizard
	{
		PageCollection _pages;
		StringStringDictionary _custom_variables;
		string _sProjectname;
		ProjectItems _projitems;
		string _sNewItemDir;
		string _sNewItemName;
		string _sLangInstallDir;
		string _sInstallDir;
		bool _bRunSilent = false;
		string _sTemplateFile = "";

		/// <summary>
		/// Construction fails when the install directory can't be read, because the schema path and
		/// the installdir variable depend on it; any failure, including a missing registry key,
		/// becomes one message.
		/// </summary>
		public Wizard()
		{
			_pages = new PageCollection();
			_custom_variables = new StringStringDictionary();
			try {
				RegistryKey rkHK= Registry.LocalMachine.OpenSubKey ("SOFTWARE")
					.OpenSubKey("Norvilin Software").OpenSubKey("Template Manager");

				_sInstallDir = (string)rkHK.GetValue("InstallDir");
				if (_sInstallDir == null || _sInstallDir.Length == 0) {
					throw new Exception("-");
				}
			} catch {
				throw new Exception("InstallDir not found in the registry!");
			}
		}

		public void Execute(Object Application,
							System.IntPtr hwndOwner, ref Object[] ContextParams,
							ref Object[] CustomParams, ref wizardResult retval)
		{
			DTE applicationObject = (DTE)Application;
			string my_type = (string)ContextParams[0];
			if (String.Compare(my_type, "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", true) == 0) {
			// The wizard is used in an "Add new Item..." scenario. Actually, this happens
			// not that often. A wizard works much "easier" in an "Add from template" scenario.
				string strProjectItemGuid    = (string)ContextParams[1];
				string strProjectName        = (string)ContextParams[2];
				string strProjectPath        = (string)ContextParams[3];
				bool   bResolveVsz           = (bool)ContextParams[4];
				string strFindReplaceDefFile = (string)ContextParams[5];
				bool   bUserCanceled         = (bool)ContextParams[6];

				// return code
				retval = wizardResult.wizardResultFailure;
				return;
			}
			if (String.Compare(my_type, "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", true) == 0) {
				// Project-item template from template
				_sProjectname          = (string)ContextParams[1];
				_projitems             = (ProjectItems)ContextParams[2];
				_sNewItemDir           = (string)ContextParams[3];
				_sNewItemName          = (string)ContextParams[4];
				_sLangInstallDir       = (string)ContextParams[5];
				// The silent flag is optional and is read only when the array has a seventh
				// element.
				if (ContextParams.GetUpperBound(0) >= 6) {
					_bRunSilent = (bool)ContextParams[6];
				}

				// Each custom parameter must look like Key=Value and is split at the first '=' and
				// trimmed, so ' TEMPLATE_FILE = a.cs ' gives key TEMPLATE_FILE and value a.cs.
				// Unknown keys are ignored, and the template name may itself contain directives,
				// which ProcessString expands.
				foreach (string param in CustomParams) {
					int ieq = param.IndexOf("=");
					if (ieq < 0) {
						throw new Exception("Bad parameter format. Expected [Key]=[Value]. Got\n\n" + param);
					}
					string key = param.Substring(0, ieq).Trim();
					string val = param.Substring(ieq + 1).Trim();
					switch (key) {
						case "TEMPLATE_FILE":
							_sTemplateFile = ProcessString(val);
							break;
					}
				}

				ProjectItem projitem;
				Window win;
				Document doc;
				TextDocument td;

				projitem = _projitems.AddFromTemplate(_sTemplateFile, _sNewItemName);


				win = projitem.Open(EnvDTE.Constants.vsViewKindPrimary);
				doc = win.Document;
				td = (TextDocument)doc.Object(@"TextDocument");

				retval = ProcessDocument(td);


				// The path goes in double quotes so that spaces in it stay part of one argument.
				applicationObject.ExecuteCommand("File.OpenFile", @"""" + td.Parent.FullName + @"""");
			} else {
				retval = wizardResult.wizardResultFailure;
			}
		}

		/// <summary>
		/// Expands directives in the document from its start; any exception is shown to the user
		/// and turns into a cancel result.
		/// </summary>
		private wizardResult ProcessDocument(EnvDTE.TextDocument td)
		{
			EnvDTE.EditPoint ep = td.StartPoint.CreateEditPoint();

			// Declare editpoints for begin and end of marker
			EditPoint found_sp = null;
			EditPoint found_ep = null;
			EditPoint end_sp = null;

			// Textranges for textmarkers
			TextRanges tr = null;

			try {
				// Loop until all pairs of markers are found
				while (ep.FindPattern ("[%", (int)vsFindOptions.vsFindOptionsNone, ref found_sp, ref tr)) {
					// After each pass we only want to search for end markers so we
					// can make sure that strings like "% foo & % bar" will not get
					// wedged.
					end_sp = found_sp.CreateEditPoint();

					if (!end_sp.FindPattern("%]", (int)vsFindOptions.vsFindOptionsNone, ref found_ep, ref tr)) {
						throw new Exception("Mismatched directive block! No end marker %] found.");
					}

					// FindPattern leaves ep on the start of [% with found_sp just after it, and
					// end_sp on the start of %] with found_ep just after it, so this reads the
					// inner fragment and the Delete below removes the whole directive, markers
					// included.
					string fragment = found_sp.GetText(end_sp);
					fragment = fragment.Trim();
					string text = EvaluateFragment(fragment);

					ep.Delete(found_ep);
					ep.Insert(text);
					ep.MoveToPoint(found_ep);
				}
				return wizardResult.wizardResultSuccess;
			} catch (Exception e) {
				MessageBox.Show(e.ToString());
				return wizardResult.wizardResultCancel;
			}
		}

		/// <summary>
		/// String form of the same expansion, used for parameter values. For 'a[% x %]b': sp=1,
		/// ep=6, the fragment is Substring(3, 3) trimmed to 'x', and Remove(1, 7) cuts the
		/// directive before the result is inserted at index 1. On error the message is shown and
		/// the string is returned as far as it got.
		/// </summary>
		private string ProcessString(string s)
		{
			try {

				while (s.IndexOf ("[%") >= 0) {
					int sp = s.IndexOf ("[%");
					int sp1 = sp + 2;
					int ep = s.IndexOf ("%]");
					int ep1 = ep + 2;

					if (ep < 0) {
						throw new Exception ("Mismatched directive block! No end marker %] found in '" + s + "'!");
					}

					string fragment = s.Substring (sp1, ep - sp1);
					fragment = fragment.Trim ();
					string text = EvaluateFragment (fragment);

					s = s.Remove(sp, ep1 - sp);
					s = s.Insert(sp, text);
				}
				return s;
			} catch (Exception e) {
				MessageBox.Show(e.ToString());
				return s;
			}
		}

		/// <summary>
		/// Parses a fragment with schema validation, so any schema problem throws through
		/// ValidationHandler. A variable as the very first node yields that variable's value. A
		/// wizard element gives an empty result, shows the page dialog, and throws unless the
		/// dialog closes with OK.
		/// </summary>
		private string EvaluateFragment(string xmlfragment)
		{
			string result = "";

			System.IO.StringReader sr = new System.IO.StringReader(xmlfragment);
			XmlTextReader reader = new XmlTextReader(sr);
			XmlValidatingReader textFileReader = new XmlValidatingReader(reader);
			textFileReader.Schemas.Add("", Path.Combine(_sInstallDir, @"Schemas\schema.xsd"));
			textFileReader.ValidationType = ValidationType.Schema;
			textFileReader.ValidationEventHandler += new
				System.Xml.Schema.ValidationEventHandler(ValidationHandler);

			bool firstnode = true;

			// Check if there is a wizard defined in the code fragment
			Page page = null;
			bool wizard_found = false;

			while (textFileReader.Read() == true) {
				switch (textFileReader.NodeType) {
					case XmlNodeType.Element: // The node is an element.
						switch (textFileReader.Name) {
							case "wizard":
								wizard_found = true;
								break;
							case "page":
								page = new Page();
								break;
							case "title":
								page.title = textFileReader.ReadString();
								break;
							case "description":
								textFileReader.MoveToContent();
								page.description = textFileReader.ReadString();
								break;
							case "variable":
								// Variables after the first node don't produce text; they name the
								// custom variable of the page being built.
								if (firstnode) {
									// Other variables are not allowed 
									result = EvaluateVariable(textFileReader.GetAttribute("type"), textFileReader.GetAttribute("name"));
								} else {
									page.variablename = textFileReader.GetAttribute("name");
								}
								break;
						}
						break;
					case XmlNodeType.EndElement: //Display the end of the element.
						switch (textFileReader.Name) {
							case "page":
								// A page joins the shared list only at its end tag, after its
								// child elements have been read.
								_pages.Add(page);
								page = null;
								break;
						}
						break;
				}
				firstnode = false;
			}

			if (wizard_found) {
				// Display Dialog box
				frmPage dlg = new frmPage();
				dlg.Pages = _pages;
				dlg.CustomVariables = _custom_variables;
				DialogResult dr = dlg.ShowDialog();

				if (dr != DialogResult.OK) {
					// User pressed cancel
					throw new Exception("Wizard cancelled");
				}
			}

			return result;
		}

		/// <summary>
		/// An unknown type gives an empty string, an unknown standard name or missing environment
		/// variable gives a bracketed notice, and a missing custom name gives null.
		/// </summary>
		private string EvaluateVariable(string vartype, string varname)
		{
			string result = "";
			switch (vartype) {
				case "standard":
					switch (varname) {
						case "fullfilename":
							// For directory C:\p and item Foo.cs this gives C:\p\Foo.cs, filename
							// gives Foo.cs and filenamebase gives Foo.
							result = System.IO.Path.Combine(_sNewItemDir, _sNewItemName);
							break;
						case "filename":
							result = System.IO.Path.GetFileName(_sNewItemName);
							break;
						case "filenamebase":
							result = System.IO.Path.GetFileNameWithoutExtension(_sNewItemName);
							break;
						case "directory":
							result = _sNewItemDir;
							break;
						case "fullusername":
							result = GetFullName(System.Environment.UserDomainName + @"\" + System.Environment.UserName);
							break;
						case "namespace":
							try {
								// Get project properties through dynamic property names
								EnvDTE.Property dynProp = _projitems.ContainingProject.Properties.Item("DefaultNamespace");
								result = dynProp.Value as string;
							} catch {
								// Wasn't able to get the appropriate properties
								// We don't throw an exception since the namespace
								// hasn't necessariy been defined.
							}
							break;
						case "domainname":
							result = System.Environment.UserDomainName;
							break;
						case "username":
							result = System.Environment.UserName;
							break;
						case "domainusername":
							WindowsIdentity winUser = WindowsIdentity.GetCurrent();
							result = winUser.Name;
							break;
						case "machinename":
							result = System.Environment.MachineName;
							break;
						case "projectname":
							result = _sProjectname;
							break;
						case "curdate":
							result = System.DateTime.Today.ToShortDateString();
							break;
						case "installdir":
							result = _sInstallDir;
							break;
						default:
							result = "[Unknown standard variable: " + varname + @"]";
							break;
					}
					break;
				case "environment":
					result = System.Environment.GetEnvironmentVariable(varname);
					if (result == null) {
						result = "[Environment variable not found: " + varname + "]";
					}
					break;
				case "custom":
					result = _custom_variables[varname];
					break;
			}

			return result;
		}

		private string GetFullName(string strLogin)
		{
			string userCN = "";
			int i = strLogin.IndexOf('\\');
			if (i == -1)
				i = strLogin.IndexOf('@');
			string strDomain, strUser;

			if (i != -1) {
				strDomain = strLogin.Substring(0, i);
				strUser = strLogin.Substring(i + 1);
			} else {
				strDomain = System.Environment.MachineName;
				strUser = strLogin;
			}

			System.DirectoryServices.DirectoryEntry User = null;
			User = new System.DirectoryServices.DirectoryEntry
				("WinNT://" + strDomain + "/" + strUser);

			System.DirectoryServices.PropertyCollection oDirProperties =
				User.Properties;
			object FullName = oDirProperties["FullName"].Value;
			userCN = FullName.ToString();
			return userCN;
		}

		/// <summary>
		/// Throws on any validation warning or error, which stops EvaluateFragment at the first
		/// schema problem.
		/// </summary>
		private static void ValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs args) 
		{
			string msg = args.Severity.ToString() + " " + args.Message;
			throw new Exception(msg);
		}
	}
}
