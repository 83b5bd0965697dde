/*
 * Stores a width-by-height grid of signed 32-bit samples in one flat array whose length should
 * equal width times height, which Assert checks. Write emits width and height as Int32 values,
 * then every sample as Int32. Read parses that layout back, rejecting sides under 16, totals over
 * int.MaxValue and, on seekable streams, too few remaining bytes. Stream failures are rethrown as
 * AoException with a numeric prefix. Bitmaps are made through SimpleImage over the data's min/max
 * range unless a range is given.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;
namespace Caldafen.Image
{
public class SimpleImage32
	: IAoBinaryStream
{
	//constants
	static readonly int parallelTaskCount = Environment.ProcessorCount;
	static readonly Size minimumPixelSize = new Size(16, 16);

	/// <summary>
	/// Size used by the parameterless constructor: 32 by 32, so 1024 samples.
	/// </summary>
	abstract class Default
	{
		public static readonly Size pixelSize = new Size(32, 32);
	}
	//fields
	Size pixelSize_;
	/// <summary>
	/// Expected length is PixelSize.Width * PixelSize.Height.
	/// </summary>
	int[] data_;
	//constructors
	public SimpleImage32([In]SimpleImage32 image)
	{
		pixelSize_ = image.pixelSize_;
		// Copies exactly width*height samples into a new array, so the source array must be at
		// least that long.
		int byteCount = pixelSize_.Width*pixelSize_.Height;
		var data = new int[byteCount];
		data_ = data;
		Array.Copy(image.data_, data, byteCount);
	}
	/// <summary>
	/// Keeps the caller's array itself, unchecked against pixelSize; Assert reports a mismatch.
	/// </summary>
	public SimpleImage32([In]int[] data, [In]Size pixelSize)
	{
		pixelSize_ = pixelSize;
		data_ = data;
	}
	public SimpleImage32([In]Size pixelSize)
	{
		pixelSize_ = pixelSize;
		data_ = new int[pixelSize_.Width*pixelSize_.Height];
	}
	public SimpleImage32()
	{
		pixelSize_ = Default.pixelSize;
		data_ = new int[pixelSize_.Width*pixelSize_.Height];
	}
	//methods
	[return : MarshalAs(UnmanagedType.U1)]
	public bool Assert()
	{
		if (data_ == null) {
			return false;
		}
		if (pixelSize_.Width <= 0) {
			return false;
		}
		if (pixelSize_.Height <= 0) {
			return false;
		}
		int byteCount = pixelSize_.Width*pixelSize_.Height;
		if (data_.Length != byteCount) {
			return false;
		}
		return true;
	}
	//properties
	public System.Drawing.Size PixelSize
	{
		get{
			return pixelSize_;
		}
		[param: In]
		set{
			Size pixelSize = value;
			// A new zeroed array is made only when the sample count changes; 16x64 to 32x32 keeps
			// all 1024 values.
			int byteCount = pixelSize.Width*pixelSize.Height;
			if (byteCount != pixelSize_.Width*pixelSize_.Height
				|| data_ == null) {
				var data = new int[byteCount];
				data_ = data;
				for (int i = 0;i < data_.Length;i++) {
					data_[i] = 0;
				}
			}
			pixelSize_ = pixelSize;
		}
	}
	public int[] Data
	{
		get{
			return data_;
		}
	}
	public Range GetMinAndMaxValues()
	{
		return General.GetMinAndMaxValues(data_);
	}
	public System.Drawing.Bitmap MakeBitmap()
	{
		var minmax = General.GetMinAndMaxValues(data_);
		return MakeBitmap(minmax);
	}
	public System.Drawing.Bitmap MakeBitmap([In]Range range)
	{
		// Widens the integer range to RangeD for SimpleImage's bitmap conversion.
		return new SimpleImage(this).MakeBitmap(new RangeD(range.Lower, range.Upper));
	}
	public virtual void Read([In]object caller, [In]System.IO.BinaryReader stream)
	{
		string message = null;
		try {
			int width = stream.ReadInt32();
			if (width < minimumPixelSize.Width) {
				throw new AoException(string.Format("1013:Broken Data[{0:s}]", typeof(SimpleImage32).Name));
			}
			int height = stream.ReadInt32();
			if (height < minimumPixelSize.Height) {
				throw new AoException(string.Format("1013:Broken Data[{0:s}]", typeof(SimpleImage32).Name));
			}
			// The long product keeps sizes like 50000 x 50000 (2.5 billion) from wrapping before
			// the int.MaxValue test.
			long pixelCount = (long)height*width;
			if (pixelCount > int.MaxValue) {
				throw new AoException(string.Format("1013:Broken Data[{0:s}]", typeof(SimpleImage32).Name));
			}
			var baseStream = stream.BaseStream;
			// Needs 4 bytes per sample: 16 x 16 needs 1024 remaining bytes. Non-seekable streams
			// skip this check.
			if (baseStream.CanSeek
				&& pixelCount*sizeof(int) > baseStream.Length - baseStream.Position) {
				throw new System.IO.EndOfStreamException();
			}
			// Assigned before the loop, so an error partway through leaves the new size with
			// partly read data.
			pixelSize_ = new Size(width, height);
			int byteCount = (int)pixelCount;
			data_ = new int[byteCount];
			for (int i = 0;i < byteCount;i++) {
				data_[i] = stream.ReadInt32();
			}
		}
		catch(System.IO.EndOfStreamException e)
		{
			message = e.Message;
		}
		catch(System.ObjectDisposedException e)
		{
			message = e.Message;
		}
		catch(System.IO.IOException e)
		{
			message = e.Message;
		}
		if (message != null) {
			// Prefixes 1015 and the type name to the stream's own message.
			message = string.Format("1015:Failed to read the object[{0:s}]:", typeof(SimpleImage32).Name) + message;
			throw new AoException(message);
		}
	}
	public virtual void Write([In]object caller, [In]System.IO.BinaryWriter stream)
	{
		string message = null;
		try {
			// Nothing stops writing an image under 16 on a side, which Read will then refuse.
			stream.Write(pixelSize_.Width);
			stream.Write(pixelSize_.Height);
			foreach (var i in data_) {
				stream.Write(i);
			}
		}
		catch(System.ObjectDisposedException e)
		{
			message = e.Message;
		}
		catch(System.IO.IOException e)
		{
			message = e.Message;
		}
		if (message != null) {
			message = string.Format("1014:Failed to write the object[{0:s}]:", typeof(SimpleImage32).Name) + message;
			throw new AoException(message);
		}
	}
}
}
