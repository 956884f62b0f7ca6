/*
 * Wraps the Win32 RegisterHotKey and UnregisterHotKey calls so that callers get a plain bool. The
 * result is true when user32 accepted the call, and false when it refused or the call itself
 * threw. The KeyModifiers values pass through unchanged as the fsModifiers argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace talleza
{
    // 全局热键（user32）；没有 user32 时（Mono）注册静默失败
    class AppHotKey
    {
        /// <summary>
        /// Flags lets modifiers be OR-ed together: for example, Ctrl | Shift gives 6.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            WindowsKey = 8
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public static bool RegKey(IntPtr hWnd, int id, KeyModifiers modifiers, Keys vk)
        {
            try
            {
                // To release the key later, pass the same window handle and id to UnRegKey.
                return RegisterHotKey(hWnd, id, modifiers, vk);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool UnRegKey(IntPtr hWnd, int id)
        {
            try
            {
                return UnregisterHotKey(hWnd, id);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
