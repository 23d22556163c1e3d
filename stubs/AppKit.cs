// Stand-in for the host application's TELTATRO.AppKit (editors, alerts, commands, strings),
// which can't be had here: only the members that the add-on, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The host's editor tree: the main editor holds the contained editors opened on files.
	/// </summary>
	public class Editor
	{
		private Editor mRootEditor;
		private string mKind;
		private CatapultProject mProject;
		private List<Editor> mContainedEditors = new List<Editor>();
		private Editor mActiveContainedEditor;
		private UA mUA = new UA();
		public UA UA {
			get { return mUA; }
		}
		public Editor RootEditor {
			get { return mRootEditor == null ? this : mRootEditor; }
		}
		private Url mCurrentUrl;
		public  Url CurrentUrl {
			get { return mCurrentUrl; }
		}
		
		// the main editor of a project
		public Editor(CatapultProject project)
		{
			mProject = project;
			mKind = "main";
		}
		
		protected Editor(Editor root, string kind, Url url)
		{
			mRootEditor = root;
			mKind = kind;
			mCurrentUrl = url;
		}
		
		public bool Opens(string kind)
		{
			return mKind == kind;
		}
		
		public Editor FindContainedEditor(Url url)
		{
			return RootEditor.mContainedEditors.Find(ed => ed.CurrentUrl.Equals(url));
		}
		
		public Editor FindActiveContainedEditor()
		{
			return RootEditor.mActiveContainedEditor;
		}
		
		// Reuses the editor already open for that path; either way it now shows the url handed in.
		public Editor OpenContainedEditor(Url url, bool activate)
		{
			Editor root = RootEditor;
			Editor ed = FindContainedEditor(url);
			if(ed == null) {
				ed = url.HasExtensionIn("fltoc") ? new TocEditor(root, url, root.mProject) : new Editor(root, "topic", url);
				root.mContainedEditors.Add(ed);
			}
			ed.mCurrentUrl = url;
			if(activate) {
				root.mActiveContainedEditor = ed;
			}
			return ed;
		}
	}
	
	/// <summary>
	/// An editor on a TOC file, searching its own copy of the file.
	/// </summary>
	public class TocEditor : Editor, ILinkContainer
	{
		private CatapultTocFile mToc;
		
		public TocEditor(Editor root, Url url, CatapultProject project) : base(root, "toc", url)
		{
			mToc = project.TryLoadToc(url);
		}
		
		public string GetSelectionForLink(IUrl url)
		{
			return mToc == null || mToc.XmlLoadException != null ? null : mToc.GetSelectionForLink(url);
		}
	}
	
	public interface ILinkContainer
	{
		string GetSelectionForLink(IUrl url);
	}
	
	/// <summary>
	/// The user alert; here it prints its message to standard output.
	/// </summary>
	public class UA
	{
		private string mMessage;
		public  string Message {
			get { return mMessage; }
		}
		
		public void Format(string format, params object[] args)
		{
			mMessage = string.Format(format, args);
		}
		
		public void ConfirmOK()
		{
			Console.WriteLine(mMessage);
		}
	}
	
	public class ExecContext
	{
		public ExecContext()
		{
		}
		
		public ExecContext(Dialog dialog)
		{
		}
	}
	
	public class ResponderController
	{
		private ExecContext mExecContext = new ExecContext();
		public  ExecContext ExecContext {
			get { return mExecContext; }
			set { mExecContext = value; }
		}
		
		public ResponderController(Editor e)
		{
		}
	}
	
	public class Command
	{
	}
	
	public class FileLocateInTocCommand : Command
	{
	}
	
	public class CommandContext
	{
		private Command mCommand;
		public  Command Command {
			get { return mCommand; }
		}
		private object mArgument;
		public  object Argument {
			get { return mArgument; }
			set { mArgument = value; }
		}
		private bool mInUpdate;
		public  bool InUpdate {
			get { return mInUpdate; }
		}
		private bool mEnabled;
		public  bool Enabled {
			get { return mEnabled; }
			set { mEnabled = value; }
		}
		private bool mAborted;
		public  bool Aborted {
			get { return mAborted; }
			set { mAborted = value; }
		}
		private bool mFailed;
		public  bool Failed {
			get { return mFailed; }
			set { mFailed = value; }
		}
		
		public CommandContext(Command command, object argument, bool inUpdate)
		{
			mCommand = command;
			mArgument = argument;
			mInUpdate = inUpdate;
		}
	}
	
	public static class SharedStrings
	{
		public static string DialogCancel {
			get { return "Cancel"; }
		}
	}
	
	public static class Branding
	{
		// no branding here
		public static string GetBrandedString(string s)
		{
			return s;
		}
	}
	
	public static class DpiScaleHelper
	{
		public static int GetScaledIntX(int v)
		{
			using(Graphics g = Graphics.FromHwnd(IntPtr.Zero)) {
				return (int)(v * g.DpiX / 96);
			}
		}
	}
	
	public class DataGridViewEx : DataGridView
	{
	}
	
}
