// Stand-in for the maker's updater (SoftUpdate.exe), which FormMain.RunUpdater starts with the
// software data (url-safe Base64 of a compact JSON object) as its only argument.
// It updates nothing: it only reports what it received, on stdout and in SoftUpdate.log beside itself.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SoftUpdate
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args[0].Trim().Length == 0)
            {
                Console.Error.WriteLine("SoftUpdate: missing argument (url-safe Base64 JSON of the software data)");
                return 1;
            }

            string json;
            try
            {
                // url-safe Base64 (as UrlBase64Codec): "-" back to "+", "_" back to "/", padding kept
                string b64 = args[0].Trim().Replace('-', '+').Replace('_', '/');
                json = Encoding.UTF8.GetString(Convert.FromBase64String(b64));
                if (!json.TrimStart().StartsWith("{")) throw new FormatException("not a JSON object");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SoftUpdate: undecodable argument (" + e.Message + ")");
                return 1;
            }

            string line = string.Format("SoftUpdate: softid={0} softname={1} vercode={2} vername={3} ismanual={4}",
                Value(json, "softid"), Value(json, "softname"), Value(json, "vercode"), Value(json, "vername"), Value(json, "ismanual"));
            Console.WriteLine(line);
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoftUpdate.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine + json + Environment.NewLine, new UTF8Encoding(false));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SoftUpdate: cannot write the log (" + e.Message + ")");
            }
            return 0;
        }

        // Minimal look-up of a top-level member: a string (unescaped) or a bare number/true/false/null.
        private static string Value(string json, string key)
        {
            Match m = Regex.Match(json, "[{,]\\s*\"" + Regex.Escape(key) + "\"\\s*:\\s*(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}\\]\\s]+))");
            if (!m.Success) return "(missing)";
            return m.Groups[1].Success ? Regex.Unescape(m.Groups[1].Value) : m.Groups[2].Value;
        }
    }
}
