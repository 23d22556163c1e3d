/*
 * Forwards string lookups to StringManager, passing typeof(LocalizedStrings) as the key, so each
 * id and fallback text resolve for this class; the new keyword hides the same-named base members.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultTocLocatorKit
{
	abstract class LocalizedStrings : StringManager
	{
		public static new string Get(int id, string s) 
		{
			return StringManager.Get(typeof(LocalizedStrings), id, s);
		}
		
		public static new string Get(StringList langs, int id, string s) 
		{
			return StringManager.Get(langs, typeof(LocalizedStrings), id, s);
		}
		
		public static new string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(LocalizedStrings), id, s);
		}
	}
	
}
