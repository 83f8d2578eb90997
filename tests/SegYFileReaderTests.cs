/*
 * Writes small SEG-Y files to temporary paths in either byte order and runs SegYFileReader on
 * them. The checks cover file header values, the trace header rewrite done by the Convert loop,
 * and a caller that reads and writes navigation itself. Put and Get build and inspect fields at
 * fixed byte offsets. Each rewrite test reads the file back only after CloseFile.
 */
using System;
using System.IO;
using Xunit;

namespace LanlaZo.Tests
{
	public class SegYFileReaderTests
	{
		// Trace header offsets of the fields the reader rewrites.
		const int NavScale = 70, SourceX = 72, SourceY = 76, RcvrX = 80, RcvrY = 84, Coordinates = 88;

		/// <summary>
		/// Writes a SEG-Y file in either byte order: a 3600-byte file header, then one trace of
		/// samples * bytes-per-sample of data per row of { Coordinates, SourceX, SourceY, RcvrX, RcvrY }.
		/// </summary>
		static string WriteSegY(bool bigEndian, ushort format, ushort interval, ushort samples, params int[][] traces)
		{
			// Format 3 gets 2 bytes per sample and every other format 4, so format 1 with 8
			// samples gives 240 + 32 = 272 bytes per trace. The later offsets 3600 + 240 + 8 * 4
			// rely on this.
			int traceLength = 240 + samples * (format == 3 ? 2 : 4);
			byte[] bytes = new byte[3600 + traces.Length * traceLength];
			// These are the sample interval, samples per trace and format code fields of the SEG-Y
			// binary header, counted from the start of the file.
			Put(bytes, 3216, 2, interval, bigEndian);
			Put(bytes, 3220, 2, samples, bigEndian);
			Put(bytes, 3224, 2, format, bigEndian);
			for (int i = 0; i < traces.Length; i++)
			{
				int t = 3600 + i * traceLength;
				Put(bytes, t + Coordinates, 2, traces[i][0], bigEndian);
				Put(bytes, t + SourceX, 4, traces[i][1], bigEndian);
				Put(bytes, t + SourceY, 4, traces[i][2], bigEndian);
				Put(bytes, t + RcvrX, 4, traces[i][3], bigEndian);
				Put(bytes, t + RcvrY, 4, traces[i][4], bigEndian);
				// Trace header offset 114 holds this trace's sample count.
				Put(bytes, t + 114, 2, samples, bigEndian);
			}
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, bytes);
			return path;
		}

		static void Put(byte[] bytes, int at, int size, long value, bool bigEndian)
		{
			for (int i = 0; i < size; i++)
			{
				// Byte i holds bits 8i and up, mirrored for big-endian: 0x0102 in 2 bytes
				// big-endian gives 0x01 then 0x02. Higher bits beyond size are dropped.
				bytes[at + (bigEndian ? size - 1 - i : i)] = (byte)(value >> (8 * i));
			}
		}

		static int Get(byte[] bytes, int at, int size, bool bigEndian)
		{
			long value = 0;
			for (int i = 0; i < size; i++)
			{
				value |= (long)bytes[at + (bigEndian ? size - 1 - i : i)] << (8 * i);
			}
			// The cast sign-extends 2-byte fields, so 0xFFFF reads as -1.
			return size == 2 ? (short)value : (int)value;
		}

		/// <summary>
		/// The main window's Convert: every trace until the end of the stream or a No.
		/// </summary>
		static byte[] Rewrite(string path, int zone, bool fixKnudsen)
		{
			// The condition checks the position before each call, so the loop never calls
			// ReWriteTraceHeader at the end of the stream. It stops on the first false.
			SegYFileReader reader = new SegYFileReader(path, fixKnudsen, null, true);
			while (reader.segyFileStream.Position < reader.segyFileStream.Length && reader.ReWriteTraceHeader(zone))
			{
			}
			reader.CloseFile();
			return File.ReadAllBytes(path);
		}

		[Fact]
		public void FileHeaderGivesByteOrderAndSampleSize()
		{
			SegYFileReader reader = new SegYFileReader(WriteSegY(true, 1, 1000, 8), false, null, false);
			Assert.True(reader.ByteOrderSwapped());
			Assert.Equal(4, reader.GetBytesPerSample());
			Assert.Equal(1000, reader.GetSampleInterval());
			Assert.Equal(8, reader.GetNumberSamples());
			reader.CloseFile();

			reader = new SegYFileReader(WriteSegY(false, 3, 500, 6), false, null, false);
			Assert.False(reader.ByteOrderSwapped());
			Assert.Equal(2, reader.GetBytesPerSample());
			reader.CloseFile();

			// IEEE float and one-byte samples in a big-endian file.
			reader = new SegYFileReader(WriteSegY(true, 5, 1000, 8), false, null, false);
			Assert.True(reader.ByteOrderSwapped());
			Assert.Equal(4, reader.GetBytesPerSample());
			reader.CloseFile();
			reader = new SegYFileReader(WriteSegY(true, 8, 1000, 8), false, null, false);
			Assert.True(reader.ByteOrderSwapped());
			Assert.Equal(1, reader.GetBytesPerSample());
			reader.CloseFile();
		}

		[Fact]
		public void GeodeticTracesGetUtmInEveryTrace()
		{
			// Receiver x and y hold -122.5 and 45.5 in millionths of a degree. The expected UTM is
			// the GeoDeticPosition result in whole metres.
			int[] trace = { 0, 0, 0, -122500000, 45500000 };
			byte[] bytes = Rewrite(WriteSegY(true, 1, 1000, 8, trace, trace), 0, false);
			foreach (int t in new[] { 3600, 3600 + 240 + 8 * 4 })
			{
				Assert.Equal(539063, Get(bytes, t + SourceX, 4, true));
				Assert.Equal(5038618, Get(bytes, t + SourceY, 4, true));
				Assert.Equal(45500000, Get(bytes, t + RcvrY, 4, true));
				Assert.Equal(0, Get(bytes, t + Coordinates, 2, true));
			}

			// Forcing zone 11 on a point in zone 10 gives an easting far west of that zone's
			// central meridian.
			bytes = Rewrite(WriteSegY(false, 3, 1000, 8, trace), 11, false);
			Assert.Equal(70313, Get(bytes, 3600 + SourceX, 4, false));
			Assert.Equal(5053228, Get(bytes, 3600 + SourceY, 4, false));
		}

		[Fact]
		public void ArcSecondTracesBecomeDegreesAndUtmWithoutAsking()
		{
			// -441000000 and 163800000 are -122.5 and 45.5 times 3600 times 1000. After the
			// rewrite they appear as millionths of a degree in the receiver fields and as UTM in
			// the source fields.
			int[] arcSeconds = { 2, -441000000, 163800000, 0, 0 };
			// A trace with all zero navigation stays zero, but its scalar and coordinate code
			// still become 1.
			int[] nowhere = { 2, 0, 0, 0, 0 };
			byte[] bytes = Rewrite(WriteSegY(true, 1, 1000, 8, arcSeconds, nowhere), 0, true);

			Assert.Equal(539063, Get(bytes, 3600 + SourceX, 4, true));
			Assert.Equal(5038618, Get(bytes, 3600 + SourceY, 4, true));
			Assert.Equal(45500000, Get(bytes, 3600 + RcvrY, 4, true));
			Assert.Equal(-122500000, Get(bytes, 3600 + RcvrX, 4, true));
			Assert.Equal(1, Get(bytes, 3600 + NavScale, 2, true));
			Assert.Equal(1, Get(bytes, 3600 + Coordinates, 2, true));

			int second = 3600 + 240 + 8 * 4;
			foreach (int field in new[] { SourceX, SourceY, RcvrX, RcvrY })
			{
				Assert.Equal(0, Get(bytes, second + field, 4, true));
			}
			Assert.Equal(1, Get(bytes, second + NavScale, 2, true));
			Assert.Equal(1, Get(bytes, second + Coordinates, 2, true));
		}

		[Fact]
		public void NavigationIsReadAndWrittenBackByACaller()
		{
			string path = WriteSegY(true, 1, 1000, 8, new[] { 1, 11, 12, 13, 14 }, new[] { 1, 21, 22, 23, 24 });
			byte[] expected = File.ReadAllBytes(path);
			double sX, sY, rX, rY;

			SegYFileReader reader = new SegYFileReader(path);
			reader.ReadTraceHeaderNav(out sX, out sY, out rX, out rY);
			Assert.Equal(new double[] { 11, 12, 13, 14 }, new[] { sX, sY, rX, rY });
			reader.WriteTraceHeaderNav(539063, 5038618, -122500000, 45500000, 1, 1);
			// Writing the navigation leaves the stream at the start of the second trace.
			Assert.Equal(3600 + 240 + 8 * 4, reader.segyFileStream.Position);

			reader.ReadTraceHeaderNav(out sX, out sY, out rX, out rY);
			Assert.Equal(21, sX);
			// The second trace header and the file header are written back as they were read. The
			// final comparison allows changes only to the first trace's four fields and scalar.
			reader.WriteTraceHeader();
			reader.segyFileStream.Seek(0, SeekOrigin.Begin);
			reader.WriteFileHeader();
			reader.CloseFile();

			Put(expected, 3600 + SourceX, 4, 539063, true);
			Put(expected, 3600 + SourceY, 4, 5038618, true);
			Put(expected, 3600 + RcvrX, 4, -122500000, true);
			Put(expected, 3600 + RcvrY, 4, 45500000, true);
			Put(expected, 3600 + NavScale, 2, 1, true);
			Assert.Equal(expected, File.ReadAllBytes(path));
		}
	}
}
