/*
 * Writes a sample log file through a background writer thread. Open creates the file, starts the
 * thread and queues header lines. RecordSample adds each value to an in-memory list and queues a
 * timestamped line. WriterLoop drains that queue to the file every 10 ms. WriteSummary waits for
 * the queue to empty, appends count, average, minimum, maximum and standard deviation, closes the
 * file, and then sets the stop flag that ends WriterLoop. Both threads share pendingLines, which
 * is locked on itself.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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

		/// <summary>
		/// Holds text waiting to be written. EnqueueLine, WriterLoop and WriteSummary all lock on
		/// this list.
		/// </summary>
		private LinkedList<string> pendingLines;

		/// <summary>
		/// Holds raw unscaled values, locked on itself in RecordSample. WriteSummary scales them
		/// through ToScaled before computing statistics.
		/// </summary>
		private List<long> samples;

		private List<string> sampleLabels;

		private SaveHeader header;

		private string deviceCode;

		public DateTime GetStartTime()
		{
			return startTime;
		}

		public void SetStartTime(DateTime a)
		{
			startTime = a;
		}

		public DateTime GetReportTime()
		{
			return reportTime;
		}

		public void SetReportTime(DateTime a)
		{
			reportTime = a;
		}

		public int Unit
		{
			get
			{
				return unitIndex;
			}
			set
			{
				unitIndex = value;
			}
		}

		public int GetDigits()
		{
			return digits;
		}

		public void SetDigits(int a)
		{
			digits = a;
		}

		public int GetRate()
		{
			return rate;
		}

		public void SetRate(int a)
		{
			rate = a;
		}

		public int GetOrigin()
		{
			return origin;
		}

		public void SetOrigin(int a)
		{
			origin = a;
		}

		public int GetBatchSize()
		{
			return batchSize;
		}

		public void SetBatchSize(int a)
		{
			batchSize = a;
		}

		public bool IsThrottleEnabled()
		{
			return throttleEnabled;
		}

		public void SetThrottleEnabled(bool a)
		{
			throttleEnabled = a;
		}

		public int GetThrottleLimit()
		{
			return throttleLimit;
		}

		public void SetThrottleLimit(int a)
		{
			throttleLimit = a;
		}

		public DateTime GetLastEmitTime()
		{
			return lastEmitTime;
		}

		public void SetLastEmitTime(DateTime a)
		{
			lastEmitTime = a;
		}

		public string GetFilePath()
		{
			return filePath;
		}

		public void SetFilePath(string a)
		{
			filePath = a;
		}

		public bool IsStopRequested()
		{
			return stopRequested;
		}

		public void SetStopRequested(bool a)
		{
			stopRequested = a;
		}

		public bool IsCustomEncoding()
		{
			return customEncoding;
		}

		public void SetCustomEncoding(bool a)
		{
			customEncoding = a;
		}

		/// <summary>
		/// Start, report and last-emit times all begin at the same instant, so the first sample's
		/// timestamp is measured from construction.
		/// </summary>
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

		/// <summary>
		/// GetFilePath must be set before this call. The file is overwritten, not appended to, and
		/// its encoding depends on IsCustomEncoding. The thread starts before the header lines are
		/// queued, and the queue keeps them in order.
		/// </summary>
		public void Open(SaveHeader deviceHeader, string deviceCode, string configUnit)
		{
			SetCustomEncoding(IsCustomEncoding());
			header = deviceHeader;
			this.deviceCode = deviceCode;
			writer = new StreamWriter(GetFilePath(), append: false, IsCustomEncoding() ? Encoding.GetEncoding(KeyLookup.Get(1428)) : Encoding.UTF8);
			writerThread = new Thread(WriterLoop);
			writerThread.Start();
			EnqueueLine(KeyLookup.Get(6038) + GetStartTime().ToString(KeyLookup.Get(6054)) + KeyLookup.Get(6104));
			EnqueueLine(KeyLookup.Get(6114) + GetReportTime().ToString(KeyLookup.Get(6054)) + KeyLookup.Get(6104));
			EnqueueLine(KeyLookup.Get(6130) + GetRate() + KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6156) + PackedRecord.GetLabel(deviceHeader, Unit, GetDigits(), deviceCode, configUnit) + KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6148));
			EnqueueLine(KeyLookup.Get(6166));
			EnqueueLine(KeyLookup.Get(6148));
		}

		public void WriterLoop()
		{
			// The loop runs until WriteSummary sets the stop flag. Any exception is swallowed, so
			// one failed write does not end the thread.
			while (!IsStopRequested())
			{
				try
				{
					Monitor.Enter(pendingLines);
					try
					{
						while (pendingLines.Count > 0)
						{
							string line = pendingLines.First();
							pendingLines.RemoveFirst();
							// Write, not WriteLine, so each queued string reaches the file exactly
							// as queued.
							writer.Write(line);
						}
					}
					finally
					{
						Monitor.Exit(pendingLines);
					}
					// Sleeping outside the lock lets EnqueueLine add lines between drains.
					Thread.Sleep(10);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The summary is written directly to the writer rather than queued. It must therefore wait
		/// until WriterLoop has drained every pending line.
		/// </summary>
		public void WriteSummary()
		{
			Monitor.Enter(pendingLines);
			try
			{
				while (pendingLines.Count > 0)
				{
					// Monitor.Wait releases the lock for up to 10 ms, which lets WriterLoop take
					// it and empty the queue.
					Monitor.Wait(pendingLines, 10);
				}
			}
			finally
			{
				Monitor.Exit(pendingLines);
			}
			try
			{
				// With no samples, Average throws, and the catch prints the stack trace. The
				// finally block still flushes and closes the file.
				double[] m = Array.ConvertAll(samples.ToArray(), ToScaled);
				writer.WriteLine(KeyLookup.Get(6148));
				writer.WriteLine(KeyLookup.Get(6196) + samples.Count + KeyLookup.Get(6148));
				// Summary values get two more decimal places than the per-sample lines.
				writer.WriteLine(KeyLookup.Get(6210) + FormatValue(m.Average(), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6222) + FormatValue(MathNet.Numerics.Statistics.Statistics.Minimum(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6234) + FormatValue(MathNet.Numerics.Statistics.Statistics.Maximum(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
				writer.WriteLine(KeyLookup.Get(6246) + FormatValue(MathNet.Numerics.Statistics.Statistics.StandardDeviation(m), PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()] + 2));
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.StackTrace);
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
			// The flag is set only after the writer is closed, so WriterLoop exits on its next
			// check.
			SetStopRequested(a: true);
		}

		public void RecordSample(long value, string status)
		{
			try
			{
				Monitor.Enter(samples);
				try
				{
					samples.Add(value);
					sampleLabels.Add(status);
					string text = "";
					// When throttling is on with a positive limit, each line is stamped with the
					// current time.
					if (IsThrottleEnabled() && GetThrottleLimit() > 0)
					{
						SetLastEmitTime(DateTime.Now);
						text = GetLastEmitTime().ToString(KeyLookup.Get(6054));
					}
					else
					{
						// The expected gap between samples in milliseconds. For example, rate 10
						// gives 100 ms. If more than 150 ms have passed, the stamp advances by
						// exactly 100 ms instead of jumping to now. With rate 0 the gap is
						// infinite, the comparison is false, and the current time is used.
						double num = 1000.0 / GetRate();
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
					// samples.Count serves as the 1-based line number, because the value was
					// already added.
					EnqueueLine(samples.Count + KeyLookup.Get(6258) + text + KeyLookup.Get(6266) + status + KeyLookup.Get(6274) + FormatSample(value, GetDigits()) + KeyLookup.Get(6148));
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

		private string FormatSample(long value, int digits)
		{
			return ThreadSafeControls.FormatFixedPoint(value, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][digits]);
		}

		/// <summary>
		/// Builds a custom format string from looked-up keys. The key 24 text is left-padded with
		/// '0' to `digits` characters in two places.
		/// </summary>
		private string FormatValue(double value, int digits)
		{
			return value.ToString(KeyLookup.Get(378) + KeyLookup.Get(24).PadLeft(digits, '0') + KeyLookup.Get(388) + KeyLookup.Get(24).PadLeft(digits, '0'));
		}

		private double ToScaled(long value)
		{
			// Divides by a power of ten taken from SizeTable. For example, an entry of 3 turns
			// 12345 into 12.345.
			return Convert.ToDouble(value) / Math.Pow(10.0, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(header)][GetDigits()]);
		}
	}
}
