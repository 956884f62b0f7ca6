using System;

namespace talleza
{
    // 卡的累计设置块（保持寄存器）：w0 标志 0x5A5A，w1-2 系数（int32，大于 0）
    class FlowSettings : ICloneable
    {
        public static readonly ushort SequenceTwoAddress = 8320;
        public static readonly ushort DefaultAddress = 8336;
        public static readonly int WordCount = 3;

        private int coefficient;

        /// <summary>
        /// Fails on null, wrong length or a missing flag word.
        /// </summary>
        public bool LoadFromWords(ushort[] words)
        {
            if (words == null || words.Length != WordCount || words[0] != 0x5A5A)
                return false;
            // The high word comes first: 0x0001 and 0x86A0 give 100000. A set top bit reads as
            // negative and fails.
            coefficient = words[1] << 16 | words[2];
            return coefficient > 0;
        }

        public int GetCoefficient()
        {
            return coefficient;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
