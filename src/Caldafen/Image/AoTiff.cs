/*
 * Reads and writes two-image MPO files: a JPEG whose first image carries an Exif APP1 and an APP2
 * "MPF" index pointing at a second JPEG appended after it. The read path needs OpenReadMode first
 * to load the whole file into data_. SearchApp1 and GetSecondImage then walk the segments with
 * FindSegment and decode TIFF-style IFDs. The write path runs AllocMpfMemory, then
 * WriteFirstImage, WriteSecondImage and OpenWriteMode, then WriteMpfFile, which assembles the
 * headers from byte offsets computed up front. Failures surface as AoException, with a numeric
 * prefix at the start of the message.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DaldeRex;
namespace Caldafen.Image
{
/// <summary>
/// JPEGファイルのExif(APP1)を探し、MPO(マルチピクチャ・フォーマット、APP2 "MPF")の
/// ２枚の画像を読み書きします。
/// </summary>
public class AoTiff
{
	//constants
	const byte markerPrefix = 0xFF;
	const byte soi = 0xD8;
	const byte eoi = 0xD9;
	const byte sos = 0xDA;
	const byte app0 = 0xE0;
	const byte app1 = 0xE1;
	const byte app2 = 0xE2;
	const byte app15 = 0xEF;
	const ushort tiffMagic = 0x2A;
	const uint firstIfdOffset = 8;
	const ushort exifIfdPointerTag = 0x8769;
	const ushort exifVersionTag = 0x9000;
	const ushort pixelXDimensionTag = 0xA002;
	const ushort pixelYDimensionTag = 0xA003;
	const ushort mpfVersionTag = 0xB000;
	const ushort numberOfImagesTag = 0xB001;
	const ushort mpEntryTag = 0xB002;
	const uint exifVersion = 0x30333230u;      // "0230"
	const uint mpfVersion = 0x30303130u;       // "0100"
	const int mpImageCount = 2;
	static readonly byte[] exifIdentifier = Encoding.ASCII.GetBytes("Exif\0\0");
	static readonly byte[] mpfIdentifier = Encoding.ASCII.GetBytes("MPF\0");
	//fields
	byte[] data_;
	/// <summary>
	/// Set from the MPF TIFF header inside GetSecondImage and read by ReadUInt16 and ReadUInt32, so
	/// it must be set before any IFD is read.
	/// </summary>
	bool bigEndian_;
	Size imageSize_;
	/// <summary>
	/// Both streams are null until AllocMpfMemory runs. They hold the encoded JPEGs from
	/// WriteFirstImage and WriteSecondImage until WriteMpfFile consumes them.
	/// </summary>
	MemoryStream firstImage_;
	MemoryStream secondImage_;
	/// <summary>
	/// WriteMpfFile closes this stream through its BinaryWriter and sets the field to null whether
	/// or not writing succeeds.
	/// </summary>
	FileStream writeStream_;
	//constructors
	public AoTiff()
	{
		data_ = null;
		bigEndian_ = false;
		imageSize_ = Size.Empty;
		firstImage_ = null;
		secondImage_ = null;
		writeStream_ = null;
	}
	//methods
	/// <summary>
	/// ファイルを読み込みモードで開きます（全体をメモリに読み込みます）。
	/// </summary>
	/// <exception cref="AoException">ファイルを読めないとき。</exception>
	public void OpenReadMode([In]string fileName)
	{
		try {
			// The whole file is kept in memory, and a later OpenReadMode replaces it.
			data_ = File.ReadAllBytes(fileName);
		}
		catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException || ex is System.Security.SecurityException) {
			throw new AoException("0:Failed to open the file:" + ex.Message);
		}
	}
	/// <summary>
	/// 読み込んだJPEGにExifのAPP1があるかどうかを返します。
	/// </summary>
	[return : MarshalAs(UnmanagedType.U1)]
	public bool SearchApp1()
	{
		return FindSegment(app1, exifIdentifier) >= 0;
	}
	/// <summary>
	/// 読み込んだMPOの２枚目の画像を、APP2 "MPF"のMPインデックスから取り出します。
	/// </summary>
	/// <exception cref="AoException">MPFが無い、２枚目が無い、又は画像として読めないとき。</exception>
	public Bitmap GetSecondImage()
	{
		int payload = FindSegment(app2, mpfIdentifier);
		if (payload < 0) {
			throw new AoException("1:MPF information not found");
		}
		int tiff = payload + mpfIdentifier.Length;
		// A TIFF header starting with 'M' means big-endian ("MM"); any other first byte is read as
		// little-endian.
		bigEndian_ = (data_[tiff] == (byte)'M');
		// The first IFD offset sits 4 bytes into the TIFF header and, like every offset here,
		// counts from the header's start.
		int ifd = tiff + (int)ReadUInt32(tiff + 4);
		int count = ReadUInt16(ifd);
		uint numberOfImages = 0;
		uint entriesOffset = 0;
		for (int i = 0; i < count; ++i) {
			// The IFD begins with a 2-byte entry count, and the entries follow back to back.
			IfdEntry entry = ReadIfdEntry(ifd + 2 + i * IfdEntry.byteCount);
			if (entry.Tag == numberOfImagesTag) {
				numberOfImages = entry.Data;
			}
			if (entry.Tag == mpEntryTag) {
				entriesOffset = entry.Data;
			}
		}
		// Both tags must have been seen: at least two images, and a nonzero offset to the MP entry
		// list.
		if (numberOfImages < mpImageCount || entriesOffset == 0) {
			throw new AoException("1:The second image not found in MPF");
		}
		// Adds one MP entry size to skip the first image's entry and read the second's.
		MpEntry second = ReadMpEntry(tiff + (int)entriesOffset + MpEntry.byteCount);
		// MP data offsets count from the TIFF header, and the end of the image is checked against
		// the loaded bytes before slicing.
		long start = tiff + (long)second.DataOffset;
		if (start + second.ImageSize > data_.Length) {
			throw new AoException("1:The second image not found in MPF");
		}
		try {
			using (var stream = new MemoryStream(data_, (int)start, (int)second.ImageSize))
			using (var image = new Bitmap(stream)) {
				// A Bitmap built from a stream needs that stream to stay open, so a copy is
				// returned before the MemoryStream is disposed.
				return new Bitmap(image);
			}
		}
		catch (ArgumentException ex) {
			throw new AoException("1:Failed to decode the second image:" + ex.Message);
		}
	}
	/// <summary>
	/// 書き込むMPOの画像用メモリを確保します。
	/// </summary>
	public void AllocMpfMemory([In]Size imageSize)
	{
		// The capacity is only an initial size for three bytes per pixel; the MemoryStream grows
		// if the JPEG is larger. The size is kept for the Exif pixel dimensions.
		int capacity = imageSize.Width * imageSize.Height * 3;
		imageSize_ = imageSize;
		firstImage_ = new MemoryStream(capacity);
		secondImage_ = new MemoryStream(capacity);
	}
	/// <summary>
	/// １枚目の画像をJPEGに圧縮してメモリに置きます。
	/// </summary>
	public void WriteFirstImage([In]Bitmap image)
	{
		EncodeJpeg(image, firstImage_);
	}
	/// <summary>
	/// ２枚目の画像をJPEGに圧縮してメモリに置きます。
	/// </summary>
	public void WriteSecondImage([In]Bitmap image)
	{
		EncodeJpeg(image, secondImage_);
	}
	/// <summary>
	/// ファイルを書き込みモードで開きます。
	/// </summary>
	/// <exception cref="AoException">ファイルを作れないとき。</exception>
	public void OpenWriteMode([In]string fileName)
	{
		try {
			writeStream_ = new FileStream(fileName, FileMode.Create, FileAccess.Write);
		}
		catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException || ex is System.Security.SecurityException) {
			throw new AoException("0:Failed to open the file:" + ex.Message);
		}
	}
	/// <summary>
	/// ２枚の画像をMPOとして書き込み、ファイルを閉じます。１枚目はExif(APP1)と
	/// MPインデックス(APP2 "MPF")を持ち、２枚目はその後に続きます。
	/// </summary>
	/// <exception cref="AoException">書き込めないとき。</exception>
	public void WriteMpfFile()
	{
		// The encoder's SOI and APPn segments are dropped so the file can carry its own SOI, Exif
		// and MPF segments in front of the first image's remaining data.
		byte[] body1 = RemoveApplicationSegments(firstImage_.ToArray());
		byte[] body2 = secondImage_.ToArray();
		byte[] exif = MakeExifSegment();
		// The APP2 segment size is the marker and length field (4), the identifier, the TIFF
		// header (8), the entry count (2), three IFD entries, the next-IFD offset (4) and two MP
		// entries.
		int mpfLength = 4 + mpfIdentifier.Length + 8 + 2 + 3 * IfdEntry.byteCount + 4 + mpImageCount * MpEntry.byteCount;
		// This is the first image's full size in the file: SOI (2), the Exif segment, the MPF
		// segment and the rest of the first JPEG.
		uint firstSize = (uint)(2 + exif.Length + mpfLength + body1.Length);
		// The file position of the MPF TIFF header, just after SOI, Exif, the APP2 marker and
		// length, and the identifier. MP offsets are measured from here.
		uint tiff = (uint)(2 + exif.Length + 4 + mpfIdentifier.Length);
		try {
			using (var writer = new BinaryWriter(writeStream_)) {
				writer.Write(markerPrefix);
				writer.Write(soi);
				writer.Write(exif);
				// APP2 "MPF": TIFF header, MP index IFD and the MP entries
				WriteMarker(writer, app2, mpfLength - 2);
				writer.Write(mpfIdentifier);
				WriteTiffHeader(writer);
				// The MP entries are placed right after the IFD: 8-byte header, 2-byte count,
				// three entries and the 4-byte next-IFD offset.
				uint entriesOffset = firstIfdOffset + 2 + 3 * IfdEntry.byteCount + 4;
				WriteIfd(writer, new IfdEntry[] {
					new IfdEntry(mpfVersionTag, IfdEntry.DataType.undefinedType, 4, mpfVersion),
					new IfdEntry(numberOfImagesTag, IfdEntry.DataType.longType, 1, mpImageCount),
					new IfdEntry(mpEntryTag, IfdEntry.DataType.undefinedType, mpImageCount * MpEntry.byteCount, entriesOffset),
				});
				// The first image gets data offset 0 and is marked as the representative image.
				var first = new MpEntry(0, firstSize, 0, 0, 0);
				first.TypeCode = MpEntry.TypeManagementConstant.TypeCode.stereoView;
				first.IsRep = true;
				// The second image starts right after the first, at file position firstSize, which
				// is firstSize - tiff relative to the TIFF header.
				var second = new MpEntry(0, (uint)body2.Length, firstSize - tiff, 0, 0);
				second.TypeCode = MpEntry.TypeManagementConstant.TypeCode.stereoView;
				WriteMpEntry(writer, first);
				WriteMpEntry(writer, second);
				writer.Write(body1);
				writer.Write(body2);
			}
		}
		catch (IOException ex) {
			throw new AoException("0:Failed to write the file:" + ex.Message);
		}
		finally {
			// Disposing the BinaryWriter has already closed the file stream, so the field is
			// cleared to require OpenWriteMode again.
			writeStream_ = null;
		}
	}
	/// <summary>
	/// SOIからSOSまでのマーカーを辿り、識別子で始まるセグメントのデータ位置を返します。無ければ-1。
	/// </summary>
	int FindSegment([In]byte marker, [In]byte[] identifier)
	{
		// Without loaded data or a leading SOI there is nothing to search, and the method returns
		// -1 instead of throwing.
		if (data_ == null || data_.Length < 4 || data_[0] != markerPrefix || data_[1] != soi) {
			return -1;
		}
		int position = 2;
		while (position + 4 <= data_.Length && data_[position] == markerPrefix) {
			byte current = data_[position + 1];
			// Marker walking stops at SOS or EOI, because entropy-coded image data follows SOS and
			// is not made of length-prefixed segments.
			if (current == sos || current == eoi) {
				break;
			}
			// The segment length is big-endian and includes its own two bytes. For example, a
			// segment at position 2 with length 16 has its payload at 6, and the next marker is at
			// 2 + 2 + 16 = 20.
			int length = (data_[position + 2] << 8) | data_[position + 3];
			int payload = position + 4;
			if (current == marker && payload + identifier.Length <= data_.Length) {
				int i = 0;
				while (i < identifier.Length && data_[payload + i] == identifier[i]) {
					++i;
				}
				if (i == identifier.Length) {
					return payload;
				}
			}
			position += 2 + length;
		}
		return -1;
	}
	ushort ReadUInt16([In]int position)
	{
		// Byte order follows bigEndian_. ReadUInt32 combines two 16-bit reads, putting the first
		// half high for big-endian and low for little-endian.
		return bigEndian_
			? (ushort)((data_[position] << 8) | data_[position + 1])
			: (ushort)(data_[position] | (data_[position + 1] << 8));
	}
	uint ReadUInt32([In]int position)
	{
		return bigEndian_
			? ((uint)ReadUInt16(position) << 16) | ReadUInt16(position + 2)
			: ReadUInt16(position) | ((uint)ReadUInt16(position + 2) << 16);
	}
	IfdEntry ReadIfdEntry([In]int position)
	{
		var type = (IfdEntry.DataType)ReadUInt16(position + 2);
		// A SHORT value sits in the first two bytes of the 4-byte value field, so only those two
		// bytes are read.
		uint data = (type == IfdEntry.DataType.shortType) ? ReadUInt16(position + 8) : ReadUInt32(position + 8);
		return new IfdEntry(ReadUInt16(position), type, ReadUInt32(position + 4), data);
	}
	MpEntry ReadMpEntry([In]int position)
	{
		// An MP entry is laid out as three 4-byte fields followed by two 2-byte entry numbers (16
		// bytes).
		return new MpEntry(ReadUInt32(position), ReadUInt32(position + 4), ReadUInt32(position + 8), ReadUInt16(position + 12), ReadUInt16(position + 14));
	}
	/// <summary>
	/// ExifのAPP1セグメント（IFD0とExif IFD：バージョン、画素数）を作ります。
	/// </summary>
	byte[] MakeExifSegment()
	{
		// The segment size is the marker and length field (4), the identifier, the TIFF header
		// (8), IFD0 with one entry, and the Exif IFD with three entries, each IFD having its
		// 2-byte count and 4-byte next offset.
		int length = 4 + exifIdentifier.Length + 8 + (2 + IfdEntry.byteCount + 4) + (2 + 3 * IfdEntry.byteCount + 4);
		// The Exif IFD is written right after IFD0, so its offset is the 8-byte header plus IFD0's
		// count, one entry and next offset.
		uint exifIfdOffset = firstIfdOffset + 2 + IfdEntry.byteCount + 4;
		var stream = new MemoryStream(length);
		using (var writer = new BinaryWriter(stream)) {
			WriteMarker(writer, app1, length - 2);
			writer.Write(exifIdentifier);
			WriteTiffHeader(writer);
			WriteIfd(writer, new IfdEntry[] {
				new IfdEntry(exifIfdPointerTag, IfdEntry.DataType.longType, 1, exifIfdOffset),
			});
			WriteIfd(writer, new IfdEntry[] {
				new IfdEntry(exifVersionTag, IfdEntry.DataType.undefinedType, 4, exifVersion),
				new IfdEntry(pixelXDimensionTag, IfdEntry.DataType.longType, 1, (uint)imageSize_.Width),
				new IfdEntry(pixelYDimensionTag, IfdEntry.DataType.longType, 1, (uint)imageSize_.Height),
			});
		}
		return stream.ToArray();
	}
	/// <summary>
	/// マーカーと、長さ（長さフィールドを含むセグメント長、ビッグエンディアン）を書きます。
	/// </summary>
	static void WriteMarker([In]BinaryWriter writer, [In]byte marker, [In]int length)
	{
		writer.Write(markerPrefix);
		writer.Write(marker);
		// The JPEG length is written big-endian byte by byte, while the TIFF data after it is
		// little-endian.
		writer.Write((byte)(length >> 8));
		writer.Write((byte)length);
	}
	/// <summary>
	/// リトル・エンディアンのTIFFヘッダーを書きます（最初のIFDはその直後）。
	/// </summary>
	static void WriteTiffHeader([In]BinaryWriter writer)
	{
		// "II" declares little-endian, which matches BinaryWriter, whose integers are always
		// little-endian.
		writer.Write((byte)'I');
		writer.Write((byte)'I');
		writer.Write(tiffMagic);
		writer.Write(firstIfdOffset);
	}
	/// <summary>
	/// エントリー数、エントリー、次のIFDへのオフセット(0)を書きます。
	/// </summary>
	static void WriteIfd([In]BinaryWriter writer, [In]IfdEntry[] entries)
	{
		writer.Write((ushort)entries.Length);
		foreach (IfdEntry entry in entries) {
			writer.Write(entry.Tag);
			writer.Write((ushort)entry.Type);
			writer.Write(entry.CountField);
			writer.Write(entry.Data);
		}
		// A next-IFD offset of 0 ends the IFD chain.
		writer.Write(0u);
	}
	static void WriteMpEntry([In]BinaryWriter writer, [In]MpEntry entry)
	{
		writer.Write(entry.TypeManagementInfo);
		writer.Write(entry.ImageSize);
		writer.Write(entry.DataOffset);
		writer.Write(entry.Dependent1EntryNo);
		writer.Write(entry.Dependent2EntryNo);
	}
	/// <summary>
	/// JPEGに圧縮します。
	/// </summary>
	/// <exception cref="AoException">圧縮できないとき。</exception>
	static void EncodeJpeg([In]Bitmap image, [In]MemoryStream stream)
	{
		try {
			image.Save(stream, ImageFormat.Jpeg);
		}
		catch (ExternalException ex) {
			// GDI+ reports encoder failures as ExternalException, which is rewrapped so callers
			// only handle AoException.
			throw new AoException("0:Failed to encode the image:" + ex.Message);
		}
	}
	/// <summary>
	/// エンコーダーが書いたSOI直後のAPPnセグメントを除いた、SOIの後ろのデータを返します。
	/// </summary>
	static byte[] RemoveApplicationSegments([In]byte[] jpeg)
	{
		int position = 2;
		// Skips only consecutive APP0..APP15 segments right after SOI and stops at the first other
		// marker.
		while (position + 4 <= jpeg.Length && jpeg[position] == markerPrefix && jpeg[position + 1] >= app0 && jpeg[position + 1] <= app15) {
			position += 2 + ((jpeg[position + 2] << 8) | jpeg[position + 3]);
		}
		byte[] body = new byte[jpeg.Length - position];
		Array.Copy(jpeg, position, body, 0, body.Length);
		return body;
	}
}
}
