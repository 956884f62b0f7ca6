using System;

namespace DeviceConfig
{
    /// <summary>
    /// Static wrapper over talleza.Properties.Settings.Default. Every setter calls Save right away,
    /// so each assignment is persisted on its own with no separate save step.
    /// </summary>
    class DeviceSettings{
        /// <summary>
        /// A name can occur more than once ("ph", "18"), so use the index rather than searching by
        /// name; Array.IndexOf returns only the first match.
        /// </summary>
        public static readonly String[] ParameterNames = {"sc", "33", "20", "ws", 
            "18", "ph", "ph", "18", 
            "sj", "hlc", "ns", "nt",
        };

        public static readonly String[] StatusNames = { "pjz", "kz", "yw", "gas" };

        public static String Port
        {
            get { return talleza.Properties.Settings.Default.Port; }
            // Because Save runs inside each setter, assigning several properties in a row saves
            // the settings once per property.
            set { talleza.Properties.Settings.Default.Port = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 Baud
        {
            get { return talleza.Properties.Settings.Default.Baud; }
            set { talleza.Properties.Settings.Default.Baud = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 Parity
        {
            get { return talleza.Properties.Settings.Default.Parity; }
            set { talleza.Properties.Settings.Default.Parity = value; talleza.Properties.Settings.Default.Save(); }
        }
        /// <summary>
        /// Byte limits the address to 0–255; a caller with a wider integer must range-check it
        /// before casting.
        /// </summary>
        public static Byte Addr
        {
            get { return talleza.Properties.Settings.Default.Addr; }
            set { talleza.Properties.Settings.Default.Addr = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 SampleHour
        {
            get { return talleza.Properties.Settings.Default.SampleHour; }
            set { talleza.Properties.Settings.Default.SampleHour = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 SampleMinute
        {
            get { return talleza.Properties.Settings.Default.SampleMinute; }
            set { talleza.Properties.Settings.Default.SampleMinute = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 SampleSecond
        {
            get { return talleza.Properties.Settings.Default.SampleSecond; }
            set { talleza.Properties.Settings.Default.SampleSecond = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Int32 SampleSpanSecond
        {
            get { return talleza.Properties.Settings.Default.SampleSpanSecond; }
            set { talleza.Properties.Settings.Default.SampleSpanSecond = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Boolean SampleSpan
        {
            get { return talleza.Properties.Settings.Default.SampleSpan; }
            set { talleza.Properties.Settings.Default.SampleSpan = value; talleza.Properties.Settings.Default.Save(); }
        }
        public static Boolean IsGbk
        {
            get { return talleza.Properties.Settings.Default.IsGbk; }
            set { talleza.Properties.Settings.Default.IsGbk = value; talleza.Properties.Settings.Default.Save(); }
        }
    }
}
