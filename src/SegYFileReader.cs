/*
 * Opens a SEG-Y seismic file and reads its 3600-byte file header into an explicit-layout struct.
 * From the sample-format code it decides whether multi-byte values must be byte-swapped and how
 * many bytes each sample takes. Traces are then walked in order from the stream's current
 * position: each 240-byte trace header is read, its position fields decoded and, where needed,
 * turned into northing and easting, then written back in the file's own byte order before the
 * stream skips the trace's samples. ReadFileHeader sets the swap flag and bytes-per-sample that
 * every trace method depends on, so it runs in both constructors before any trace call.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace LanlaZo
{
	/// <summary>
	/// Owns segyFileStream from construction until CloseFile; every trace method expects the stream
	/// to sit at the first byte of a trace header when called.
	/// </summary>
	class SegYFileReader
	{
		string segyFileName;
		string navigationFileName;
		/// <summary>
		/// Left null when a constructor returns early on a read-only file, so callers must not use
		/// the reader in that case.
		/// </summary>
		public FileStream segyFileStream;

		/// <summary>
		/// Overlays the whole file header: 80 * 8 + 2560 = 3200 bytes of text, then binary fields
		/// ending at 3506 + 47 * 2 = 3600 bytes. Values keep the file's byte order; nothing is
		/// swapped while marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 1)]
		public unsafe struct fileHeader
		{
			[FieldOffset(0)]
			public fixed byte digVersion[80];
			[FieldOffset(80)]
			public fixed byte computerName[80];
			[FieldOffset(160)]
			public fixed byte channel0[80];
			[FieldOffset(240)]
			public fixed byte channel1[80];
			[FieldOffset(320)]
			public fixed byte channel2[80];
			[FieldOffset(400)]
			public fixed byte channel3[80];
			[FieldOffset(480)]
			public fixed byte channel4[80];
			[FieldOffset(560)]
			public fixed byte channel5[80];
			[FieldOffset(640)]
			fixed byte Text[2560];
			[MarshalAs(UnmanagedType.I4), FieldOffset(3200)]
			public int JobId;
			[MarshalAs(UnmanagedType.I4), FieldOffset(3204)]
			public int LineNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(3208)]
			public int FileNumber;
			[FieldOffset(3212)]
			fixed short dummy[2];
			[MarshalAs(UnmanagedType.U2), FieldOffset(3216)]
			public UInt16 SampleInterval;
			[MarshalAs(UnmanagedType.U2), FieldOffset(3218)]
			public UInt16 FieldSampleInt;
			[MarshalAs(UnmanagedType.U2), FieldOffset(3220)]
			public UInt16 Samples;
			[MarshalAs(UnmanagedType.U2), FieldOffset(3222)]
			public UInt16 FieldSamples;
			[MarshalAs(UnmanagedType.U2), FieldOffset(3224)]
			public UInt16 Format;
			[MarshalAs(UnmanagedType.I2), FieldOffset(3226)]
			public Int16 dummy2;
			[MarshalAs(UnmanagedType.I2), FieldOffset(3228)]
			public short TraceSortCode;
			[FieldOffset(3230)]
			fixed short dummy3[12];
			[MarshalAs(UnmanagedType.I2), FieldOffset(3254)]
			public short MeasurementUnits;
			[MarshalAs(UnmanagedType.I2), FieldOffset(3256)]
			public short SignalPolarity;
			[FieldOffset(3258)]
			fixed short dummy4[121];
			[MarshalAs(UnmanagedType.I2), FieldOffset(3500)]
			public short SegyVersion;
			[MarshalAs(UnmanagedType.I2), FieldOffset(3502)]
			public short FixedLength;
			[MarshalAs(UnmanagedType.I2), FieldOffset(3504)]
			public short ExtendedHeaderCount;
			[FieldOffset(3506)]
			fixed short Reserved[47];
		}

		/// <summary>
		/// Overlays one trace header of 200 + 20 * 2 = 240 bytes; like fileHeader it holds values
		/// exactly as stored, so each reader swaps the fields it uses when bSwapBytes is set.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 1)]
		public unsafe struct traceHeader
		{
			[MarshalAs(UnmanagedType.I4), FieldOffset(0)]
			public int LineTraceNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(4)]
			public int FileTraceNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(8)]
			public int ShotNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(12)]
			public int FieldTraceNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(16)]
			public int ep;
			[MarshalAs(UnmanagedType.I4), FieldOffset(20)]
			public int CdpNumber;
			[MarshalAs(UnmanagedType.I4), FieldOffset(24)]
			public int Channel;
			[MarshalAs(UnmanagedType.I2), FieldOffset(28)]
			public Int16 TraceId;
			[MarshalAs(UnmanagedType.I2), FieldOffset(30)]
			Int16 nva;
			[MarshalAs(UnmanagedType.I2), FieldOffset(32)]
			Int16 nhs;
			[MarshalAs(UnmanagedType.I2), FieldOffset(34)]
			Int16 datause;
			[MarshalAs(UnmanagedType.I4), FieldOffset(36)]
			public int Offset;
			[MarshalAs(UnmanagedType.I4), FieldOffset(40)]
			public int RcvrDepth;
			[MarshalAs(UnmanagedType.I4), FieldOffset(44)]
			int surfaceelev; //surface_elevation_at_rx_group;
			[MarshalAs(UnmanagedType.I4), FieldOffset(48)]
			public int SourceDepth;
			[MarshalAs(UnmanagedType.I4), FieldOffset(52)]
			int gdel;
			[MarshalAs(UnmanagedType.I4), FieldOffset(56)]
			int sdel;
			[MarshalAs(UnmanagedType.I4), FieldOffset(60)]
			public int SourceWaterDepth;
			[MarshalAs(UnmanagedType.U4), FieldOffset(64)]
			public uint RcvrWaterDepth;
			[MarshalAs(UnmanagedType.I2), FieldOffset(68)]
			public Int16 DepthScale;
			[MarshalAs(UnmanagedType.I2), FieldOffset(70)]
			public Int16 NavScale;
			[MarshalAs(UnmanagedType.I4), FieldOffset(72)]
			public int SourceX;
			[MarshalAs(UnmanagedType.I4), FieldOffset(76)]
			public int SourceY;
			[MarshalAs(UnmanagedType.I4), FieldOffset(80)]
			public int RcvrX;
			[MarshalAs(UnmanagedType.I4), FieldOffset(84)]
			public int RcvrY;
			[MarshalAs(UnmanagedType.I2), FieldOffset(88)]
			public short Coordinates;
			[MarshalAs(UnmanagedType.I2), FieldOffset(90)]
			public Int16 WaterVelocity;
			[MarshalAs(UnmanagedType.I2), FieldOffset(92)]
			Int16 swv;
			[MarshalAs(UnmanagedType.I2), FieldOffset(94)]
			Int16 sut;
			[MarshalAs(UnmanagedType.I2), FieldOffset(96)]
			Int16 gut;
			[MarshalAs(UnmanagedType.I2), FieldOffset(98)]
			public Int16 sstat;
			[MarshalAs(UnmanagedType.I2), FieldOffset(100)]
			Int16 gstat;
			[MarshalAs(UnmanagedType.I2), FieldOffset(102)]
			public Int16 tstat;
			[MarshalAs(UnmanagedType.I2), FieldOffset(104)]
			short Layback;
			[MarshalAs(UnmanagedType.I2), FieldOffset(106)]
			short lagb;
			[MarshalAs(UnmanagedType.I2), FieldOffset(108)]
			public Int16 Delay;
			[MarshalAs(UnmanagedType.I2), FieldOffset(110)]
			short mutes; 
			[MarshalAs(UnmanagedType.I2), FieldOffset(112)]
			short mutee;
			[MarshalAs(UnmanagedType.U2), FieldOffset(114)]
			public UInt16 Samples;
			[MarshalAs(UnmanagedType.I2), FieldOffset(116)]
			public Int16 SampleInterval;
			[MarshalAs(UnmanagedType.I2), FieldOffset(118)]
			public Int16 GainType;
			[MarshalAs(UnmanagedType.I2), FieldOffset(120)]
			public Int16 GainConstant;
			[MarshalAs(UnmanagedType.I2), FieldOffset(122)]
			public Int16 InitGain;
			[MarshalAs(UnmanagedType.I2), FieldOffset(124)]
			Int16 corelate;
			[MarshalAs(UnmanagedType.I2), FieldOffset(126)]
			Int16 sweepstart;
			[MarshalAs(UnmanagedType.I2), FieldOffset(128)]
			Int16 sweepend;
			[MarshalAs(UnmanagedType.I2), FieldOffset(130)]
			Int16 sweeptime;
			[MarshalAs(UnmanagedType.I2), FieldOffset(132)]
			Int16 sweeptype;
			[MarshalAs(UnmanagedType.I2), FieldOffset(134)]
			Int16 sweeptaperstart;
			[MarshalAs(UnmanagedType.I2), FieldOffset(136)]
			Int16 sweeptaperend;
			[MarshalAs(UnmanagedType.I2), FieldOffset(138)]
			Int16 tapertype;
			[MarshalAs(UnmanagedType.I2), FieldOffset(140)]
			Int16 aliasfilterfreq;
			[MarshalAs(UnmanagedType.I2), FieldOffset(142)]
			Int16 aliasfilterslope;
			[MarshalAs(UnmanagedType.I2), FieldOffset(144)]
			Int16 notchfreq;
			[MarshalAs(UnmanagedType.I2), FieldOffset(146)]
			Int16 nothchslope;
			[MarshalAs(UnmanagedType.I2), FieldOffset(148)]
			Int16 lowcutfreq;
			[MarshalAs(UnmanagedType.I2), FieldOffset(150)]
			Int16 lowcutslope;
			[MarshalAs(UnmanagedType.I2), FieldOffset(152)]
			Int16 highcutfreq;
			[MarshalAs(UnmanagedType.I2), FieldOffset(154)]
			Int16 highcutslope;
			[MarshalAs(UnmanagedType.I2), FieldOffset(156)]
			public Int16 Year;
			[MarshalAs(UnmanagedType.I2), FieldOffset(158)]
			public Int16 Day;
			[MarshalAs(UnmanagedType.I2), FieldOffset(160)]
			public Int16 Hour;
			[MarshalAs(UnmanagedType.I2), FieldOffset(162)]
			public Int16 Minute;
			[MarshalAs(UnmanagedType.I2), FieldOffset(164)]
			public Int16 Second;
			[MarshalAs(UnmanagedType.I2), FieldOffset(166)]
			public Int16 MilliSecond;
			[MarshalAs(UnmanagedType.I2), FieldOffset(168)]
			Int16 traceweight;
			[MarshalAs(UnmanagedType.I2), FieldOffset(170)]
			Int16 groupswitchnumber;
			[MarshalAs(UnmanagedType.I2), FieldOffset(172)]
			Int16 grouptracenumber;
			[MarshalAs(UnmanagedType.I2), FieldOffset(174)]
			Int16 grouplasttracenumber;
			[MarshalAs(UnmanagedType.I2), FieldOffset(176)]
			public Int16 HuntecFireDelay;
			[MarshalAs(UnmanagedType.I2), FieldOffset(178)]
			Int16 taper;
			[MarshalAs(UnmanagedType.I2), FieldOffset(180)]
			Int16 TriggerInterval;
			[MarshalAs(UnmanagedType.I2), FieldOffset(182)]
			public Int16 Res0;
			[MarshalAs(UnmanagedType.I2), FieldOffset(184)]
			public Int16 Res1;
			[MarshalAs(UnmanagedType.I2), FieldOffset(186)]
			public Int16 Res2;
			[MarshalAs(UnmanagedType.I2), FieldOffset(188)]
			Int16 Res3;
			[MarshalAs(UnmanagedType.I2), FieldOffset(190)]
			public Int16 Log;
			[MarshalAs(UnmanagedType.I2), FieldOffset(192)]
			public Int16 Sog;
			[MarshalAs(UnmanagedType.I2), FieldOffset(194)]
			public Int16 Gyro;
			[MarshalAs(UnmanagedType.I2), FieldOffset(196)]
			public Int16 Cog;
			[MarshalAs(UnmanagedType.I2), FieldOffset(198)]
			public Int16 HuntecPowerLevel;
			[FieldOffset(200)]
			fixed short Reserved[20];
		}

		/// <summary>
		/// Raw header as read, still in file byte order, which is why WriteFileHeader can write it
		/// back unchanged.
		/// </summary>
		fileHeader thisFileHeader;
		/// <summary>
		/// Filled by ReadTraceHeaderNav and written by WriteTraceHeaderNav or WriteTraceHeader, so
		/// a read must come before either write.
		/// </summary>
		traceHeader thisTraceHeader;
		/// <summary>
		/// True when the file's byte order differs from the host's; every multi-byte header field
		/// is passed through a swap helper in that case, both when read and when written.
		/// </summary>
		bool bSwapBytes;
		/// <summary>
		/// 4 for format codes 1, 2 and 4, 2 for code 3; any other code leaves it unchanged, which
		/// is zero on a new reader, so trace skips then move by zero bytes.
		/// </summary>
		short bytesPerSample;
		/// <summary>
		/// Set when the decoded header gives a positive sample count and sample interval.
		/// </summary>
		bool bFormatTestPassed;
		/// <summary>
		/// These four hold host-order copies of the file header values, unlike the raw copies in
		/// thisFileHeader.
		/// </summary>
		UInt16 SampleInterval;
		UInt16 FieldSampleInt;
		UInt16 Samples;
		UInt16 FieldSamples;

		/// <summary>
		/// When false, the first trace whose Coordinates field is 2 brings up a Yes/No prompt; a
		/// Yes sets it so later traces convert without asking.
		/// </summary>
		bool bFixKnudsen;

		/// <summary>
		/// Opens the file read-write when bWriting is set, otherwise read-only, then reads and
		/// decodes the file header.
		/// </summary>
		public SegYFileReader(string fName,bool fixKnudsen, string navigationFile, bool bWriting)
		{
			if (bWriting)
			{
				FileInfo f = new FileInfo(fName);
				// On a read-only file this shows a message and returns before the stream is opened
				// or any header is read.
				if (f.IsReadOnly)
				{
					System.Windows.Forms.MessageBox.Show("Aborting Process.  Check/Change file to allow write access.", "File is read only");
					return;
				}
				segyFileStream = new FileStream(fName, FileMode.Open, FileAccess.ReadWrite);
			}
			else
			{    
				segyFileStream = new FileStream(fName, FileMode.Open, FileAccess.Read);
			}

			 segyFileName = fName;
			 
			byte [] fileheader = new byte[3600];
			// Leaves the stream at offset 3600, the first trace header, which is where the trace
			// methods expect to start.
			segyFileStream.Read(fileheader,0,3600);
			thisFileHeader = new fileHeader();
			ReadFileHeader(fileheader);
			bFixKnudsen = fixKnudsen;

			navigationFileName = navigationFile;
		}

		/// <summary>
		/// Always opens read-write and leaves bFixKnudsen false, so arc-second traces will prompt.
		/// </summary>
		public SegYFileReader(string fName)
		{
			FileInfo f = new FileInfo(fName);
			if (f.IsReadOnly)
			{
				System.Windows.Forms.MessageBox.Show("Aborting Process.  Check/Change file to allow write access.", "File is read only");
				return;
			}
			segyFileStream = new FileStream(fName, FileMode.Open, FileAccess.ReadWrite);
			segyFileName = fName;

			byte[] fileheader = new byte[3600];
			segyFileStream.Read(fileheader, 0, 3600);
			thisFileHeader = new fileHeader();
			ReadFileHeader(fileheader);
		}

		/// <summary>
		/// Flush pushes any rewritten trace headers to disk before the handle is released.
		/// </summary>
		public void CloseFile()
		{
			segyFileStream.Flush();
			segyFileStream.Close();
		}
		public bool ByteOrderSwapped()
		{
			return bSwapBytes;
		}
		public short GetBytesPerSample()
		{
			return (bytesPerSample);
		}
		public UInt16 GetSampleInterval()
		{
			return (SampleInterval);
		}
		public UInt16 GetNumberSamples()
		{
			return (Samples);
		}

		/// <summary>
		/// Decodes the format code in both byte orders and keeps the one that gives a valid code
		/// from 1 to 5 or 8.
		/// </summary>
		public void ReadFileHeader(byte[] buf)
		{
			bSwapBytes = true;
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			// The buffer is pinned so its address stays fixed while the bytes are copied into the
			// struct.
			thisFileHeader = (SegYFileReader.fileHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SegYFileReader.fileHeader));

			// Example: bytes 00 01 in the file read as 0x0100 = 256 on a little-endian host, while
			// the swapped value is 1, which is in range, so swapping is chosen.
			UInt16 Format = SwapUnsignedShort(thisFileHeader.Format);

			SwapSignedShort(thisFileHeader.SegyVersion);

			// The swapped reading is tried first; only when it falls outside 1 to 5 and 8 is the
			// unswapped value used.
			if ((Format > 0 && Format <= 5) || Format == 8)
			{
				bSwapBytes = true;
				if (Format == 1 || Format == 2 || Format == 4 || Format == 5)
				{
					bytesPerSample = 4;
				}
				if (Format == 3)
				{
					bytesPerSample = 2;
				}
				if (Format == 8)
				{
					bytesPerSample = 1;
				}
			}
			else
			{
				// No range check is made here: the raw value is taken as the format code as it
				// stands.
				bSwapBytes = false;
				Format = thisFileHeader.Format;
				if (Format == 1 || Format == 2 || Format == 4 || Format == 5)
				{
					bytesPerSample = 4;
				}
				if (Format == 3)
				{
					bytesPerSample = 2;
				}
				if (Format == 8)
				{
					bytesPerSample = 1;
				}
			}

			// Each header count and interval is converted once here, so the Get methods return
			// host-order values.
			if (bSwapBytes)
			{
				SampleInterval = SwapUnsignedShort(thisFileHeader.SampleInterval);
				FieldSampleInt = SwapUnsignedShort(thisFileHeader.FieldSampleInt);
				Samples = SwapUnsignedShort(thisFileHeader.Samples);
				FieldSamples = SwapUnsignedShort(thisFileHeader.FieldSamples);
			}
			else
			{
				SampleInterval = thisFileHeader.SampleInterval;
				FieldSampleInt = thisFileHeader.FieldSampleInt;
				Samples = thisFileHeader.Samples;
				FieldSamples = thisFileHeader.FieldSamples;
			}

			// A zero count or zero interval usually means the wrong byte order or a damaged
			// header.
			if (Samples > 0 && SampleInterval > 0)
			{
				bFormatTestPassed = true;
			}
			else
			{
				bFormatTestPassed = false;
			}

			// Released only after all fields are copied; the struct no longer points at the
			// buffer.
			h.Free();
		}
		/// <summary>
		/// Reads one trace header, turns its positions into grid values according to the
		/// Coordinates field, writes it back in place and skips the samples. Returns false only
		/// when the user declines the arc-second conversion.
		/// </summary>
		public bool ReWriteTraceHeader(int zone)
		{
			byte[] buf = new byte[240];
			segyFileStream.Read(buf, 0, 240);
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			SegYFileReader.traceHeader TH = (SegYFileReader.traceHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SegYFileReader.traceHeader));
			// TH is a copy, so buf still holds the original 240 bytes and is reused later as the
			// write buffer.
			h.Free();

			Int16 mySamples;
			Int16 mySampleInterval;
			Double mySampleRate;
			Int32 tempSX;
			Int32 tempSY;
			Int32 tempRX;
			Int32 tempRY;
			Int16 tempCoords;
			// Positions and the coordinate code are brought into host order so the tests and
			// arithmetic below see true values.
			if (!bSwapBytes)
			{
				mySamples = (Int16)TH.Samples;
				mySampleInterval = TH.SampleInterval;
				mySampleRate = 1.0 / (mySampleInterval / 1000000.0);

				tempSX = TH.SourceX;
				tempSY = TH.SourceY;
				tempRX  = TH.RcvrX;
				tempRY = TH.RcvrY;
				tempCoords = TH.Coordinates;
			}
			else
			{
				mySamples = SwapSignedShort((Int16)TH.Samples);
				mySampleInterval = SwapSignedShort(TH.SampleInterval);
				mySampleRate = 1.0 / (mySampleInterval / 1000000.0);

				SwapSignedShort(TH.Year);
				SwapSignedShort(TH.Day);
				SwapSignedShort(TH.Hour);
				SwapSignedShort(TH.Minute);
				SwapSignedShort(TH.Second);
				SwapSignedShort(TH.MilliSecond);
				SwapSignedShort(TH.NavScale);
				tempSX = SwapSignedInt(TH.SourceX);
				tempSY = SwapSignedInt(TH.SourceY);
				tempRX = SwapSignedInt(TH.RcvrX);
				tempRY = SwapSignedInt(TH.RcvrY);
				tempCoords = SwapSignedShort(TH.Coordinates);
			}
			// Code 0 with nonzero receiver X and Y is read as millionths of a degree; the result
			// goes into the source fields while the receiver fields and Coordinates keep their
			// values.
			if (tempCoords == 0 && tempRX != 0 && tempRY != 0) // Geodetic to Cartesian
			{
				Double N;
				Double E;
				GeoDeticPosition p;
				Double Lat;
				Double Lon;

				// Example: RcvrY = 45500000 gives 45500000 / 1000000.0 = 45.5 degrees.
				Lat = tempRY / 1000000.0;       // deg
				Lon = tempRX / 1000000.0;       // deg
				
				// A zone of 0 means the two-argument constructor is used instead of passing a
				// zone.
				if (zone != 0)
				{
					p = new GeoDeticPosition(Lat, Lon, zone);
				}
				else
				{
					p = new GeoDeticPosition(Lat, Lon);
				}

				p.GetNorthingEasting(out N, out E);

				// The (Int32) cast drops the fractional part, so 512345.9 is written as 512345.
				if (!bSwapBytes)
				{
					TH.SourceX = (Int32)E;
					TH.SourceY = (Int32)N;
				}
				else
				{
					TH.SourceX = SwapSignedInt((Int32)E);
					TH.SourceY = SwapSignedInt((Int32)N);
				}
			}
			double sLat; 
			double sLon; 
			double n;
			double e;
			
			// Code 2 means source X and Y hold arc-second values scaled by 1000; they become
			// degrees and grid values, and the code is rewritten as 1.
			if (tempCoords == 2)
			{
				// The prompt appears once per reader at most: Yes sets bFixKnudsen and No leaves
				// it false.
				if(!bFixKnudsen)
				{
					if(System.Windows.Forms.MessageBox.Show("Would you like to convert the navigation to Degrees for use with Kingdom Suite?", "File may contain data with navigation in Seconds of ARC (Knudsen or USGS data)", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
					{
						bFixKnudsen = true;
					}
					else
					{
						// Returns before the seek back, so this header is not rewritten and the
						// stream stays just past it, not past its samples.
						return false;
					}
				}

				// Example: SourceY = 163800000 gives 163800000 / 3600000.0 = 45.5 degrees.
				sLat = tempSY / 3600000.0;      // deg
				sLon = tempSX / 3600000.0; // deg
				// A position of exactly 0,0 is treated as no position and zeroed below rather than
				// converted.
				if(sLat != 0.0 || sLon != 0.0)
				{
					GeoDeticPosition p;
					if (zone != 0)
					{
						p = new GeoDeticPosition(sLat, sLon, zone);
					}
					else
					{
						p = new GeoDeticPosition(sLat, sLon);
					}

					p.GetNorthingEasting(out n, out e);
					if (!bSwapBytes)
					{
						TH.SourceX = (Int32)e;
						TH.SourceY = (Int32)n;
						// The degree values move into the receiver fields as millionths of a
						// degree, for example 45.5 becomes 45500000, matching what the code-0
						// branch reads.
						TH.RcvrY = (Int32)(sLat * 1000000);
						TH.RcvrX = (Int32)(sLon * 1000000); 
						TH.NavScale = 1;
						TH.Coordinates = 1;
					}
					else
					{
						TH.SourceX = SwapSignedInt((Int32)e);
						TH.SourceY = SwapSignedInt((Int32)n);
						TH.RcvrY = SwapSignedInt((Int32)(sLat * 1000000));
						TH.RcvrX = SwapSignedInt((Int32)(sLon * 1000000)); 
						TH.NavScale = SwapSignedShort(1);
						TH.Coordinates = SwapSignedShort(1);
					}
				}
				else
				{
					// All four position fields become zero, and NavScale and Coordinates still
					// become 1, so the trace is marked converted.
					if (!bSwapBytes)
					{
						TH.SourceX = 0;
						TH.SourceY = 0;
						TH.RcvrY = 0;
						TH.RcvrX = 0;
						TH.NavScale = 1;
						TH.Coordinates = 1;
					}
					else
					{
						TH.SourceX = SwapSignedInt(0);
						TH.SourceY = SwapSignedInt(0);
						TH.RcvrY = SwapSignedInt(0);
						TH.RcvrX = SwapSignedInt(0);
						TH.NavScale = SwapSignedShort(1);
						TH.Coordinates = SwapSignedShort(1);
					}

				}
			}

			// seek back
			segyFileStream.Seek(-240, SeekOrigin.Current);
			// rewrite
			h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			// Serialises the whole updated struct over buf in file byte order, so the write below
			// replaces exactly the 240 bytes that were read.
			Marshal.StructureToPtr(TH, h.AddrOfPinnedObject(), true);
			// write the trace header
			segyFileStream.Write(buf, 0, 240);
			h.Free();
			// and fast forward past the data
			segyFileStream.Seek(mySamples * bytesPerSample, SeekOrigin.Current);
			
			// The skip uses this trace's own sample count, for example 2000 samples * 4 bytes =
			// 8000 bytes.
			return true;
		}

		/// <summary>
		/// Returns the four position fields as plain doubles in host order without applying
		/// NavScale, caches the header, and seeks back so WriteTraceHeaderNav can overwrite the
		/// same bytes.
		/// </summary>
		public bool ReadTraceHeaderNav(out double sX, out double sY, out double rX, out double rY)
		{
			byte[] buf = new byte[240];
			segyFileStream.Read(buf, 0, 240);
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			SegYFileReader.traceHeader TH = (SegYFileReader.traceHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SegYFileReader.traceHeader));
			h.Free();
			Int32 iSX, iSY;
			Int32 iRX, iRY;

			SwapSignedShort(TH.NavScale);
			if (!bSwapBytes)
			{
				iSX = TH.SourceX;
				iSY = TH.SourceY;
				iRX = TH.RcvrX;
				iRY = TH.RcvrY;
			}
			else
			{
				iSX = SwapSignedInt(TH.SourceX);
				iSY = SwapSignedInt(TH.SourceY);
				iRX = SwapSignedInt(TH.RcvrX);
				iRY = SwapSignedInt(TH.RcvrY);
			}
			// The values are the raw stored integers; any scaling is left to the caller.
			sX = iSX;
			sY = iSY;
			rX = iRX;
			rY = iRY;
			SwapSignedShort(TH.Coordinates);
			// The cached copy keeps the other 240-byte fields, so a following WriteTraceHeaderNav
			// changes only the position, scale and coordinate fields.
			thisTraceHeader = TH;
			// seek back
			segyFileStream.Seek(-240, SeekOrigin.Current);
			return true;
		}
		/// <summary>
		/// Writes the cached header at the current position with new positions, scale and
		/// coordinate code, then skips the trace's data. It expects ReadTraceHeaderNav to have just
		/// run on the same trace.
		/// </summary>
		public bool WriteTraceHeaderNav(double sX, double sY, double rX, double rY, Int16 navCoord, Int16 navS)
		{
			byte[] buf = new byte[240];
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			// Doubles are truncated to Int32 and then swapped when needed, so the stored bytes
			// match the file's byte order.
			if (bSwapBytes)
			{
				thisTraceHeader.SourceX = SwapSignedInt((Int32)sX);
				thisTraceHeader.SourceY = SwapSignedInt((Int32)sY);
				thisTraceHeader.RcvrY = SwapSignedInt((Int32)rY);
				thisTraceHeader.RcvrX = SwapSignedInt((Int32)rX);
				thisTraceHeader.NavScale = SwapSignedShort(navS);
				thisTraceHeader.Coordinates = SwapSignedShort(navCoord);
			}
			else
			{
				thisTraceHeader.SourceX = (Int32)sX;
				thisTraceHeader.SourceY = (Int32)sY;
				thisTraceHeader.RcvrY = (Int32)rY;
				thisTraceHeader.RcvrX = (Int32)rX;
				thisTraceHeader.NavScale = navS;
				thisTraceHeader.Coordinates = navCoord;
			}
			// rewrite
			Marshal.StructureToPtr(thisTraceHeader, h.AddrOfPinnedObject(), true);
			// write the trace header
			segyFileStream.Write(buf, 0, 240);
			// The skip after this uses the file header's sample count, not the trace's own, so
			// traces of differing length are not allowed for here.
			h.Free();
			// and fast forward past the data
			segyFileStream.Seek(Samples * bytesPerSample, SeekOrigin.Current);
			return true;
		}

		public void ReadTraceBuffer(long size)
		{
		}
		/// <summary>
		/// Writes the raw header at the current position; to replace the file's header the caller
		/// must first seek to offset 0.
		/// </summary>
		public long WriteFileHeader()
		{
			byte[] buf = new byte[3600];
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			Marshal.StructureToPtr(thisFileHeader, h.AddrOfPinnedObject(), true);
			// write the file header
			segyFileStream.Write(buf, 0, 3600);
			h.Free();
			return (3600);
		}
		/// <summary>
		/// Writes the cached trace header at the current position and does not skip past the
		/// samples afterwards.
		/// </summary>
		public long WriteTraceHeader()
		{
			byte[] buf = new byte[240];
			GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			Marshal.StructureToPtr(thisTraceHeader, h.AddrOfPinnedObject(), true);
			// write the trace header
			segyFileStream.Write(buf, 0, 240);
			h.Free();
			return (240);
		}

		/// <summary>
		/// Reverses the four bytes, for example 0x12345678 becomes 0x78563412.
		/// </summary>
		private UInt32 SwapUnsignedInt(UInt32 source)
		{
			UInt32 swapped = ((source & 0x000000ff) << 24) +
						   ((source & 0x0000ff00) << 8) +
						   ((source & 0x00ff0000) >> 8) +
						   ((source & 0xff000000) >> 24);
			return (swapped);
		}
		/// <summary>
		/// Works on the unsigned bit pattern so that the right shifts bring in zeros, then
		/// reinterprets the result as signed; 0xFFFFFF80 becomes 0x80FFFFFF.
		/// </summary>
		private Int32 SwapSignedInt(Int32 source)
		{
			UInt32 intSource = (UInt32)source;
			Int32 swapped = (Int32)(((intSource & 0x000000ff) << 24) |
						   ((intSource & 0x0000ff00) << 8) |
						   ((intSource & 0x00ff0000) >> 8) |
						   ((intSource & 0xff000000) >> 24));
			return (swapped);
		}
		/// <summary>
		/// Exchanges the two bytes, for example 0x0100 becomes 0x0001.
		/// </summary>
		private static UInt16 SwapUnsignedShort(UInt16 source)
		{
			UInt16 swapped = (UInt16)(((source & 0x00ff) << 8) +
							 ((source & 0xff00) >> 8));
			return (swapped);
		}
		/// <summary>
		/// The masks act on the value promoted to int, so a negative input still yields one byte
		/// from each half: -2, which is 0xFFFE, becomes 0xFEFF, or -257.
		/// </summary>
		private Int16 SwapSignedShort(Int16 source)
		{
			Int16 swapped = (Int16)(((source & 0x00ff) << 8) +
							 ((source & 0xff00) >> 8));
			return (swapped);
		}
		/// <summary>
		/// Returns 3600, the marshalled size of fileHeader.
		/// </summary>
		int GetFileHeaderSize()
		{
			return Marshal.SizeOf(typeof(fileHeader));
		}
		/// <summary>
		/// Returns 240, the marshalled size of traceHeader and the amount each trace method reads
		/// or writes.
		/// </summary>
		int GetTraceHeaderSize()
		{
			return Marshal.SizeOf(typeof(traceHeader));
		}
	}
}
