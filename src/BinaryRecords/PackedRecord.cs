/*
 * Decodes a fixed layout of 16-bit words into one record and maps its unit code to display labels.
 * Parse fills the fields, and SaveHeader.IsDefault picks a block offset of 20 or 10, which moves
 * the token, the 40 entries, the checksum and the accumulation together. GetLabel and ResolveUnit
 * turn a header's mode and kind into a row index through GetLabelIndex, then read that row of the
 * tables built in the static constructor. Clone copies the entries array so a clone and its source
 * do not share one.
 */
using System;
using SaveData;
using SettingKeys;
using ThreadSafeUi;

namespace BinaryRecords
{
	/// <summary>
	/// Mutable record with one getter/setter pair per field; the setters store values as given,
	/// with no range checks.
	/// </summary>
	internal class PackedRecord : ICloneable
	{
		public long GetValue()
		{
			return this.value;
		}

		public void SetValue(long a)
		{
			this.value = a;
		}

		public int GetSequence()
		{
			return this.sequence;
		}

		public void SetSequence(int a)
		{
			this.sequence = a;
		}

		public int GetRate()
		{
			return this.rate;
		}

		public void SetRate(int a)
		{
			this.rate = a;
		}

		public int GetOrigin()
		{
			return this.origin;
		}

		public void SetOrigin(int a)
		{
			this.origin = a;
		}

		public int GetLevel()
		{
			return this.level;
		}

		public void SetLevel(int a)
		{
			this.level = a;
		}

		public short GetStatus()
		{
			return this.status;
		}

		public void SetStatus(short a)
		{
			this.status = a;
		}

		public int GetCondition()
		{
			return this.condition;
		}

		public void SetCondition(int a)
		{
			this.condition = a;
		}

		public ulong GetToken()
		{
			return this.token;
		}

		public void SetToken(ulong a)
		{
			this.token = a;
		}

		/// <summary>
		/// Returns the live array, not a copy; Parse writes entries through it, so a caller's
		/// changes show in the record.
		/// </summary>
		public long[] GetEntries()
		{
			return this.entries;
		}

		/// <summary>
		/// Parse writes EntryCount items into whatever array is set here, so an array shorter than
		/// 40 makes Parse throw.
		/// </summary>
		public void SetEntries(long[] a)
		{
			this.entries = a;
		}

		public int GetDigits()
		{
			return this.digits;
		}

		public void SetDigits(int a)
		{
			this.digits = a;
		}

		public int GetUnit()
		{
			return this.unit;
		}

		public void SetUnit(int a)
		{
			this.unit = a;
		}

		public uint GetChecksum()
		{
			return this.checksum;
		}

		public void SetChecksum(uint a)
		{
			this.checksum = a;
		}

		public long GetAccumulation()
		{
			return this.accumulation;
		}

		public void SetAccumulation(long a)
		{
			this.accumulation = a;
		}

		/// <summary>
		/// Entries gets a fresh zeroed array of EntryCount items so Parse can fill it in place;
		/// level, status and condition keep their default of zero.
		/// </summary>
		public PackedRecord()
		{
			this.SetValue(0L);
			this.SetSequence(0);
			this.SetRate(0);
			this.SetOrigin(0);
			this.SetToken(0UL);
			this.SetEntries(new long[PackedRecord.EntryCount]);
			this.SetDigits(0);
			this.SetUnit(0);
			this.SetChecksum(0U);
			this.SetAccumulation(0L);
		}

		/// <summary>
		/// Needs at least 108 words when header.IsDefault() is true, else 98; shorter input throws
		/// IndexOutOfRangeException partway through, with the fields read so far already set.
		/// </summary>
		public void Parse(ushort[] words, SaveHeader header)
		{
			// With offset 20 the entries use words 22..101, the checksum 102..103 and the
			// accumulation 104..107, so 108 words are read; with offset 10 everything shifts down
			// by ten and 98 words are read.
			int blockOffset = header.IsDefault() ? PackedRecord.BlockOffsetLong : PackedRecord.BlockOffsetShort;
			// The high word comes first. The shift is done in int, so a high word of 0x8000 or
			// more gives a negative value: 0xFFFF, 0xFFFE yields -2.
			this.SetValue(words[0] << 16 | words[1]);
			this.SetSequence(words[2]);
			this.SetRate(words[3]);
			this.SetOrigin(words[4]);
			this.SetLevel(words[5] << 16 | words[6]);
			// The cast reads the word as signed, so 0xFFFF is stored as -1.
			this.SetStatus((short)words[7]);
			this.SetCondition(words[8]);
			this.SetDigits(words[10]);
			this.SetUnit(words[11]);
			// The uint cast keeps all 32 bits unsigned before widening, so the token is never
			// negative.
			this.SetToken((uint)(words[blockOffset] << 16 | words[blockOffset + 1]));
			for (int i = 0; i < PackedRecord.EntryCount; i++)
			{
				// Entry i takes two words, high first, at blockOffset+2+2i. With offset 20, i=0
				// reads words 22 and 23, and i=39 reads 100 and 101. Each entry is built in int
				// like value, so it can come out negative.
				this.GetEntries()[i] = words[blockOffset + 2 + i * 2] << 16 | words[blockOffset + 3 + i * 2];
			}
			this.SetChecksum((uint)(words[blockOffset + 82] << 16 | words[blockOffset + 83]));
			// Four words, most significant first. Each is cast to long before shifting because an
			// int shift count is taken modulo 32, so << 48 on an int would shift by only 16.
			this.SetAccumulation((long)words[blockOffset + 84] << 48 | (long)words[blockOffset + 85] << 32 | (long)words[blockOffset + 86] << 16 | words[blockOffset + 87]);
		}

		public string FormatHalfStatus()
		{
			// Halves the signed status and rounds to one decimal, so 7 gives 3.5 and -3 gives
			// -1.5. The result goes into the looked-up format string.
			return string.Format(KeyLookup.Get(5176), Math.Round(this.GetStatus() / 2.0, 1, MidpointRounding.AwayFromZero));
		}

		public string FormatConditionBits()
		{
			// Masks off bit 15, the flag IsActive tests, and passes only the low 15 bits with 2 as
			// the digits argument: condition 0x8123 gives 291.
			return ThreadSafeControls.FormatFixedPoint(this.GetCondition() & 32767, 2);
		}

		public bool IsActive()
		{
			// Active only while bit 15 (0x8000) of condition is clear.
			return (this.GetCondition() & 32768) == 0;
		}

		/// <summary>
		/// Row index for LabelTable and FallbackTable. With mode ModeNone, kinds zero and one give
		/// 0, kind ten gives 1 and kind hundred gives 2. A null header or any other mode or kind
		/// also returns 0.
		/// </summary>
		public static int GetLabelIndex(SaveHeader header)
		{
			if (header != null)
			{
				if (header.GetMode() == SaveHeader.ModeNone && (header.GetKind() == SaveHeader.KindZero || header.GetKind() == SaveHeader.KindOne))
				{
					return PackedRecord.ResultNone;
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindTen)
				{
					return PackedRecord.ResultFirst;
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindHundred)
				{
					return PackedRecord.ResultSecond;
				}
			}
			return 0;
		}

		/// <summary>
		/// Kinds zero and one index GroupOneLabels (units 0..3), and kind ten indexes
		/// GroupThreeLabels (units 0..6); a unit outside the row throws IndexOutOfRangeException. A
		/// null header or other mode or kind gives an empty string.
		/// </summary>
		public static string GetLabel(SaveHeader header, int unit, int digits, string deviceCode, string configUnit)
		{
			if (header != null)
			{
				if (header.GetMode() == SaveHeader.ModeNone && (header.GetKind() == SaveHeader.KindZero || header.GetKind() == SaveHeader.KindOne))
				{
					return PackedRecord.LabelTable[PackedRecord.GetLabelIndex(header)][unit];
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindTen)
				{
					return PackedRecord.LabelTable[PackedRecord.GetLabelIndex(header)][unit];
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindHundred)
				{
					// Joins the fixed-point form of 1 at the given digits with ResolveUnit's text,
					// so configUnit or deviceCode can take part here.
					return ThreadSafeControls.FormatFixedPoint(1L, digits) + PackedRecord.ResolveUnit(header, unit, deviceCode, configUnit);
				}
			}
			return "";
		}

		public static string ResolveUnit(SaveHeader header, int unit, string deviceCode, string configUnit)
		{
			if (header != null)
			{
				// A non-blank configUnit wins over every table for any mode and kind, but only
				// with a non-null header; a null header still returns empty.
				if (!string.IsNullOrWhiteSpace(configUnit))
				{
					return configUnit;
				}
				if (header.GetMode() == SaveHeader.ModeNone && (header.GetKind() == SaveHeader.KindZero || header.GetKind() == SaveHeader.KindOne))
				{
					// Kinds zero and one read GroupTwoLabels (4 items), and kind ten reads
					// GroupFourLabels (7 items).
					return PackedRecord.FallbackTable[PackedRecord.GetLabelIndex(header)][unit];
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindTen)
				{
					return PackedRecord.FallbackTable[PackedRecord.GetLabelIndex(header)][unit];
				}
				if (header.GetMode() == SaveHeader.ModeNone && header.GetKind() == SaveHeader.KindHundred)
				{
					// Unit 1 comes from deviceCode. Other units index FifthGroupLabels, which has
					// 32 items, so units 0..31 are accepted.
					if (unit == 1)
					{
						return deviceCode;
					}
					return PackedRecord.FallbackTable[PackedRecord.GetLabelIndex(header)][unit];
				}
			}
			return "";
		}

		public object Clone()
		{
			// MemberwiseClone copies the scalar fields, but both objects would point at one
			// entries array. The next line gives the clone its own copy, and because the items are
			// longs, a shallow array copy is enough.
			PackedRecord clone = (PackedRecord)base.MemberwiseClone();
			clone.SetEntries((long[])this.GetEntries().Clone());
			return clone;
		}

		/// <summary>
		/// Runs once for the type. Each group array must be built before LabelTable, SizeTable and
		/// FallbackTable are assembled from it, or those rows would hold null.
		/// </summary>
		static PackedRecord()
		{
			PackedRecord.RecordAddress = 0;
			// Matches Parse, which reads the block offset plus 88 words: 10+88=98 and 20+88=108.
			PackedRecord.WordCountShort = 98;
			PackedRecord.WordCountLong = 108;
			PackedRecord.BlockOffsetShort = 10;
			PackedRecord.BlockOffsetLong = 20;
			// Two words per entry, so the entries take 80 words between the token and the
			// checksum.
			PackedRecord.EntryCount = 40;
			// Row indexes returned by GetLabelIndex.
			PackedRecord.ResultNone = 0;
			PackedRecord.ResultFirst = 1;
			PackedRecord.ResultSecond = 2;
			PackedRecord.SequenceZero = 0;
			PackedRecord.SequenceOne = 1;
			PackedRecord.SequenceTwo = 2;
			PackedRecord.SequenceThree = 3;
			PackedRecord.GroupOneLabels = new string[]
			{
				KeyLookup.Get(5194),
				KeyLookup.Get(5214),
				KeyLookup.Get(5236),
				KeyLookup.Get(5256)
			};
			PackedRecord.GroupOneSizes = new int[]
			{
				5,
				6,
				4,
				5
			};
			PackedRecord.GroupTwoLabels = new string[]
			{
				KeyLookup.Get(5278),
				KeyLookup.Get(5278),
				KeyLookup.Get(5284),
				KeyLookup.Get(5284)
			};
			PackedRecord.GroupThreeLabels = new string[]
			{
				KeyLookup.Get(5292),
				KeyLookup.Get(5310),
				KeyLookup.Get(5330),
				KeyLookup.Get(5348),
				KeyLookup.Get(5364),
				KeyLookup.Get(5386),
				KeyLookup.Get(5406)
			};
			PackedRecord.GroupTwoSizes = new int[]
			{
				3,
				5,
				4,
				3,
				5,
				4,
				2
			};
			PackedRecord.GroupFourLabels = new string[]
			{
				KeyLookup.Get(5420),
				KeyLookup.Get(5428),
				KeyLookup.Get(5428),
				KeyLookup.Get(5428),
				KeyLookup.Get(5434),
				KeyLookup.Get(5434),
				KeyLookup.Get(342)
			};
			PackedRecord.EmptyLabels = new string[]
			{
				""
			};
			PackedRecord.IndexSequence = new int[]
			{
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				8,
				9
			};
			PackedRecord.FifthGroupLabels = new string[]
			{
				KeyLookup.Get(5442),
				KeyLookup.Get(5448),
				KeyLookup.Get(5458),
				KeyLookup.Get(5466),
				KeyLookup.Get(5474),
				KeyLookup.Get(5480),
				KeyLookup.Get(5488),
				KeyLookup.Get(5494),
				KeyLookup.Get(5502),
				KeyLookup.Get(5420),
				KeyLookup.Get(5428),
				KeyLookup.Get(5434),
				KeyLookup.Get(5510),
				KeyLookup.Get(342),
				KeyLookup.Get(5518),
				KeyLookup.Get(5524),
				KeyLookup.Get(5532),
				KeyLookup.Get(5278),
				KeyLookup.Get(5540),
				KeyLookup.Get(5548),
				KeyLookup.Get(5284),
				KeyLookup.Get(5556),
				KeyLookup.Get(5562),
				KeyLookup.Get(5570),
				KeyLookup.Get(5578),
				KeyLookup.Get(5586),
				KeyLookup.Get(5594),
				KeyLookup.Get(694),
				KeyLookup.Get(5602),
				KeyLookup.Get(5610),
				KeyLookup.Get(5618),
				KeyLookup.Get(688)
			};
			// Row order must follow GetLabelIndex's results 0, 1 and 2.
			PackedRecord.LabelTable = new string[][]
			{
				PackedRecord.GroupOneLabels,
				PackedRecord.GroupThreeLabels,
				PackedRecord.EmptyLabels
			};
			// Each size row has as many items as the label row at the same index: 4 for
			// GroupOneLabels, 7 for GroupThreeLabels.
			PackedRecord.SizeTable = new int[][]
			{
				PackedRecord.GroupOneSizes,
				PackedRecord.GroupTwoSizes,
				PackedRecord.IndexSequence
			};
			// Read by ResolveUnit with the same row indexes; the rows hold 4, 7 and 32 items.
			PackedRecord.FallbackTable = new string[][]
			{
				PackedRecord.GroupTwoLabels,
				PackedRecord.GroupFourLabels,
				PackedRecord.FifthGroupLabels
			};
			PackedRecord.HourUnitNames = new string[]
			{
				KeyLookup.Get(5624),
				KeyLookup.Get(5630),
				KeyLookup.Get(5638)
			};
			PackedRecord.SecondUnitNames = new string[]
			{
				KeyLookup.Get(5646),
				KeyLookup.Get(5654),
				KeyLookup.Get(5664)
			};
			// Equals int.MaxValue.
			PackedRecord.OverRange = 2147483647;
		}

		private long value;

		private int sequence;

		private int rate;

		private int origin;

		private int level;

		private short status;

		private int condition;

		private ulong token;

		/// <summary>
		/// Each instance holds its own array of EntryCount items, allocated in the constructor and
		/// copied by Clone.
		/// </summary>
		private long[] entries;

		private int digits;

		private int unit;

		private uint checksum;

		private long accumulation;

		public static readonly ushort RecordAddress;

		public static readonly int WordCountShort;

		public static readonly int WordCountLong;

		public static readonly int BlockOffsetShort;

		public static readonly int BlockOffsetLong;

		public static readonly int EntryCount;

		public static readonly int ResultNone;

		public static readonly int ResultFirst;

		public static readonly int ResultSecond;

		public static readonly int SequenceZero;

		public static readonly int SequenceOne;

		public static readonly int SequenceTwo;

		public static readonly int SequenceThree;

		public static readonly string[] GroupOneLabels;

		public static readonly int[] GroupOneSizes;

		public static readonly string[] GroupTwoLabels;

		public static readonly string[] GroupThreeLabels;

		public static readonly int[] GroupTwoSizes;

		public static readonly string[] GroupFourLabels;

		public static readonly string[] EmptyLabels;

		public static readonly int[] IndexSequence;

		public static readonly string[] FifthGroupLabels;

		public static readonly string[][] LabelTable;

		public static readonly int[][] SizeTable;

		public static readonly string[][] FallbackTable;

		public static readonly string[] HourUnitNames;

		public static readonly string[] SecondUnitNames;

		public static readonly int OverRange;
	}
}
