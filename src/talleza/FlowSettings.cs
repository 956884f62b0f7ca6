using System;

namespace veuwS6wDaUWb49dnAe
{
    // 卡的累计设置块（保持寄存器）：w0 标志 0x5A5A，w1-2 系数（int32，大于 0）
    class RKkfE5nkwcroclSPg3 : ICloneable
    {
        public static readonly ushort JPDRHkgmQK = 8320;
        public static readonly ushort pgcRTDFgEJ = 8336;
        public static readonly int lM2RpQrRgG = 3;

        private int coefficient;

        public bool XvHRRHqr2n(ushort[] words)
        {
            if (words == null || words.Length != lM2RpQrRgG || words[0] != 0x5A5A)
                return false;
            coefficient = words[1] << 16 | words[2];
            return coefficient > 0;
        }

        public int EUdRBeeoZl()
        {
            return coefficient;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
