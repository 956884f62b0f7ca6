using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BinaryRecords;
using SaveData;
using SettingKeys;
using ThreadSafeUi;

namespace Logging
{
	internal class StatLogger
	{
		private DateTime startTime;

		private DateTime reportTime;

		private int unitIndex;

		private int digits;

		private int rate;

		private int origin;

		private int batchSize;

		private bool throttleEnabled;

		private int throttleLimit;

		private DateTime lastEmitTime;

		private string filePath;

		private bool stopRequested;

		private bool customEncoding;

		private StreamWriter writer;

		private Thread writerThread;

		private LinkedList<string> pendingLines;

		private List<long> samples;

		private List<string> sampleLabels;

		private SaveHeader header;

		private string deviceCode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime GetStartTime()
		{
			return startTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetStartTime(DateTime a)
		{
			startTime = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime GetReportTime()
		{
			return reportTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetReportTime(DateTime a)
		{
			reportTime = a;
		}

		public int Unit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return unitIndex;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				unitIndex = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetDigits()
		{
			return digits;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDigits(int a)
		{
			digits = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRate()
		{
			return rate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRate(int a)
		{
			rate = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetOrigin()
		{
			return origin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetOrigin(int a)
		{
			origin = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetBatchSize()
		{
			return batchSize;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBatchSize(int a)
		{
			batchSize = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsThrottleEnabled()
		{
			return throttleEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetThrottleEnabled(bool a)
		{
			throttleEnabled = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetThrottleLimit()
		{
			return throttleLimit;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetThrottleLimit(int a)
		{
			throttleLimit = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime GetLastEmitTime()
		{
			return lastEmitTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLastEmitTime(DateTime a)
		{
			lastEmitTime = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetFilePath()
		{
			return filePath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFilePath(string a)
		{
			filePath = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsStopRequested()
		{
			return stopRequested;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetStopRequested(bool a)
		{
			stopRequested = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsCustomEncoding()
		{
			return customEncoding;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCustomEncoding(bool a)
		{
			customEncoding = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StatLogger()
		{
			SetStopRequested(a: false);
			SetStartTime(DateTime.Now);
			SetReportTime(GetStartTime());
			SetLastEmitTime(GetStartTime());
			Unit = 0;
			SetDigits(0);
			SetRate(0);
			SetOrigin(0);
			SetBatchSize(1);
			SetThrottleLimit(0);
			SetCustomEncoding(a: true);
			samples = new List<long>();
			sampleLabels = new List<string>();
			pendingLines = new LinkedList<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Open(SaveHeader a, string b, string m)
		{
			SetCustomEncoding(IsCustomEncoding());
			header = a;
			deviceCode = b;
			writer = new StreamWriter(GetFilePath(), append: false, IsCustomEncoding() ? Encoding.GetEncoding(KeyLookup.Get(1428)) : Encoding.UTF8);
			writerThread = new Thread(WriterLoop);
			writerThread.Start();
			EnqueueLine(KeyLookup.Get(6038) + GetStartTime().ToString(KeyLookup.Get(6054)) + KeyLookup.Get(6104));
			EnqueueLine(KeyLookup.Get(6114) + GetReportTime().ToString(KeyLookup.Get(6054)) + KeyLookup.Get(6104));
			EnqueueLine(KeyLookup.Get(6130) + GetRate() + KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6156) + PackedRecord.GetLabel(a, Unit, GetDigits(), b, m) + KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6166));
			EnqueueLine(KeyLookup.Get(6148));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriterLoop()
		{
			while (!IsStopRequested())
			{
				try
				{
					Monitor.Enter(pendingLines);
					try
					{
						while (pendingLines.Count > 0)
						{
							writer.Write(pendingLines.First());
							pendingLines.RemoveFirst();
						}
					}
					finally
					{
						Monitor.Exit(pendingLines);
					}
					Thread.Sleep(10);
				}
				catch
				{
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteSummary()
		{
			Monitor.Enter(pendingLines);
			try
			{
				while (pendingLines.Count > 0)
				{
					Monitor.Wait(pendingLines, 10);
				}
			}
			finally
			{
				Monitor.Exit(pendingLines);
			}
			try
			{
				double[] m = Array.ConvertAll(samples.ToArray(), ToScaled);
				writer.WriteLine(KeyLookup.Get(6148));
				writer.WriteLine(KeyLookup.Get(6196) + samples.Count + KeyLookup.Get(6148));
				writer.WriteLine(KeyLookup.Get(6210) + FormatValue(m.Average(), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6222) + FormatValue(MathNet.Numerics.Statistics.Statistics.Minimum(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6234) + FormatValue(MathNet.Numerics.Statistics.Statistics.Maximum(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6246) + FormatValue(MathNet.Numerics.Statistics.Statistics.StandardDeviation(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
			}
			catch (Exception value)
			{
				Console.WriteLine(value.StackTrace);
			}
			finally
			{
				try
				{
					writer.Flush();
				}
				catch
				{
				}
				try
				{
					writer.Close();
				}
				catch
				{
				}
			}
			SetStopRequested(a: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RecordSample(long a, string b)
		{
			try
			{
				Monitor.Enter(samples);
				try
				{
					samples.Add(a);
					sampleLabels.Add(b);
					string text = "";
					if (IsThrottleEnabled() && GetThrottleLimit() > 0)
					{
						SetLastEmitTime(DateTime.Now);
						text = GetLastEmitTime().ToString(KeyLookup.Get(6054));
					}
					else
					{
						double num = 1000.0 / (double)GetRate();
						if ((DateTime.Now - GetLastEmitTime()).TotalMilliseconds > num * 1.5)
						{
							SetLastEmitTime(GetLastEmitTime().AddMilliseconds(num));
						}
						else
						{
							SetLastEmitTime(DateTime.Now);
						}
						text = GetLastEmitTime().ToString(KeyLookup.Get(6054));
					}
					EnqueueLine(samples.Count + KeyLookup.Get(6258) + text + KeyLookup.Get(6266) + b + KeyLookup.Get(6274) + FormatSample(a, GetDigits()) + KeyLookup.Get(6148));
				}
				finally
				{
					Monitor.Exit(samples);
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnqueueLine(string a)
		{
			try
			{
				Monitor.Enter(pendingLines);
				try
				{
					pendingLines.AddLast(a);
				}
				finally
				{
					Monitor.Exit(pendingLines);
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatSample(long a, int b)
		{
			return ThreadSafeControls.FormatFixedPoint(a, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][b]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatValue(double a, int b)
		{
			return a.ToString(KeyLookup.Get(378) + KeyLookup.Get(24).PadLeft(b, '0') + KeyLookup.Get(388) + KeyLookup.Get(24).PadLeft(b, '0'));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double ToScaled(long a)
		{
			return Convert.ToDouble(a) / Math.Pow(10.0, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()]);
		}
	}
}
