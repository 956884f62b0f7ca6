/*
 * Holds one save header as ten integer fields decoded from an array of 16-bit words, with a getter
 * and setter for each field. LoadFromWords fills the fields in one pass and joins word pairs into
 * 32-bit values. The text methods then format the two bit fields, or map the mode and kind pair to
 * lookup text. Clone gives an independent copy, because every field is a value type.
 */
using System;
using ThreadSafeUi;
using SettingKeys;

namespace SaveData
{
    class SaveHeader : ICloneable
    {
        public static readonly ushort HeaderAddress = 8192;

        public static readonly int WordCount = 50;

        public static readonly int ModeNone = 0, KindZero = 0, KindOne = 1, KindTen = 10, KindHundred = 100;

        private int mode;
        private int kind;
        private int lowBits;
        private int highBits;
        private int slot;
        private int group;
        private long offset;
        private int tag;
        private long length;
        private int version;

        public int GetMode() {
            return mode;
        }

        public void SetMode(int mode) {
            this.mode = mode;
        }

        public int GetKind() {
            return kind;
        }

        public void SetKind(int kind) {
            this.kind = kind;
        }

        public int GetLowBits() {
            return lowBits;
        }

        public void SetLowBits(int lowBits) {
            this.lowBits = lowBits;
        }

        public int GetHighBits() {
            return highBits;
        }

        public void SetHighBits(int highBits) {
            this.highBits = highBits;
        }

        public int GetSlot() {
            return slot;
        }

        public void SetSlot(int slot) {
            this.slot = slot;
        }

        public int GetGroup() {
            return group;
        }

        public void SetGroup(int group) {
            this.group = group;
        }

        public long GetOffset() {
            return offset;
        }

        public void SetOffset(long offset) {
            this.offset = offset;
        }

        public int GetTag() {
            return tag;
        }

        public void SetTag(int tag) {
            this.tag = tag;
        }

        public long GetLength() {
            return length;
        }

        public void SetLength(long length) {
            this.length = length;
        }

        public int GetVersion() {
            return version;
        }

        public void SetVersion(int version) {
            this.version = version;
        }

        public SaveHeader()
        {
            SetMode(0);
            SetKind(0);
            SetLowBits(0);
            SetHighBits(0);
            SetSlot(0);
            SetGroup(0);
            SetOffset(0);
            SetTag(0);
            SetLength(0);
            SetVersion(0);
        }

        /// <summary>
        /// Copies words 0 to 5 straight into fields. Offset, tag and length are each built from a
        /// word pair with the high word first, so words 6 = 1 and 7 = 2 give offset 65538. Words 12
        /// to 48 are not read. An array shorter than WordCount throws IndexOutOfRangeException at
        /// the first missing index.
        /// </summary>
        public void LoadFromWords(ushort[] info) {
            SetMode(info[0]);
            SetKind(info[1]);
            SetLowBits(info[2]);
            SetHighBits(info[3]);
            SetSlot(info[4]);
            SetGroup(info[5]);
            SetOffset(((long)info[6] << 16) | info[7]);
            // This is computed in int rather than long, so a high word of 0x8000 or more gives a
            // negative tag.
            SetTag((info[8] << 16) | info[9]);
            SetLength(((long)info[10] << 16) | info[11]);
            SetVersion(info[49]);
        }

        public string LowBitsText() {
            // Masking with 0x7FFF drops bit 15 before formatting, so 0x8123 and 0x0123 give the
            // same text.
            return ThreadSafeControls.FormatFixedPoint(GetLowBits() & 0x7FFF, 2);
        }

        public string HighBitsText() {
            return ThreadSafeControls.FormatFixedPoint(GetHighBits() & 0x7FFF, 2);
        }

        public object Clone() {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// True only for mode ModeNone with kind KindHundred; a freshly constructed header has kind
        /// zero and is not default.
        /// </summary>
        public bool IsDefault() {
            return GetMode() == ModeNone && GetKind() == KindHundred;
        }

        /// <summary>
        /// Returns lookup text only when mode is ModeNone and kind is one of the four named kinds.
        /// Any other mode or kind falls through to an empty string.
        /// </summary>
        public string DescribeKind() {
            if (GetMode() == ModeNone) {
                if (GetKind() == KindZero) {
                    return KeyLookup.Get(5096);
                }
                else if (GetKind() == KindOne) {
                    return KeyLookup.Get(5116);
                }
                else if (GetKind() == KindTen) {
                    return KeyLookup.Get(5136);
                }
                else if (GetKind() == KindHundred) {
                    return KeyLookup.Get(5156);
                }
            }
            return "";
        }

    }
}
