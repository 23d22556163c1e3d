using System.IO;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultTocLocatorKit;
using Xunit;

namespace TELTATRO.CatapultTocLocatorKit.Tests
{
	public class LocatorControllerTests
	{
		// a project folder in a fresh temporary folder, with the files given as name, content
		private static string MakeProject(params string[] files)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			for(int i = 0; i < files.Length; i += 2) {
				string f = Path.Combine(folder, files[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(f));
				File.WriteAllText(f, files[i + 1]);
			}
			return folder;
		}
		
		private static bool EnabledInUpdate(LocatorController lc, string file)
		{
			CommandContext cc = new CommandContext(new FileLocateInTocCommand(), new Url(file), true);
			Assert.True(lc.OnCommand(cc));
			return cc.Enabled;
		}
		
		[Fact]
		public void MenuUpdateEnablesTopicsOnly()
		{
			string folder = MakeProject("Content/a.htm", "<p/>", "Project.flprj", "<CatapultProject/>");
			CatapultProject project = new CatapultProject(folder);
			LocatorController lc = new LocatorController(project, new Editor(project));
			Assert.True(EnabledInUpdate(lc, Path.Combine(folder, "Content/a.htm")));
			Assert.False(EnabledInUpdate(lc, Path.Combine(folder, "Project.flprj")));
		}
	}
	
}
