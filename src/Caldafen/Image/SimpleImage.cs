/*
 * Stores an image as a width and height plus one flat array of Width×Height doubles, filled by
 * copying from typed arrays or from other image classes. Every arithmetic method builds a new
 * image of this image's size. The work is either done inline or split into index ranges run
 * asynchronously through per-instance delegates, which InstallHandler binds and every constructor
 * calls. Read and Write share one binary layout, two Int32 dimensions followed by each pixel as a
 * double, and wrap stream failures in AoException. Byte conversion maps a value range onto 0..255.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image;

/// <summary>
/// Easy image whose pixel type is double.
/// </summary>
public partial class SimpleImage : IAoBinaryStream
{
	#region Constructors

	/// <summary>
	/// Defaults:<br/>
	/// - pixelSize_ = Size(32, 32)
	/// </summary>
	private abstract class Default
	{
		/// <summary>
		/// Size used by the parameterless constructor, giving a 32×32 image of 1024 zero pixels.
		/// </summary>
		public static readonly Size pixelSize = new(32, 32);
	}

	/// <summary>
	/// Number of chunks the arithmetic methods split work into, taken once from the logical
	/// processor count when the type is initialized.
	/// </summary>
	private static readonly int parallelTaskCount;

	/// <summary>
	/// Smallest width and height that Assert accepts and that Read allows from a stream; 16×16
	/// means at least 256 pixels.
	/// </summary>
	private static readonly Size minimumPixelSize;

	static SimpleImage()
	{
		parallelTaskCount = Environment.ProcessorCount;
		minimumPixelSize = new(16, 16);
	}

	/// <summary>
	/// Binds the eight delegate fields to this instance's handlers, so asynchronous invocation runs
	/// against this image's data_. The parallel path of each arithmetic method invokes these
	/// fields, so they must be set before any arithmetic call.
	/// </summary>
	private void InstallHandler()
	{
		OnAdd = AddHandler;
		OnSubtract = SubtractHandler;
		OnMultiply = MultiplyHandler;
		OnDivide = DivideHandler;
		OnAddConstant = AddConstantHandler;
		OnSubtractConstant = SubtractConstantHandler;
		OnMultiplyConstant = MultiplyConstantHandler;
		OnDivideConstant = DivideConstantHandler;
	}

	/// <summary>
	/// Writes this image plus imageData for each index from startIndex through endIndex inclusive;
	/// a caller covering a whole image passes totalPixelCount - 1 as the end. imageData and
	/// processedData need at least endIndex + 1 elements, or the loop throws
	/// IndexOutOfRangeException.
	/// </summary>
	private void AddHandler
	(
		[In] double[] imageData,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] + imageData[i];
		}
	}

	/// <summary>
	/// Same inclusive range as AddHandler, storing this image minus imageData, so the receiver is
	/// always the minuend.
	/// </summary>
	private void SubtractHandler
	(
		[In] double[] imageData,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] - imageData[i];
		}
	}

	/// <summary>
	/// Element-wise product over the inclusive range, written into processedData.
	/// </summary>
	private void MultiplyHandler
	(
		[In] double[] imageData,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] * imageData[i];
		}
	}

	/// <summary>
	/// Element-wise quotient with this image as dividend; a zero in imageData yields infinity or
	/// NaN under double arithmetic rather than an exception.
	/// </summary>
	private void DivideHandler
	(
		[In] double[] imageData,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] / imageData[i];
		}
	}

	/// <summary>
	/// Adds the constant c to each pixel in the inclusive range; the constant handlers follow the
	/// same range rules as the image handlers.
	/// </summary>
	private void AddConstantHandler
	(
		[In] double c,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] + c;
		}
	}

	/// <summary>
	/// Subtracts c from each pixel in range, this image being the minuend.
	/// </summary>
	private void SubtractConstantHandler
	(
		[In] double c,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] - c;
		}
	}

	/// <summary>
	/// Scales each pixel in range by c.
	/// </summary>
	private void MultiplyConstantHandler
	(
		[In] double c,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] * c;
		}
	}

	/// <summary>
	/// Divides each pixel in range by c; with c equal to zero a positive pixel becomes positive
	/// infinity and a zero pixel becomes NaN.
	/// </summary>
	private void DivideConstantHandler
	(
		[In] double c,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	)
	{
		for(int i = startIndex; i <= endIndex; ++i)
		{
			processedData[i] = data_[i] / c;
		}
	}

	/// <summary>
	/// Widens each float to double for the first Width×Height elements of data; extra elements are
	/// ignored, and a shorter array makes the copy loop throw IndexOutOfRangeException.
	/// </summary>
	public SimpleImage([In] float[] data, [In] Size pixelSize)
	{
		int totalPixelCount = pixelSize.Width * pixelSize.Height;
		pixelSize_ = pixelSize;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i) data_[i] = data[i];
		InstallHandler();
	}

	/// <summary>
	/// Takes the size of a SimpleImage32 and reads Width×Height entries of its Data, converting
	/// each to double.
	/// </summary>
	public SimpleImage([In] SimpleImage32 image)
	{
		pixelSize_ = image.PixelSize;
		var totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i)
		{
			var v = image.Data[i];
			data_[i] = v;
		}
		InstallHandler();
	}

	/// <summary>
	/// Same copy rules as the float constructor; each int converts exactly to double.
	/// </summary>
	public SimpleImage([In] int[] data, [In] Size pixelSize)
	{
		int totalPixelCount = pixelSize.Width * pixelSize.Height;
		pixelSize_ = pixelSize;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i) data_[i] = data[i];
		InstallHandler();
	}

	/// <summary>
	/// Takes the size and first Width×Height values of a SimpleImage16.
	/// </summary>
	public SimpleImage([In] SimpleImage16 image)
	{
		pixelSize_ = image.PixelSize;
		var totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i)
		{
			var v = image.Data[i];
			data_[i] = v;
		}
		InstallHandler();
	}

	/// <summary>
	/// Same copy rules as the other array constructors, with each short converted to double.
	/// </summary>
	public SimpleImage([In] short[] data, [In] Size pixelSize)
	{
		int totalPixelCount = pixelSize.Width * pixelSize.Height;
		pixelSize_ = pixelSize;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i) data_[i] = data[i];
		InstallHandler();
	}

	public SimpleImage([In] SimpleImage8 image)
	{
		pixelSize_ = image.PixelSize;
		var totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i)
		{
			var v = image.Data[i];
			data_[i] = v;
		}
		InstallHandler();
	}

	/// <summary>
	/// Byte values 0..255 become the same values as doubles, under the same length rules as the
	/// other array constructors.
	/// </summary>
	public SimpleImage([In] byte[] data, [In] Size pixelSize)
	{
		int totalPixelCount = pixelSize.Width * pixelSize.Height;
		pixelSize_ = pixelSize;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i) data_[i] = data[i];
		InstallHandler();
	}

	/// <summary>
	/// Allocates its own array of Width×Height and hands source and destination to
	/// General.CopyArray; the normalize methods use this constructor to obtain the instance whose
	/// data_ they then process.
	/// </summary>
	public SimpleImage([In] SimpleImage image)
	{
		pixelSize_ = image.pixelSize_;
		data_ = new double[pixelSize_.Width * pixelSize_.Height];
		General.CopyArray(image.data_, data_);
		InstallHandler();
	}

	/// <summary>
	/// The caller's array is only read; data_ is always a newly allocated array of Width×Height.
	/// </summary>
	public SimpleImage([In] double[] data, [In] Size pixelSize)
	{
		int totalPixelCount = pixelSize.Width * pixelSize.Height;
		pixelSize_ = pixelSize;
		data_ = new double[totalPixelCount];
		for(int i = 0; i < totalPixelCount; ++i)
		{
			data_[i] = data[i];
		}
		InstallHandler();
	}

	/// <summary>
	/// Zero-filled image of the given size; the arithmetic methods use it to create their result.
	/// </summary>
	public SimpleImage([In] Size pixelSize)
	{
		pixelSize_ = pixelSize;
		data_ = new double[pixelSize_.Width * pixelSize_.Height];
		InstallHandler();
	}

	public SimpleImage()
	{
		// A new double array starts at zero, so the default image is 32×32 of zeros.
		pixelSize_ = Default.pixelSize;
		data_ = new double[pixelSize_.Width * pixelSize_.Height];
		InstallHandler();
	}

	#endregion

	#region Properties

	private Size pixelSize_;
	
	public Size PixelSize
	{
		get => pixelSize_;

		[param:In]
		set
		{
			// When the pixel count changes, or no array exists yet, a new zeroed array replaces
			// data_; otherwise the old values stay and are read with the new shape. Example: 32×32
			// to 64×16 keeps all 1024 values, while 32×32 to 16×16 replaces them with 256 zeros.
			int totalPixelCount = value.Width * value.Height;
			var oldPixelCount = pixelSize_.Width * pixelSize_.Height;
			pixelSize_ = value;
			if(totalPixelCount != oldPixelCount ||
				data_ == null)
			{
				var newData = new double[totalPixelCount];
				data_ = newData;
				for(int i = 0; i < newData.Length; ++i)
				{
					data_[i] = 0;
				}
			}
		}
	}

	private double[] data_;

	/// <summary>
	/// Returns the live array, so writes through it change this image directly.
	/// </summary>
	public double[] Data => data_;

	#endregion

	#region Methods

	/// <summary>
	/// Marshals the result as a one-byte boolean for interop callers.
	/// </summary>
	[return:MarshalAs(UnmanagedType.U1)]
	public bool Assert()
	{
		// Checks that the array exists, each side is at least 16, and the length equals
		// Width×Height. Example: 16×16 with 256 values passes; 16×8 fails on height even with 128
		// values.
		if(data_ == null) return false;
		if(pixelSize_.Width < minimumPixelSize.Width) { return false; }
		if(pixelSize_.Height < minimumPixelSize.Height) { return false; }
		var totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		return
			(data_.Length == totalPixelCount) ? true : false;
	}

	public byte[] ToByteArray()
	{
		// A flat image has zero span, so the upper bound is lifted to lower + 1; for an image of
		// all 5.0 the range becomes 5..6, keeping the map's span nonzero.
		RangeD mapRange = General.GetMinAndMaxValues(data_);
		if(mapRange.Difference == 0)
		{
			mapRange.Upper = mapRange.Lower + 1;
		}
		return ToByteArray(mapRange);
	}

	public byte[] ToByteArray([In] RangeD mapRange)
	{
		// Builds a DblToIntMap from mapRange to 0..255 and casts each mapped value to byte, giving
		// one byte per pixel in the order of data_.
		Range byteRange = new(0, 255);
		var indexMap = new DblToIntMap(mapRange, byteRange);
		var newData = new byte[data_.Length];
		for(int i = 0; i < newData.Length; ++i)
		{
			var y = (byte)indexMap.XToFWithLimit(data_[i]);
			newData[i] = y; 
		}
		return newData;
	}

	public RangeD GetMinAndMaxValues() =>
		General.GetMinAndMaxValues(data_);

	public Bitmap MakeBitmap()
	{
		// Uses the image's own minimum and maximum as the display range for the MakeBitmap
		// overload that takes a range.
		RangeD pixelRange = General.GetMinAndMaxValues(data_);
		return MakeBitmap(pixelRange);
	}

	public SimpleImage NormalizeIntensity()
	{
		// Normalizes a new instance and returns it, so General.NormalizeIntensity is given the
		// copy's array rather than this image's.
		var image = new SimpleImage(this);
		General.NormalizeIntensity(image.data_);
		return image;
	}

	public SimpleImage NormalizeIntensityWithSign()
	{
		// Same pattern as NormalizeIntensity, passing the copy's array to the signed
		// normalization.
		var image = new SimpleImage(this);
		General.NormalizeIntensityWithSign(image.data_);
		return image;
	}

	#endregion

	#region Arithmetic Operators

	/// <summary>
	/// Delegates
	/// </summary>
	private delegate void ArithmeticOpEventHandler
	(
		[In] double[] imageData,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	);

	/// <summary>
	/// Signature of the constant handlers: the constant takes the place of the second image's
	/// array, followed by the same output array and inclusive range.
	/// </summary>
	private delegate void ConstantArithmeticOpEventHandler
	(
		[In] double c,
		[In] double[] processedData,
		[In] int startIndex,
		[In] int endIndex
	);

	/// <summary>
	/// Delegate fields set by InstallHandler; the arithmetic methods call BeginInvoke on them to
	/// run one index range asynchronously and EndInvoke to wait for it.
	/// </summary>
	private ArithmeticOpEventHandler OnAdd;

	private ArithmeticOpEventHandler OnSubtract;

	private ArithmeticOpEventHandler OnMultiply;

	private ArithmeticOpEventHandler OnDivide;

	private ConstantArithmeticOpEventHandler OnAddConstant;

	private ConstantArithmeticOpEventHandler OnSubtractConstant;

	private ConstantArithmeticOpEventHandler OnMultiplyConstant;

	private ConstantArithmeticOpEventHandler OnDivideConstant;

	/// <summary>
	/// Returns a new image holding this image plus c. When General.CheckSingleTask returns true the
	/// inline loop runs; otherwise each of parallelTaskCount chunks gets its range from
	/// General.CalcParallelTaskIndex and runs through OnAddConstant.
	/// </summary>
	public SimpleImage Add([In]double c)
	{
		double[] processedData;
		var newImage = new SimpleImage(pixelSize_);
		processedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				// CalcParallelTaskIndex returns the chunk's end index and sets startIndex through
				// the out parameter; both go to the handler as an inclusive range.
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				asyncResults[i] = OnAddConstant.BeginInvoke
				(
					c,
					processedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				// EndInvoke blocks until the matching chunk finishes, so newImage is complete
				// before it is returned; an exception thrown inside the handler is rethrown here.
				OnAddConstant.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			for(int i = 0; i < totalPixelCount; ++i)
			{
				processedData[i] = data_[i] + c;
			}
		}
		return newImage;
	}

	/// <summary>
	/// Adds another image pixel by pixel into a new image of this image's size. Only this image's
	/// size sets the count, so image must hold at least Width×Height values of this image.
	/// </summary>
	public SimpleImage Add([In] SimpleImage image)
	{
		SimpleImage newImage = new(pixelSize_);
		double[] pastedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				// Every chunk reads the same imageData; only the index range differs between
				// tasks.
				var imageData = image.data_;
				asyncResults[i] = OnAdd.BeginInvoke
				(
					imageData,
					pastedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnAdd.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			// The inline path covers the whole array with one handler call whose inclusive end is
			// totalPixelCount - 1.
			AddHandler(image.data_, pastedData, 0, totalPixelCount - 1);
		}
		return newImage;
	}

	/// <summary>
	/// Mirrors Add(double) through OnSubtractConstant, giving each pixel minus c.
	/// </summary>
	public SimpleImage Subtract([In] double c)
	{
		double[] processedData;
		var newImage = new SimpleImage(pixelSize_);
		processedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				asyncResults[i] = OnSubtractConstant.BeginInvoke
				(
					c,
					processedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnSubtractConstant.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			for(int i = 0; i < totalPixelCount; ++i)
			{
				processedData[i] = data_[i] - c;
			}
		}
		return newImage;
	}

	/// <summary>
	/// Returns this image minus image; operand order matters, and the size precondition of
	/// Add(SimpleImage) applies.
	/// </summary>
	public SimpleImage Subtract([In] SimpleImage image)
	{
		SimpleImage newImage = new(pixelSize_);
		double[] pastedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				var imageData = image.data_;
				asyncResults[i] = OnSubtract.BeginInvoke
				(
					imageData,
					pastedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnSubtract.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			SubtractHandler(image.data_, pastedData, 0, totalPixelCount - 1);
		}
		return newImage;
	}

	/// <summary>
	/// Mirrors Add(double) with multiplication; pastedData is the result array, as processedData is
	/// in the other constant methods.
	/// </summary>
	public SimpleImage Multiply([In] double c)
	{
		double[] pastedData;
		var newImage = new SimpleImage(pixelSize_);
		pastedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				asyncResults[i] = OnMultiplyConstant.BeginInvoke
				(
					c,
					pastedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnMultiplyConstant.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			for(int i = 0; i < totalPixelCount; ++i)
			{
				pastedData[i] = data_[i] * c;
			}
		}
		return newImage;
	}

	/// <summary>
	/// Pixel-by-pixel product into a new image, under the same size precondition as
	/// Add(SimpleImage).
	/// </summary>
	public SimpleImage Multiply([In] SimpleImage image)
	{
		SimpleImage newImage = new(pixelSize_);
		double[] pastedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				var imageData = image.data_;
				asyncResults[i] = OnMultiply.BeginInvoke
				(
					imageData,
					pastedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnMultiply.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			MultiplyHandler(image.data_, pastedData, 0, totalPixelCount - 1);
		}
		return newImage;
	}

	/// <summary>
	/// Divides by c into a new image; c of zero gives infinities and NaN rather than an exception,
	/// since the arithmetic is in double.
	/// </summary>
	public SimpleImage Divide([In] double c)
	{
		double[] processedData;
		var newImage = new SimpleImage(pixelSize_);
		processedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				asyncResults[i] = OnDivideConstant.BeginInvoke
				(
					c,
					processedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnDivideConstant.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			for(int i = 0; i < totalPixelCount; ++i)
			{
				processedData[i] = data_[i] / c;
			}
		}
		return newImage;
	}

	/// <summary>
	/// Divides this image by image pixel by pixel; zeros in the divisor produce infinity or NaN
	/// values in the result.
	/// </summary>
	public SimpleImage Divide([In] SimpleImage image)
	{
		SimpleImage newImage = new(pixelSize_);
		double[] pastedData = newImage.data_;
		int totalPixelCount = pixelSize_.Width * pixelSize_.Height;
		if(!General.CheckSingleTask(parallelTaskCount, totalPixelCount))
		{
			var asyncResults = new IAsyncResult[parallelTaskCount];
			// Start parallel tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				var startIndex = 0;
				var endIndex = General.CalcParallelTaskIndex
				(
					parallelTaskCount,
					totalPixelCount,
					i,
					out startIndex
				);
				var imageData = image.data_;
				asyncResults[i] = OnDivide.BeginInvoke
				(
					imageData,
					pastedData,
					startIndex,
					endIndex,
					null,
					null
				);
			}
			// Wait for all tasks
			for(int i = 0; i < parallelTaskCount; ++i)
			{
				OnDivide.EndInvoke(asyncResults[i]);
			}
		}
		else
		{
			DivideHandler(image.data_, pastedData, 0, totalPixelCount - 1);
		}
		return newImage;
	}

	#endregion

	#region Interface Commom Methods

	/// <summary>
	/// Replaces this image's size and pixels from the layout Write produces: width, height, then
	/// Width×Height doubles. Each side must reach 16 and their product must fit in int before
	/// anything is assigned.
	/// </summary>
	public virtual void Read
	(
		[In] object caller,
		[In] BinaryReader stream
	)
	{
		string errMsg = null;
		EndOfStreamException eos = null;
		ObjectDisposedException ode = null;
		IOException ioe = null;
		try
		{
			// Load width and height
			int width = stream.ReadInt32();
			if(width < minimumPixelSize.Width)
			{
				throw new AoException
				(
					string.Format
					(
						"1013:Broken Data[{0:s}]",
						typeof(SimpleImage).Name
					)
				);
			}
			int height = stream.ReadInt32();
			if(height < minimumPixelSize.Height)
			{
				throw new AoException
				(
					string.Format
					(
						"1013:Broken Data[{0:s}]",
						typeof(SimpleImage).Name
					)
				);
			}
			// Multiplied as long so large headers cannot wrap; 50000×50000 is 2.5 billion, above
			// int.MaxValue, and is rejected rather than becoming a negative count.
			long pixelCount = (long)height * width;
			if(pixelCount > int.MaxValue)
			{
				throw new AoException
				(
					string.Format
					(
						"1013:Broken Data[{0:s}]",
						typeof(SimpleImage).Name
					)
				);
			}
			// On a seekable stream the remaining bytes must cover eight per pixel before
			// allocation; a 16×16 header needs 2048 bytes after it. Non-seekable streams skip this
			// check, and a short stream then ends inside the read loop.
			var baseStream = stream.BaseStream;
			if(baseStream.CanSeek &&
				pixelCount * sizeof(double) > baseStream.Length - baseStream.Position)
			{
				throw new EndOfStreamException();
			}
			// Size and array are assigned only after every header check has passed, so a rejected
			// header leaves the previous image untouched.
			pixelSize_ = new Size(width, height);
			// Read all pixel values
			var totalPixelCount = (int)pixelCount;
			data_ = new double[totalPixelCount];
			for(int i = 0; i < totalPixelCount; ++i)
			{
				data_[i] = stream.ReadDouble();
			}
		}
		catch(EndOfStreamException endOfStreamException)
		{
			// Caught stream failures only record their message here; the block after the handlers
			// turns it into the thrown AoException.
			eos = endOfStreamException;
			errMsg = eos.Message;
		}
		catch(ObjectDisposedException objectDisposedException)
		{
			ode = objectDisposedException;
			errMsg = ode.Message;
		}
		catch(IOException ioException)
		{
			ioe = ioException;
			errMsg = ioe.Message;
		}
		finally
		{
			// Nothing to do here
		}
		// Treatment if exception was caught
		if(errMsg != null)
		{
			// The 1015-coded prefix names the type, and the original exception message is appended
			// after the colon.
			errMsg = string.Format(
				"1015:Failed to read the object[{0:s}]:",
				nameof(SimpleImage)) + errMsg;
			throw new AoException(errMsg);
		}
	}
	
	/// <summary>
	/// Writes width and height as Int32, then every element of data_ as a double in array order,
	/// the layout Read expects. ObjectDisposedException and IOException become an AoException with
	/// a 1014-coded message.
	/// </summary>
	public virtual void Write
	(
		[In] object caller,
		[In] BinaryWriter stream
	)
	{
		string errMsg = null;
		try
		{
			// Save width and height
			stream.Write(pixelSize_.Width);
			stream.Write(pixelSize_.Height);
			// Write all pixel values
			foreach(var v in data_)
			{
				stream.Write(v);
			}
		}
		catch(ObjectDisposedException ode)
		{
			errMsg = ode.Message;
		}
		catch(IOException ioe)
		{
			errMsg = ioe.Message;
		}
		finally
		{
			// Nothing to do here
		}
		// Treatment if exception was caught
		if(errMsg != null)
		{
			errMsg = string.Format(
				"1014:Failed to write the object[{0:s}]:",
				nameof(SimpleImage)) + errMsg;
			throw new AoException(errMsg);
		}
	}

	#endregion
}
