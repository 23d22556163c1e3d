/*
 * Each test builds a project in a fresh temporary folder and drives LocatorController through
 * OnCommand the way the host does. The update pass (inUpdate true) is expected to enable the
 * command only for a topic, taking the active editor's url when no argument is given. The run pass
 * locates the topic in the project's TOCs. With one match it opens that TOC's editor, with the
 * selection in the url's Tag. With none it fails with an alert. With several it shows a select
 * dialog, which a UI timer hands to the test while the modal dialog blocks OnCommand.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultTocLocatorKit;
using Xunit;

namespace TELTATRO.CatapultTocLocatorKit.Tests
{
	public class LocatorControllerTests
	{
		/// <summary>
		/// a.htm is the second entry, so the stub gives selection "1": the path from root to entry,
		/// minus the root, is the one TocEntry with one sibling before it.
		/// </summary>
		private const string Links = "<CatapultToc><TocEntry Link=\"/Content/b.htm\"/><TocEntry Link=\"/Content/a.htm\"/></CatapultToc>";
		/// <summary>
		/// Links only b.htm, which MakeProject never writes, so this TOC never matches the topic.
		/// </summary>
		private const string NoLinks = "<CatapultToc><TocEntry Link=\"/Content/b.htm\"/></CatapultToc>";
		
		// a project folder in a fresh temporary folder, with the files given as name, content
		private static string MakeProject(params string[] files)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// The arguments are name and content pairs, read two at a time, so an odd count
			// indexes past the end. Every project also gets the topic Content/a.htm and
			// Project.flprj.
			files = files.Concat(new string[] { "Content/a.htm", "<p/>", "Project.flprj", "<CatapultProject/>" }).ToArray();
			for(int i = 0; i < files.Length; i += 2) {
				string f = Path.Combine(folder, files[i]);
				// Names such as "Tocs/b.fltoc" need their subfolder created first.
				Directory.CreateDirectory(Path.GetDirectoryName(f));
				File.WriteAllText(f, files[i + 1]);
			}
			return folder;
		}
		
		private static CommandContext Update(LocatorController lc, object argument)
		{
			CommandContext cc = new CommandContext(new FileLocateInTocCommand(), argument, true);
			Assert.True(lc.OnCommand(cc));
			return cc;
		}
		
		// Runs the command on the topic as the host does; a UI timer hands the select dialog, once
		// shown, to the user's part (closed when there is none).
		private static CommandContext Run(LocatorController lc, string folder, Action<LocateInTocSelectDialog> user)
		{
			// A System.Windows.Forms.Timer ticks on the message loop that ShowDialog pumps, so the
			// callback runs while OnCommand below is still inside the modal dialog.
			using(Timer timer = new Timer()) {
				timer.Interval = 50;
				timer.Tick += (sender, e) => {
					LocateInTocSelectDialog sd = Application.OpenForms.OfType<LocateInTocSelectDialog>().FirstOrDefault();
					if(sd != null && sd.Visible) {
						// Stopped before the user's part runs, so each shown dialog is handled
						// once.
						timer.Stop();
						(user ?? (d => d.Close()))(sd);
					}
				};
				timer.Start();
				CommandContext cc = new CommandContext(new FileLocateInTocCommand(), new Url(Path.Combine(folder, "Content/a.htm")), false);
				Assert.True(lc.OnCommand(cc));
				return cc;
			}
		}
		
		private static Button FindButton(Form f, string text)
		{
			// First throws when no button has that text, which fails the test.
			return f.Controls.OfType<Button>().First(b => b.Text == text);
		}
		
		private static string OpenTocs(Editor editor, CatapultProject project)
		{
			// Empty when no TOC editor is open. Otherwise it gives sorted "Name@Tag" pairs joined
			// by ';', with Tag holding the selection.
			return string.Join(";", project.CollectTocs().Select(u => editor.FindContainedEditor(u)).Where(ed => ed != null).Select(ed => ed.CurrentUrl.Name + "@" + ed.CurrentUrl.Tag).OrderBy(s => s));
		}
		
		[Fact]
		public void MenuUpdateEnablesTopicsOnly()
		{
			string folder = MakeProject();
			CatapultProject project = new CatapultProject(folder);
			Editor editor = new Editor(project);
			LocatorController lc = new LocatorController(project, editor);
			Url topic = new Url(Path.Combine(folder, "Content/a.htm"));
			Assert.True(Update(lc, topic).Enabled);
			// A project file that is not a topic, a folder and a null project all leave the
			// command disabled.
			Assert.False(Update(lc, new Url(Path.Combine(folder, "Project.flprj"))).Enabled);
			Assert.False(Update(lc, new Url(Path.Combine(folder, "Content"))).Enabled);
			Assert.False(Update(new LocatorController(null, editor), topic).Enabled);
			
			editor.OpenContainedEditor(topic, true);
			// With no argument, the update is expected to fall back to the active editor and write
			// its url into Argument.
			CommandContext cc = Update(lc, null);
			Assert.True(cc.Enabled);
			Assert.Equal(topic, cc.Argument);
		}
		
		[Fact]
		public void OneLinkingTocIsOpenedAtTheLink()
		{
			string folder = MakeProject("Main.fltoc", Links, "Other.fltoc", NoLinks);
			CatapultProject project = new CatapultProject(folder);
			Editor editor = new Editor(project);
			CommandContext cc = Run(new LocatorController(project, editor), folder, null);
			Assert.False(cc.Failed || cc.Aborted);
			Assert.Equal("Main.fltoc@1", OpenTocs(editor, project));
		}
		
		[Fact]
		public void NoLinkingTocFails()
		{
			string folder = MakeProject("Other.fltoc", NoLinks);
			CatapultProject project = new CatapultProject(folder);
			Editor editor = new Editor(project);
			CommandContext cc = Run(new LocatorController(project, editor), folder, null);
			Assert.True(cc.Failed);
			// The alert text is the topic's full path, a blank line, then the reason.
			Assert.Equal(Path.Combine(folder, "Content/a.htm") + ":\n\nCan't find the file in a TOC", editor.UA.Message);
			Assert.Equal("", OpenTocs(editor, project));
		}
		
		[Fact]
		public void SeveralLinkingTocsAreChosenFromTheSelectDialog()
		{
			// the top folder's TOC is collected first, but sorts after the subfolder's
			string folder = MakeProject("c.fltoc", Links, "Tocs/b.fltoc", Links, "Tocs/d.fltoc", NoLinks);
			CatapultProject project = new CatapultProject(folder);
			Editor editor = new Editor(project);
			string[] rows = null;
			string text = null;
			CommandContext cc = Run(new LocatorController(project, editor), folder, sd => {
				DataGridView table = sd.Controls.OfType<DataGridView>().Single();
				rows = table.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["File"].Value + "|" + r.Cells["Path"].Value).ToArray();
				text = sd.Controls.OfType<TextBox>().Single().Text;
				table.ClearSelection();
				table.Rows[1].Selected = true;
				FindButton(sd, "Open").PerformClick();
			});
			// Rows are ordered by ordinal path: after the shared folder, "Tocs\b.fltoc" beats
			// "c.fltoc" because 'T' (0x54) sorts before 'c' (0x63). d.fltoc has no row, since it
			// doesn't link the topic.
			Assert.Equal(new string[] { "b.fltoc|" + Path.Combine(folder, "Tocs"), "c.fltoc|" + folder }, rows);
			Assert.Equal(Path.Combine(folder, "Content/a.htm"), text);
			// Row 1 was c.fltoc, so only it is opened, at selection 1.
			Assert.Equal("c.fltoc@1", OpenTocs(editor, project));
			
			// A fresh editor, so the TOC opened above doesn't count. Cancel must leave nothing
			// open.
			editor = new Editor(project);
			Run(new LocatorController(project, editor), folder, sd => FindButton(sd, "Cancel").PerformClick());
			Assert.Equal("", OpenTocs(editor, project));
		}
		
		[Fact]
		public void OpenTocsAreSearchedInTheirEditorsAndBrokenTocsSkipped()
		{
			// Broken drops the leading '<', so its XML fails to parse and it must be skipped.
			// Closed is searched from disk, and the three editors' TOCs are searched from their
			// loaded copies.
			string folder = MakeProject("Both.fltoc", Links, "EditorOnly.fltoc", Links, "DiskOnly.fltoc", NoLinks, "Closed.fltoc", Links, "Broken.fltoc", Links.Substring(1));
			CatapultProject project = new CatapultProject(folder);
			Editor editor = new Editor(project);
			editor.OpenContainedEditor(new Url(Path.Combine(folder, "Both.fltoc")), false);
			editor.OpenContainedEditor(new Url(Path.Combine(folder, "EditorOnly.fltoc")), false);
			editor.OpenContainedEditor(new Url(Path.Combine(folder, "DiskOnly.fltoc")), false);
			// the editors keep their copies while the files change on disk
			File.WriteAllText(Path.Combine(folder, "EditorOnly.fltoc"), NoLinks);
			// After this, the disk says the reverse of the editors' copies: EditorOnly is expected
			// to match and DiskOnly not.
			File.WriteAllText(Path.Combine(folder, "DiskOnly.fltoc"), Links);
			LocatorController lc = new LocatorController(project, editor);
			Run(lc, folder, sd => FindButton(sd, "Cancel").PerformClick());
			// Three matches bring up the dialog. Result holds them even though the run was
			// cancelled.
			Assert.Equal(new string[] { "Both.fltoc", "Closed.fltoc", "EditorOnly.fltoc" }, lc.Result.Select(u => u.Name).OrderBy(s => s));
		}
	}
	
}
