/*
 * Holds fixed, read-only values describing the application, all assigned once in the static
 * constructor, with several strings looked up through KeyLookup. GetClosePro turns the
 * '|'-separated process name list into a JSON array.
 */
using Newtonsoft.Json.Linq;
using SettingKeys;

namespace talleza
{
	public class SoftInfo
	{
		public static readonly int SOFTENV_ANDROID;

		public static readonly int SOFTENV_WINX86;

		public static readonly long softid;

		public static readonly string softname;

		public static readonly string processname;

		public static readonly int vercode;

		public static readonly string vername;

		public static readonly int hardcode;

		public static readonly string hardname;

		public static readonly long modifyid;

		public static readonly string modifycode;

		public static readonly string modifynote;

		public static readonly int softenv;

		public static readonly string softtitle;

		public static JArray GetClosePro()
		{
			JArray jArray = new JArray();
			// Every piece produced by the split is added, including empty ones from adjacent or
			// trailing separators.
			foreach (string item in processname.Split('|'))
			{
				jArray.Add(item);
			}
			return jArray;
		}

		public SoftInfo()
		{
		}

		static SoftInfo()
		{
			SOFTENV_ANDROID = 0;
			SOFTENV_WINX86 = 1;
			softid = 1L;
			softname = KeyLookup.Get(6280);
			processname = KeyLookup.Get(6310);
			vercode = 45;
			vername = KeyLookup.Get(6324);
			hardcode = 0;
			hardname = KeyLookup.Get(6338);
			modifyid = 0L;
			modifycode = "";
			modifynote = "";
			// SOFTENV_WINX86 is assigned earlier in this constructor, so softenv becomes 1.
			softenv = SOFTENV_WINX86;
			// The title uses the same key as softname.
			softtitle = KeyLookup.Get(6280);
		}
	}
}
