/*
 * Holds the arrays of one layer of a network that works on multi-channel pixel grids. Each
 * constructor chooses one layer kind (input, convolution, fully connected, normalization or
 * pooling) and allocates only the arrays that kind uses, leaving the rest null. Per channel, the
 * layer keeps u, z and e arrays of one value per pixel, plus w and dw weights, b and db biases,
 * and max indices where they apply. After construction the shape is fixed; only the pooling type,
 * normalization type and the z list can be replaced.
 */
using Caldafen.SignalProcess;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
	public class NeuralLayer
	{
		private abstract class Default
		{
			/// <summary>
			/// Fully connected layers are given this pixel size, although their outputs are one
			/// flat channel of layerLength values rather than a grid.
			/// </summary>
			public static readonly Size pixelSize = new Size(64, 64);

			public const int channelCount = 2;

			public const int wSize = 3;

			public const NeuralPoolingType poolingType = NeuralPoolingType.max;

			public const NeuralNormalizationType normalizationType = NeuralNormalizationType.divisive;
		}

		private const int minimumLayerCount = 2;

		private NeuralLayerType layerType_;

		private int channelCount_;

		private Size pixelSize_;

		private int wSize_;

		/// <summary>
		/// Convolution holds one wSize*wSize kernel per output channel, fully connected holds one
		/// row of preLayerLength weights per output unit, and normalization holds a single shared
		/// Gaussian kernel; null for pooling and input layers.
		/// </summary>
		private float[][] wChannelList_;

		private NeuralPoolingType poolingType_;

		private NeuralNormalizationType normalizationType_;

		/// <summary>
		/// Allocated only for pooling layers, with one int per pixel per channel.
		/// </summary>
		private int[][] wIndexAtMaxChannelList_;

		private float[][] uChannelList_;

		private float[][] zChannelList_;

		private float[][] dwChannelList_;

		/// <summary>
		/// In convolution layers the bias is per pixel, with pixelCount entries per channel rather
		/// than one value per channel.
		/// </summary>
		private float[][] bChannelList_;

		private float[][] dbChannelList_;

		private float[][] eChannelList_;

		public NeuralLayerType LayerType
		{
			get
			{
				return layerType_;
			}
		}

		public int ChannelCount
		{
			get
			{
				return channelCount_;
			}
		}

		public Size PixelSize
		{
			get
			{
				return pixelSize_;
			}
		}

		public int WSize
		{
			get
			{
				return wSize_;
			}
		}

		public float[][] WChannelList
		{
			get
			{
				return wChannelList_;
			}
		}

		public NeuralPoolingType PoolingType
		{
			get
			{
				return poolingType_;
			}
			[param: In]
			set
			{
				poolingType_ = value;
			}
		}

		public NeuralNormalizationType NormalizationType
		{
			get
			{
				return normalizationType_;
			}
			[param: In]
			set
			{
				normalizationType_ = value;
			}
		}

		public int[][] WIndexAtMaxChannelList
		{
			get
			{
				return wIndexAtMaxChannelList_;
			}
		}

		public float[][] UChannelList
		{
			get
			{
				return uChannelList_;
			}
		}

		public float[][] ZChannelList
		{
			get
			{
				return zChannelList_;
			}
			// In normalization and pooling layers, u and z start as the same array; setting this
			// replaces only z, so UChannelList keeps the old array.
			[param: In]
			set
			{
				zChannelList_ = value;
			}
		}

		public float[][] DwChannelList
		{
			get
			{
				return dwChannelList_;
			}
		}

		public float[][] BChannelList
		{
			get
			{
				return bChannelList_;
			}
		}

		public float[][] DbChannelList
		{
			get
			{
				return dbChannelList_;
			}
		}

		public float[][] EChannelList
		{
			get
			{
				return eChannelList_;
			}
		}

		/// <summary>
		/// Each of the channelCount output channels gets one wArea kernel and one of each per-pixel
		/// array. Weights come from randomizer, and their spread shrinks as the fan-in
		/// preChannelCount*wArea grows.
		/// </summary>
		private void InitializeConvolutionLayer([In] int preChannelCount, [In] int channelCount, [In] WindowSize wSize, [In] Size pixelSize, [In] GaussianRandom randomizer)
		{
			layerType_ = NeuralLayerType.convolution;
			channelCount_ = channelCount;
			pixelSize_ = pixelSize;
			wSize_ = (int)wSize;
			wChannelList_ = new float[channelCount][];
			uChannelList_ = new float[channelCount][];
			zChannelList_ = new float[channelCount][];
			dwChannelList_ = new float[channelCount][];
			bChannelList_ = new float[channelCount][];
			dbChannelList_ = new float[channelCount][];
			eChannelList_ = new float[channelCount][];
			int wArea = (int)wSize * (int)wSize;
			int pixelCount = pixelSize.Width * pixelSize.Height;
			// For example, preChannelCount 2 and a 3x3 window give sqrt(2/18) ≈ 0.333.
			double wDeviation = Math.Sqrt(2.0 / (preChannelCount * wArea));
			for (int i = 0; i < channelCount; i++)
			{
				float[] wList = new float[wArea];
				wChannelList_[i] = wList;
				for (int j = 0; j < wList.Length; j++)
				{
					float weight = (float)randomizer.NextValue(0.0, wDeviation);
					wList[j] = weight;
				}
				dwChannelList_[i] = new float[wArea];
				System.Array.Clear(dwChannelList_[i], 0, wArea);
				uChannelList_[i] = new float[pixelCount];
				zChannelList_[i] = new float[pixelCount];
				bChannelList_[i] = new float[pixelCount];
				dbChannelList_[i] = new float[pixelCount];
				eChannelList_[i] = new float[pixelCount];
			}
			wIndexAtMaxChannelList_ = null;
			poolingType_ = NeuralPoolingType.max;
			normalizationType_ = NeuralNormalizationType.divisive;
		}

		/// <summary>
		/// This layer has one flat channel: u, z, e, b and db each hold layerLength values, and
		/// wChannelList_ holds layerLength rows of preLayerLength weights. Because new float arrays
		/// start at zero, every weight and bias starts at zero and is not randomized.
		/// </summary>
		private void InitializeFullConnectedLayer([In] int preLayerLength, [In] int layerLength)
		{
			layerType_ = NeuralLayerType.fullyConnected;
			channelCount_ = 1;
			// Here wSize_ holds the fan-in, preLayerLength, and not a window side.
			wSize_ = preLayerLength;
			wChannelList_ = new float[layerLength][];
			dwChannelList_ = new float[layerLength][];
			for (int i = 0; i < wChannelList_.Length; i++)
			{
				wChannelList_[i] = new float[preLayerLength];
				dwChannelList_[i] = new float[preLayerLength];
			}
			uChannelList_ = new float[channelCount_][];
			zChannelList_ = new float[channelCount_][];
			eChannelList_ = new float[channelCount_][];
			bChannelList_ = new float[channelCount_][];
			dbChannelList_ = new float[channelCount_][];
			uChannelList_[0] = new float[layerLength];
			zChannelList_[0] = new float[layerLength];
			eChannelList_[0] = new float[layerLength];
			bChannelList_[0] = new float[layerLength];
			dbChannelList_[0] = new float[layerLength];
			pixelSize_ = Default.pixelSize;
			poolingType_ = NeuralPoolingType.max;
			normalizationType_ = NeuralNormalizationType.divisive;
			wIndexAtMaxChannelList_ = null;
		}

		public NeuralLayer([In] int preLayerLength, [In] int layerLength)
		{
			InitializeFullConnectedLayer(preLayerLength, layerLength);
		}

		public NeuralLayer([In] int preChannelCount, [In] Size prePixelSize, [In] int layerLength)
		{
			// Flattens the previous grid across all its channels; for example, 2 channels of 8x8
			// give 128 inputs per unit.
			int preLayerLength = prePixelSize.Width * prePixelSize.Height * preChannelCount;
			InitializeFullConnectedLayer(preLayerLength, layerLength);
		}

		/// <summary>
		/// Builds a normalization layer whose only weights are one Gaussian kernel of side wSize,
		/// scaled so that its entries sum to 1.
		/// </summary>
		public NeuralLayer([In] int channelCount, [In] NeuralNormalizationType normalizationType, [In] WindowSize wSize, [In] Size pixelSize)
		{
			layerType_ = NeuralLayerType.normalization;
			channelCount_ = channelCount;
			pixelSize_ = pixelSize;
			wSize_ = (int)wSize;
			normalizationType_ = normalizationType;
			double wSum;
			// u and z share the same arrays, so the values written into u are the same storage
			// that is read through z.
			uChannelList_ = (zChannelList_ = new float[channelCount][]);
			eChannelList_ = new float[channelCount][];
			int pixelCount = pixelSize.Width * pixelSize.Height;
			for (int i = 0; i < channelCount; i++)
			{
				uChannelList_[i] = new float[pixelCount];
				eChannelList_[i] = new float[pixelCount];
			}
			wChannelList_ = new float[1][];
			int wArea = (int)wSize * (int)wSize;
			float[] wList = new float[wArea];
			wChannelList_[0] = wList;
			// With an even side the kernel is off-centre: wSize 4 gives halfSize 2 and offsets 2,
			// 1, 0 and -1.
			int halfSize = (int)wSize / 2;
			// For wSize 3: halfSize 1, sigma 0.6 and twoSigmaSquare 0.72. The raw weights are 1 at
			// the centre, exp(-1/0.72) ≈ 0.249 at the edges and exp(-2/0.72) ≈ 0.062 at the
			// corners, summing to about 2.246.
			double sigma = (double)(halfSize + 1) * 0.3;
			double twoSigmaSquare = sigma * 2.0 * sigma;
			wSum = 0.0;
			int rowOffset = 0;
			// Fills the kernel row by row; rowOffset moves one row of wSize entries at a time.
			for (int i = 0; i < (int)wSize; i++)
			{
				float dy = halfSize - i;
				float dySquare = (float)((double)dy * dy);
				for (int j = 0; j < (int)wSize; j++)
				{
					float dx = halfSize - j;
					float weight = (float)Math.Exp(-(float)((double)(float)((double)dx * dx) + (double)dySquare) / twoSigmaSquare);
					wSum += weight;
					wList[rowOffset + j] = weight;
				}
				rowOffset += (int)wSize;
			}
			// After this division the 3x3 example becomes about 0.445 at the centre, 0.111 at the
			// edges and 0.028 at the corners.
			for (int k = 0; k < wArea; k++)
			{
				wList[k] = (float)((double)wList[k] / wSum);
			}
			poolingType_ = NeuralPoolingType.max;
			wIndexAtMaxChannelList_ = null;
			dwChannelList_ = null;
			bChannelList_ = null;
			dbChannelList_ = null;
		}

		/// <summary>
		/// Pooling layers take a plain int window size and have no weights or biases; they record
		/// one int index per pixel per channel, and u and z share arrays.
		/// </summary>
		public NeuralLayer([In] int channelCount, [In] NeuralPoolingType poolingType, [In] int wSize, [In] Size pixelSize)
		{
			layerType_ = NeuralLayerType.pooling;
			channelCount_ = channelCount;
			pixelSize_ = pixelSize;
			wSize_ = wSize;
			poolingType_ = poolingType;
			wIndexAtMaxChannelList_ = new int[channelCount][];
			uChannelList_ = (zChannelList_ = new float[channelCount][]);
			eChannelList_ = new float[channelCount][];
			int pixelCount = pixelSize.Width * pixelSize.Height;
			for (int i = 0; i < channelCount; i++)
			{
				wIndexAtMaxChannelList_[i] = new int[pixelCount];
				uChannelList_[i] = new float[pixelCount];
				eChannelList_[i] = new float[pixelCount];
			}
			wChannelList_ = null;
			normalizationType_ = NeuralNormalizationType.divisive;
			dwChannelList_ = null;
			bChannelList_ = null;
			dbChannelList_ = null;
		}

		/// <summary>
		/// Uses the caller's kernel arrays by reference, so later changes to these weights are
		/// visible to the caller. A null list throws, and an empty list throws on wChannelList[0].
		/// </summary>
		public NeuralLayer([In][Out] float[][] wChannelList, [In] Size pixelSize)
		{
			int channelCount = wChannelList.Length;
			// The side is the truncated square root of the first kernel's length: 9 gives 3, and
			// 10 also gives 3 with wArea 9. Later kernels are assumed to be the same size.
			int wSize = (int)Math.Sqrt(wChannelList[0].Length);
			int wArea = wSize * wSize;
			layerType_ = NeuralLayerType.convolution;
			channelCount_ = channelCount;
			pixelSize_ = pixelSize;
			wSize_ = wSize;
			wChannelList_ = wChannelList;
			uChannelList_ = new float[channelCount][];
			zChannelList_ = new float[channelCount][];
			dwChannelList_ = new float[channelCount][];
			bChannelList_ = new float[channelCount][];
			dbChannelList_ = new float[channelCount][];
			eChannelList_ = new float[channelCount][];
			int pixelCount = pixelSize.Width * pixelSize.Height;
			for (int i = 0; i < channelCount; i++)
			{
				dwChannelList_[i] = new float[wArea];
				System.Array.Clear(dwChannelList_[i], 0, wArea);
				uChannelList_[i] = new float[pixelCount];
				zChannelList_[i] = new float[pixelCount];
				bChannelList_[i] = new float[pixelCount];
				dbChannelList_[i] = new float[pixelCount];
				eChannelList_[i] = new float[pixelCount];
			}
			wIndexAtMaxChannelList_ = null;
			poolingType_ = NeuralPoolingType.max;
			normalizationType_ = NeuralNormalizationType.divisive;
		}

		public NeuralLayer([In] int preChannelCount, [In] int channelCount, [In] WindowSize wSize, [In] Size pixelSize, [In] int seedOfRandomNumber)
		{
			// The seed goes to GaussianRandom; construction is otherwise the same as the unseeded
			// overload below.
			GaussianRandom randomizer = new GaussianRandom(seedOfRandomNumber);
			InitializeConvolutionLayer(preChannelCount, channelCount, wSize, pixelSize, randomizer);
		}

		public NeuralLayer([In] int preChannelCount, [In] int channelCount, [In] WindowSize wSize, [In] Size pixelSize)
		{
			GaussianRandom randomizer = new GaussianRandom();
			InitializeConvolutionLayer(preChannelCount, channelCount, wSize, pixelSize, randomizer);
		}

		/// <summary>
		/// The input layer allocates nothing; every array is null. ZChannelList is the only list
		/// with a setter, so it is the only way to give this layer data after construction.
		/// </summary>
		public NeuralLayer([In] int channelCount, [In] Size pixelSize)
		{
			layerType_ = NeuralLayerType.input;
			channelCount_ = channelCount;
			pixelSize_ = pixelSize;
			wSize_ = 3;
			wChannelList_ = null;
			poolingType_ = NeuralPoolingType.max;
			normalizationType_ = NeuralNormalizationType.divisive;
			wIndexAtMaxChannelList_ = null;
			uChannelList_ = null;
			zChannelList_ = null;
			dwChannelList_ = null;
			bChannelList_ = null;
			dbChannelList_ = null;
			eChannelList_ = null;
		}
	}
}
