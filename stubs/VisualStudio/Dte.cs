// Stand-in for Visual Studio .NET 2003's automation objects (EnvDTE): plain classes with only
// the members that the wizard calls, each named after the EnvDTE interface it stands for.
// StandIn hands them out as those interfaces.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
	// Serves a stand-in as the EnvDTE interface of its class's name, calling it by member name
	public class StandIn : RealProxy
	{
		object _target;

		StandIn(object target) : base(typeof(EnvDTE.DTE).Assembly.GetType("EnvDTE." + target.GetType().Name))
		{
			_target = target;
		}

		public static object Wrap(object o)
		{
			if (o == null || o.GetType().Namespace != typeof(StandIn).Namespace) {
				return o;
			}
			return new StandIn(o).GetTransparentProxy();
		}

		static object Unwrap(object o)
		{
			if (o != null && RemotingServices.IsTransparentProxy(o)) {
				return ((StandIn)RemotingServices.GetRealProxy(o))._target;
			}
			return o;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			for (int i = 0; i < args.Length; i++) {
				args[i] = Unwrap(args[i]);
			}
			try {
				object ret = _target.GetType().GetMethod(call.MethodName).Invoke(_target, args);
				for (int i = 0; i < args.Length; i++) {
					args[i] = Wrap(args[i]);
				}
				return new ReturnMessage(Wrap(ret), args, args.Length, call.LogicalCallContext, call);
			} catch (TargetInvocationException e) {
				return new ReturnMessage(e.InnerException, call);
			}
		}
	}

	public class DTE
	{
		ArrayList _documents = new ArrayList();

		public Document OpenDocument(string sFile)
		{
			Document doc = new Document(sFile);
			_documents.Add(doc);
			return doc;
		}

		public void ExecuteCommand(string sCommand, string sArgs)
		{
			// Only File.OpenFile is accepted here, and for it the matching opened document's text
			// is written to the console instead of opening an editor; any other command throws,
			// whereas Visual Studio runs every command it has available.
			if (sCommand != "File.OpenFile") {
				throw new ArgumentException("Command not available: " + sCommand);
			}
			foreach (Document doc in _documents) {
				if (doc.FullName == sArgs.Trim('"')) {
					Console.Write(doc.Text.Text);
				}
			}
		}

		public void SaveAll()
		{
			foreach (Document doc in _documents) {
				File.WriteAllText(doc.FullName, doc.Text.Text);
			}
		}
	}

	public class ProjectItems
	{
		DTE _dte;
		string _sDir;

		public ProjectItems(DTE dte, string sDir)
		{
			_dte = dte;
			_sDir = sDir;
		}

		public Project ContainingProject {
			get { return new Project(Path.GetFileName(_sDir)); }
		}

		// Copies the template into the project under the new name
		public ProjectItem AddFromTemplate(string FileName, string Name)
		{
			string file = Path.Combine(_sDir, Name);
			File.Copy(FileName, file, true);
			return new ProjectItem(_dte, file);
		}
	}

	public class Project
	{
		Properties _properties = new Properties();

		public Project(string sName)
		{
			// The project carries one property, DefaultNamespace, set to the project folder's
			// name; a Visual Studio project has many properties, and its default namespace is a
			// project setting, not always the folder's name.
			_properties.Values["DefaultNamespace"] = sName;
		}

		public Properties Properties {
			get { return _properties; }
		}
	}

	public class Properties
	{
		public Hashtable Values = new Hashtable();

		public Property Item(object index)
		{
			if (!Values.Contains(index)) {
				throw new ArgumentException("No such property: " + index);
			}
			return new Property(Values[index]);
		}
	}

	public class Property
	{
		object _value;

		public Property(object value)
		{
			_value = value;
		}

		public object Value {
			get { return _value; }
		}
	}

	public class ProjectItem
	{
		DTE _dte;
		string _sFile;

		public ProjectItem(DTE dte, string sFile)
		{
			_dte = dte;
			_sFile = sFile;
		}

		public Window Open(string ViewKind)
		{
			return new Window(_dte.OpenDocument(_sFile));
		}
	}

	public class Window
	{
		Document _doc;

		public Window(Document doc)
		{
			_doc = doc;
		}

		public Document Document {
			get { return _doc; }
		}
	}

	public class Document
	{
		string _sFile;
		public TextDocument Text;

		public Document(string sFile)
		{
			_sFile = sFile;
			Text = new TextDocument(this, File.ReadAllText(sFile));
		}

		public string FullName {
			get { return _sFile; }
		}

		public object Object(string ModelKind)
		{
			return Text;
		}
	}

	// The document's text; its edit points are live, an edit shifts every point behind it
	public class TextDocument
	{
		public string Text;
		Document _parent;
		ArrayList _points = new ArrayList();

		public TextDocument(Document parent, string sText)
		{
			_parent = parent;
			Text = sText;
		}

		public Document Parent {
			get { return _parent; }
		}

		public EditPoint StartPoint {
			get { return NewPoint(0); }
		}

		internal EditPoint NewPoint(int iPos)
		{
			EditPoint point = new EditPoint(this, iPos);
			_points.Add(point);
			return point;
		}

		internal void Insert(int iPos, string sText)
		{
			Text = Text.Insert(iPos, sText);
			foreach (EditPoint point in _points) {
				if (point.Pos >= iPos) {
					point.Pos += sText.Length;
				}
			}
		}

		internal void Delete(int iStart, int iEnd)
		{
			Text = Text.Remove(iStart, iEnd - iStart);
			foreach (EditPoint point in _points) {
				if (point.Pos > iEnd) {
					point.Pos -= iEnd - iStart;
				} else if (point.Pos > iStart) {
					point.Pos = iStart;
				}
			}
		}
	}

	public class EditPoint
	{
		TextDocument _td;
		internal int Pos;

		internal EditPoint(TextDocument td, int iPos)
		{
			_td = td;
			Pos = iPos;
		}

		public EditPoint CreateEditPoint()
		{
			return _td.NewPoint(Pos);
		}

		// Literal search forward; the point moves to the match, EndPoint to its end
		public bool FindPattern(string Pattern, int vsFindOptionsValue, ref EditPoint EndPoint, ref object Tags)
		{
			// vsFindOptionsValue and Tags are ignored, so the search is always ordinal and
			// forward; EnvDTE's FindPattern applies the given vsFindOptions flags, such as match
			// case or regular expression.
			int found = _td.Text.IndexOf(Pattern, Pos, StringComparison.Ordinal);
			if (found < 0) {
				return false;
			}
			Pos = found;
			EndPoint = _td.NewPoint(found + Pattern.Length);
			return true;
		}

		public string GetText(EditPoint PointOrCount)
		{
			return _td.Text.Substring(Math.Min(Pos, PointOrCount.Pos), Math.Abs(Pos - PointOrCount.Pos));
		}

		public void Delete(EditPoint PointOrCount)
		{
			_td.Delete(Math.Min(Pos, PointOrCount.Pos), Math.Max(Pos, PointOrCount.Pos));
		}

		public void Insert(string Text)
		{
			if (Text != null) {
				_td.Insert(Pos, Text);
			}
		}

		public void MoveToPoint(EditPoint Point)
		{
			Pos = Point.Pos;
		}
	}
}
