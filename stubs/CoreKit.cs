// Stand-in for the host application's TELTATRO.CoreKit (urls, lists, strings), which can't be
// had here: only the members that the add-on, the example and the tests call.
using System;
using System.Collections.Generic;
using System.IO;

namespace TELTATRO.CoreKit
{
	public interface IUrl
	{
		bool IsFolderPath { get; }
		bool HasExtensionIn(string extensions);
		string ToUIString();
	}
	
	/// <summary>
	/// A file-system path; equal and ordered by its full path.
	/// </summary>
	public class Url : IUrl, IComparable<Url>
	{
		private string mPath;
		private string mTag;
		public  string Tag {
			get { return mTag; }
			set { mTag = value; }
		}
		public string Name {
			get { return Path.GetFileName(mPath); }
		}
		public bool IsFolderPath {
			get { return Directory.Exists(mPath); }
		}
		
		public Url(string path)
		{
			mPath = Path.GetFullPath(path);
		}
		
		// extensions are separated by ';' and matched without regard to case
		public bool HasExtensionIn(string extensions)
		{
			string ext = Path.GetExtension(mPath).TrimStart('.');
			return Array.FindIndex(extensions.Split(';'), x => string.Equals(x, ext, StringComparison.OrdinalIgnoreCase)) >= 0;
		}
		
		public Url ToFolder()
		{
			return new Url(Path.GetDirectoryName(mPath));
		}
		
		public string ToUIString()
		{
			return mPath;
		}
		
		public override string ToString()
		{
			return mPath;
		}
		
		public override bool Equals(object o)
		{
			return o is Url && (o as Url).mPath == mPath;
		}
		
		public override int GetHashCode()
		{
			return mPath.GetHashCode();
		}
		
		public int CompareTo(Url other)
		{
			return string.CompareOrdinal(mPath, other.mPath);
		}
	}
	
	public class UrlList : List<Url>
	{
	}
	
	public class StringList : List<string>
	{
	}
	
	/// <summary>
	/// The host's string tables are not here, so every lookup returns the default string given.
	/// </summary>
	public class StringManager
	{
		public static string Get(Type t, int id, string s)
		{
			return s;
		}
		
		public static string Get(StringList langs, Type t, int id, string s)
		{
			return s;
		}
		
		public static string GetSL(Type t, int id, string s)
		{
			return s;
		}
	}
	
}
