/*
 * Helpers shared by the tests: a registry kept under a fresh temp folder, new temp folders,
 * registry writes, and a timer that plays the user on modal windows. Test parallelization is off
 * because the registry path, the InstallDir value and the open forms are shared by the whole
 * process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norvilin.TemplateManager.Tests
{
	// The registry, folders and user of the tests' own
	static class Machine
	{
		/// <summary>
		/// Four levels up from the test binaries' folder.
		/// </summary>
		public static string Src = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src"));

		static Machine()
		{
			// Mono reads MONO_REGISTRY_PATH for its registry location; setting it here points
			// every Registry call of the run at a new empty temp folder.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewDir());
		}

		public static string NewDir()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ntm-" + Guid.NewGuid().ToString("N"))).FullName;
		}

		public static void SetValue(string sKey, string sName, string sValue)
		{
			RegistryKey rk = Registry.LocalMachine.CreateSubKey(sKey);
			// A null value deletes the name, and passing false means a missing name raises no
			// error; WizardTests uses this to remove InstallDir.
			if (sValue == null) {
				rk.DeleteValue(sName, false);
			} else {
				rk.SetValue(sName, sValue);
			}
			rk.Close();
		}

		public static void SetInstallDir(string sDir)
		{
			SetValue(@"SOFTWARE\Norvilin Software\Template Manager", "InstallDir", sDir);
		}

		// The user: each step acts on the window on top, one a tick, while the code waits on it
		public static void Answer(params Action<Form>[] steps)
		{
			// Answer must be called before the code opens its dialog: a WinForms Timer ticks on
			// the UI thread, so it keeps firing while a modal dialog runs its message loop.
			Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				FormCollection forms = Application.OpenForms;
				if (queue.Count == 0) {
					timer.Stop();
				} else if (forms.Count > 0 && forms[forms.Count - 1].Visible) {
					queue.Dequeue()(forms[forms.Count - 1]);
				}
			};
			timer.Start();
		}

		// A control found by its name or its text
		public static Control Find(Control parent, string sKey)
		{
			// The search is depth-first and returns the first control whose Name or Text matches,
			// or null when nothing matches.
			foreach (Control c in parent.Controls) {
				if (c.Name == sKey || c.Text == sKey) {
					return c;
				}
				Control found = Find(c, sKey);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public static Action<Form> Press(string sButton)
		{
			return delegate(Form f) { ((Button)Find(f, sButton)).PerformClick(); };
		}
	}
}
