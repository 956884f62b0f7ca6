using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Base64Utilities;
using BinaryRecords;
using Logging;
using SaveData;
using SettingKeys;
using ThreadSafeUi;
using Xunit;

namespace talleza.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Builds a SaveHeader from a zeroed word array: word 0 is the mode, word 1 the kind, and
        /// each (at, value) pair overwrites one more word.
        /// </summary>
        static SaveHeader Header(int mode, int kind, params (int at, int value)[] more)
        {
            var w = new ushort[SaveHeader.WordCount];
            w[0] = (ushort)mode; w[1] = (ushort)kind;
            foreach (var (at, value) in more) w[at] = (ushort)value;
            var h = new SaveHeader();
            h.LoadFromWords(w);
            return h;
        }

        [Theory]
        [InlineData(100, 108, 20, 0x8000, false)]
        [InlineData(10, 98, 10, 0, true)]
        public void Parse_ReadsTheRecordLayoutOfTheKind(int kind, int length, int num, int bit15, bool active)
        {
            // The record is exactly num + 88 words long (20 + 88 = 108, 10 + 88 = 98). Kind 100
            // puts the token at word 20 and kind 10 at word 10.
            var w = new ushort[length];
            // Two-word values are high word first. 0xFFFF,0xFFFE reads as -2 and 1,2 as 65538. The
            // 51 gives "25.5" as half units, and the low 15 bits of 1234 give "12.34".
            ushort[] head = { 0xFFFF, 0xFFFE, 3, 10, 5, 1, 2, 51, (ushort)(bit15 | 1234), 0, 2, 4 };
            head.CopyTo(w, 0);
            w[num] = 1; w[num + 1] = 2;
            // This is entry 0 of 40 two-word signed entries: 0xFFFF,0xFFFD is -3. Entry 39 at num
            // + 80 is 1,0x1170, which is 0x11170 = 70000.
            w[num + 2] = 0xFFFF; w[num + 3] = 0xFFFD;
            w[num + 80] = 1; w[num + 81] = 0x1170;
            w[num + 82] = 0xABCD; w[num + 83] = 0x1234;
            // The four words 1..4 make the 64-bit accumulation 0x0001000200030004.
            for (int i = 0; i < 4; i++) w[num + 84 + i] = (ushort)(i + 1);
            var r = new PackedRecord();
            r.Parse(w, Header(0, kind));

            Assert.Equal(-2L, r.GetValue());
            Assert.Equal((3, 10, 5, 65538), (r.GetSequence(), r.GetRate(), r.GetOrigin(), r.GetLevel()));
            Assert.Equal("25.5", r.FormatHalfStatus());
            // Bit 15 of word 8 set means inactive, and it never reaches the condition text.
            Assert.Equal(active, r.IsActive());
            Assert.Equal("12.34", r.FormatConditionBits());
            Assert.Equal(num == 20 ? (2, 4) : (1, 2), (r.GetDigits(), r.GetUnit()));  // w10-11 are the token when num = 10
            Assert.Equal(65538UL, r.GetToken());
            Assert.Equal(-3L, r.GetEntries()[0]);
            Assert.Equal(70000L, r.GetEntries()[39]);
            Assert.Equal(0xABCD1234u, r.GetChecksum());
            Assert.Equal(0x0001000200030004L, r.GetAccumulation());

            // The clone must keep its own entries, so reparsing the source leaves copy's entry 0
            // at -3.
            var copy = (PackedRecord)r.Clone();
            // With 0x8000 in the high word the token reads 0x80000002 as unsigned, not
            // sign-extended.
            w[num] = 0x8000; w[num + 3] = 0xFFFC;
            r.Parse(w, Header(0, kind));
            Assert.Equal(0x80000002UL, r.GetToken());
            Assert.Equal(-4L, r.GetEntries()[0]);
            Assert.Equal(-3L, copy.GetEntries()[0]);
        }

        [Fact]
        public void Token_CountsNewSamplesAcrossTheWrap()
        {
            var form = Ui.Open();
            try
            {
                // Distance from 0xFFFFFFFF to 1 wraps at 2^32, through 0, so it is 2 samples.
                Ui.Set(form, "sampleGroupFront", 0xFFFFFFFFUL);
                var distance = typeof(FormMain).GetMethod("GetCircleDistance", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Assert.Equal(2UL, distance.Invoke(form, new object[] { 1UL }));
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void Labels_FollowTheKindAndTheConfigUnit()
        {
            var weigh = Header(0, 1);
            Assert.Equal(0, PackedRecord.GetLabelIndex(weigh));
            Assert.Equal(KeyLookup.Get(5214), PackedRecord.GetLabel(weigh, 1, 0, "ABC", ""));
            Assert.Equal(KeyLookup.Get(5284), PackedRecord.ResolveUnit(Header(0, 0), 2, "ABC", ""));

            var volt = Header(0, 10);
            Assert.Equal(1, PackedRecord.GetLabelIndex(volt));
            Assert.Equal(KeyLookup.Get(5406), PackedRecord.GetLabel(volt, 6, 0, "ABC", ""));
            Assert.Equal(KeyLookup.Get(342), PackedRecord.ResolveUnit(volt, 6, "ABC", null));

            // For kind 100 the label is a step of 10^-digits: 3 digits give "0.001" and 0 gives
            // "1". An explicit unit wins, null falls back to the given name, and " " uses the
            // looked-up text.
            var card = Header(0, 100);
            Assert.Equal(2, PackedRecord.GetLabelIndex(card));
            Assert.Equal("0.001" + KeyLookup.Get(5442), PackedRecord.GetLabel(card, 0, 3, "ABC", " "));
            Assert.Equal("0.01ABC", PackedRecord.GetLabel(card, 1, 2, "ABC", null));
            Assert.Equal("1lbf", PackedRecord.GetLabel(card, 0, 0, "ABC", "lbf"));

            // A null header, or a mode other than 0, yields index 0 and empty text rather than an
            // exception.
            Assert.Equal(0, PackedRecord.GetLabelIndex(null));
            Assert.Equal("", PackedRecord.GetLabel(null, 0, 2, "ABC", "lbf"));
            Assert.Equal("", PackedRecord.ResolveUnit(null, 0, "ABC", "lbf"));
            Assert.Equal("", PackedRecord.GetLabel(Header(1, 100), 0, 2, "ABC", ""));
        }

        [Fact]
        public void SaveHeader_LoadsWordsAndDescribesTheKind()
        {
            // Offset, tag and length come from word pairs 6-7, 8-9 and 10-11, high word first: 1,2
            // is 65538, 3,4 is 196612 and 5,6 is 327686. The version comes from word 49.
            var h = Header(0, 100, (2, 0x8000 | 1234), (6, 1), (7, 2), (8, 3), (9, 4), (10, 5), (11, 6), (49, 7));
            Assert.Equal((65538L, 196612, 327686L, 7), (h.GetOffset(), h.GetTag(), h.GetLength(), h.GetVersion()));
            var wide = Header(0, 100, (6, 0x8000), (7, 1), (10, 0xFFFF));  // high words above 0x7FFF stay unsigned
            Assert.Equal((0x80000001L, 0xFFFF0000L), (wide.GetOffset(), wide.GetLength()));
            Assert.Equal("12.34", h.LowBitsText());
            // Only mode 0 with kind 100 counts as default. Kinds other than 0, 1, 10 and 100, or
            // mode 1, describe as "".
            Assert.True(h.IsDefault());
            Assert.False(Header(1, 100).IsDefault());
            Assert.False(Header(0, 10).IsDefault());
            Assert.Equal(new[] { 5096, 5116, 5136, 5156 }.Select(KeyLookup.Get),
                new[] { 0, 1, 10, 100 }.Select(k => Header(0, k).DescribeKind()));
            Assert.Equal("", Header(1, 0).DescribeKind());
            Assert.Equal("", Header(0, 5).DescribeKind());
        }

        [Fact]
        public void FixedPoint_FormatsParsesAndMatches()
        {
            Assert.Equal("12.345", ThreadSafeControls.FormatFixedPoint(12345, 3));
            Assert.Equal("-0.05", ThreadSafeControls.FormatFixedPoint(-5, 2));
            Assert.Equal("-42", ThreadSafeControls.FormatFixedPoint(-42, 0));
            Assert.Equal("1.500", ThreadSafeControls.NormalizeDecimals("1.5", 3));
            Assert.Equal("7", ThreadSafeControls.NormalizeDecimals("7", 0));
            // Extra decimals are cut rather than rounded: "2.3456" at 3 digits gives 2345, not
            // 2346.
            Assert.Equal(-150, ThreadSafeControls.ParseFixedPoint("-1.5", 2));
            Assert.Equal(2345, ThreadSafeControls.ParseFixedPoint("2.3456", 3));
            Assert.All(new[] { "12.345", "12.345kg", "-1.5N" }, v => Assert.True(ThreadSafeControls.MatchesPattern(v)));
            Assert.False(ThreadSafeControls.MatchesPattern(KeyLookup.Get(322)));
            Assert.False(ThreadSafeControls.MatchesPattern("abc"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StatLogger_WritesHeadRowsAndSummary(bool gbk)
        {
            string path = Path.GetTempFileName();
            try
            {
                var log = new StatLogger();
                log.SetFilePath(path);
                // At rate 10 the sample times step by 100 ms after the start time. Two digits turn
                // 123 into "1.23".
                log.SetRate(10);
                log.SetDigits(2);
                log.Unit = 1;
                log.SetReportTime(log.GetStartTime().AddSeconds(60));
                log.SetCustomEncoding(gbk);
                System.Threading.Thread.Sleep(500);  // the samples come late: their times step by 1/rate
                log.Open(Header(0, 100), "克", "");
                foreach (var v in new long[] { 123, 150, -27 })
                    log.RecordSample(v, "25.5");
                log.WriteSummary();

                byte[] bytes = File.ReadAllBytes(path);
                var enc = gbk ? Encoding.GetEncoding("GBK") : Encoding.UTF8;
                // The UTF-8 file may start with a BOM, and lines are compared without their CRLF.
                string[] lines = enc.GetString(bytes).TrimStart('\uFEFF').Replace("\r\n", "\n").Split('\n');
                string fmt = KeyLookup.Get(6054), nl = KeyLookup.Get(6148);
                string Time(int ms) => log.GetStartTime().AddMilliseconds(ms).ToString(fmt);
                string Line(int key, string rest) => (KeyLookup.Get(key) + rest).Replace("\r\n", "");

                Assert.Equal(Line(6038, Time(0) + "\""), lines[0]);
                Assert.Equal(Line(6114, Time(60000) + "\""), lines[1]);
                Assert.Equal(Line(6130, "10"), lines[2]);
                Assert.Equal(Line(6156, "0.01克"), lines[3]);
                Assert.Equal(Line(6166, ""), lines[5]);
                string[] values = { "1.23", "1.50", "-0.27" };
                for (int i = 0; i < 3; i++)
                    Assert.Equal((i + 1) + KeyLookup.Get(6258) + Time(100 * (i + 1)) + KeyLookup.Get(6266) + "25.5" + KeyLookup.Get(6274) + values[i], lines[7 + i]);
                string summary = string.Join("|", lines.Skip(10).Where(l => l != ""));
                // Count 3, mean 2.46 / 3 = 0.82, min -0.27, max 1.5. The last value is the sample
                // standard deviation: squared deviations sum to 1.8186, divided by 2 and rooted
                // gives 0.9536.
                Assert.Equal(string.Join("|", Line(6196, "3"), Line(6210, "0.8200"), Line(6222, "-0.2700"), Line(6234, "1.5000"), Line(6246, "0.9536")), summary);
                // With GBK on, the Chinese unit must not come out as valid UTF-8.
                if (gbk)
                    Assert.Throws<DecoderFallbackException>(() => new UTF8Encoding(false, true).GetString(bytes));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FormSingle_AcceptsNumbersAndAsksBeforeDroppingValues()
        {
            var form = new FormSingle();
            form.Show();
            try
            {
                var list = Ui.Get<ListView>(form, "listView");
                // Only values matching the number pattern are listed, so the looked-up text, the
                // empty string and null are dropped.
                foreach (var v in new[] { "12.5kg", KeyLookup.Get(322), "", null, "-3" })
                    form.AddValue(v);
                Assert.Equal(new[] { "12.5kg", "-3" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));

                // Answering No to the unsaved-values prompt cancels the close and keeps both
                // values.
                Ui.Answer(box => box.DialogResult = DialogResult.No);
                form.Close();
                Assert.True(form.Visible);
                Assert.Equal(2, list.Items.Count);
                Ui.Get<System.Collections.Generic.List<string>>(form, "valueList").Clear();
                form.Close();  // nothing unsaved: hides without asking
                Assert.False(form.Visible);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void UrlBase64_IsUrlSafeAndRefusesInvalidInput()
        {
            string text = "???>>>";  // Base64 "Pz8/Pj4+"
            string coded = UrlBase64Codec.EncodeUrlBase64(text);
            Assert.Equal("Pz8_Pj4-", coded);
            Assert.Equal(text, UrlBase64Codec.DecodeUrlBase64(coded));
            Assert.Null(UrlBase64Codec.DecodeUrlBase64("a$b"));
        }
    }
}
