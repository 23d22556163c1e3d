// The start: a short program that does the host application's part for the add-on.
// Usage: Example.exe <project folder> <file to locate> [TOC files to open in editors first]
using System;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultTocLocatorKit;

namespace TELTATRO.CatapultTocLocatorKit.Example
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if(args.Length < 2) {
				Console.Error.WriteLine("usage: Example.exe <project folder> <file to locate> [TOC files to open first]");
				return 2;
			}
			CatapultProject project = new CatapultProject(args[0]);
			Editor editor = new Editor(project);
			for(int i = 2; i < args.Length; i++) {
				editor.OpenContainedEditor(new Url(args[i]), false);
			}
			LocatorController lc = new LocatorController(project, editor);
			Url url = new Url(args[1]);
			CommandContext cc = new CommandContext(new FileLocateInTocCommand(), url, true);
			lc.OnCommand(cc);
			Console.WriteLine("Locate in TOC enabled: " + cc.Enabled);
			if(!cc.Enabled) {
				return 1;
			}
			cc = new CommandContext(new FileLocateInTocCommand(), url, false);
			lc.OnCommand(cc);
			foreach(Url toc in project.CollectTocs()) {
				Editor ed = editor.FindContainedEditor(toc);
				if(ed != null) {
					Console.WriteLine("open TOC editor: " + ed.CurrentUrl + ", selection: " + ed.CurrentUrl.Tag);
				}
			}
			Console.WriteLine("failed: " + cc.Failed + ", aborted: " + cc.Aborted);
			return cc.Failed || cc.Aborted ? 1 : 0;
		}
	}
	
}
