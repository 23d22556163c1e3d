// Stand-in for the host application's TELTATRO.CatapultProjectKit (the project and its TOC
// files), which can't be had here: only the members that the add-on, the example and the tests call.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	public class CatapultProject
	{
		private string mFolder;
		
		public CatapultProject(string folder)
		{
			mFolder = Path.GetFullPath(folder);
		}
		
		// every TOC file below the project folder
		public UrlList CollectTocs()
		{
			UrlList urls = new UrlList();
			foreach(string f in Directory.GetFiles(mFolder, "*.fltoc", SearchOption.AllDirectories)) {
				urls.Add(new Url(f));
			}
			return urls;
		}
		
		// null when the file can't be read
		public CatapultTocFile TryLoadToc(Url url)
		{
			try {
				return new CatapultTocFile(mFolder, File.ReadAllText(url.ToString()));
			}
			catch(Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				return null;
			}
		}
	}
	
	/// <summary>
	/// A TOC: XML of nested entries whose Link attributes name project files relative to the
	/// project folder.
	/// </summary>
	public class CatapultTocFile
	{
		private string mFolder;
		private XDocument mDocument;
		private Exception mXmlLoadException;
		public  Exception XmlLoadException {
			get { return mXmlLoadException; }
		}
		
		public CatapultTocFile(string projectFolder, string xml)
		{
			mFolder = projectFolder;
			try {
				mDocument = XDocument.Parse(xml);
			}
			catch(XmlException e) {
				mXmlLoadException = e;
			}
		}
		
		/// <summary>
		/// The positions, from the root down, of the first entry linking to url, such as "0/2";
		/// null when no entry does. Not for a TOC that failed to load.
		/// </summary>
		public string GetSelectionForLink(IUrl url)
		{
			if(mDocument == null) {
				throw new InvalidOperationException("the TOC failed to load", mXmlLoadException);
			}
			string path = Path.GetFullPath(url.ToString());
			XElement entry = mDocument.Root.Descendants().FirstOrDefault(x =>
				x.Attribute("Link") != null &&
				Path.GetFullPath(Path.Combine(mFolder, x.Attribute("Link").Value.TrimStart('/'))) == path
			);
			if(entry == null) {
				return null;
			}
			return string.Join("/", entry.AncestorsAndSelf().Reverse().Skip(1).Select(x => x.ElementsBeforeSelf().Count()));
		}
	}
	
}
