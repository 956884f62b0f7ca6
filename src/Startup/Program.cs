using System.Windows.Forms;

namespace Startup
{
  static class AppBootstrap
  {
    /// <summary>
    /// Windows Forms needs its UI thread in a single-threaded apartment.
    /// </summary>
    [System.STAThread]
    static void Main() { Run(); }

    /// <summary>
    /// 应用程序的主入口点。
    /// </summary>
    internal static void Run()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new talleza.FormMain());
    }
  }
}
