/*
 * Runs a layered convolutional neural network: forward passes through convolution, pooling,
 * normalization and fully connected layers, and training that back-propagates error and updates
 * weights and biases with momentum. Layers sit in network_ with the input first, and the last
 * layer is always handled as the fully connected output. Each heavy step pairs a range worker with
 * a driver. The driver either runs the worker once or splits the range over parallelTaskCount
 * BeginInvoke calls and waits on each EndInvoke. Convolution and pooling back steps sum into the
 * shared eChannelListD buffer, then a store step fills the lower layer's errors. Initialize, run
 * by both constructors, wires the delegates.
 */
using DaldeRex;
using Caldafen.SignalProcess;
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    /// <summary>
    /// Instances keep per-network state: the layer list, learning rates, momentum, activation
    /// delegates and the eChannelListD scratch buffer that the back steps share.
    /// </summary>
    public class ConvolutionalNeuralNetwork
    {
        enum DefaultActivation
        {
            sigmoid,
            tanh
        }

        /// <summary>
        /// Chooses how NormalizeDivisivelyHandler builds its denominator: max uses the larger of
        /// the local deviation and cForDivisionNormalization, sqrt uses the square root of the
        /// variance plus that constant squared.
        /// </summary>
        enum DenominatorForDivisionNormalization
        {
            max,
            sqrt
        }

        /// <summary>
        /// Lower bound for the divisive-normalization denominator, so regions whose local deviation
        /// is near zero are divided by 0.33 rather than by a tiny number; the sqrt variant adds it
        /// squared, 0.1089.
        /// </summary>
        const float cForDivisionNormalization = 0.33f;

        /// <summary>
        /// Number of slices each parallel driver makes; CheckSingleTask compares it with the size
        /// of the work to decide whether to split at all.
        /// </summary>
        static readonly int parallelTaskCount = Environment.ProcessorCount;

        static readonly RangeD coefficientRange = new RangeD(0.0, 1.0);

        /// <summary>
        /// Fixed at max, so the sqrt branch in NormalizeDivisivelyHandler is not taken with this
        /// setting.
        /// </summary>
        static readonly DenominatorForDivisionNormalization denominatorForDivisionNormalization = DenominatorForDivisionNormalization.max;

        const DefaultActivation defaultActivation = DefaultActivation.sigmoid;

        /// <summary>
        /// Default hyperparameters; Initialize assigns literal values equal to these (eta 0.1,
        /// relEta 0.001, mu 0.7, every flag false) rather than reading them from here.
        /// </summary>
        abstract class Default
        {
            public const float eta = 0.1f;

            public const float relEta = 0.001f;

            public const float mu = 0.7f;

            public const bool useRectifiedLinear = false;

            public const bool useSoftmax = false;

            public const bool useCrossEntropy = false;
        }

        const int minimumLayerCount = 1;

        const double uScaleFactor = 1.0;

        const double relSlope = 1.0;

        /// <summary>
        /// Slope of the leaky rectifier for negative input: u = -2 gives -0.02, and the derivative
        /// there is 0.01.
        /// </summary>
        const double slopeOfLeakyRel = 0.01;

        /// <summary>
        /// True selects one bias per pixel per convolution channel, indexed like the U arrays;
        /// false would use one bias per channel in element 0 and send convolution back steps
        /// through StoreEForConvolutionBackPropagationHandler.
        /// </summary>
        static readonly bool isBiasPerPixel = true;

        /// <summary>
        /// Scalar activation or derivative: takes the pre-activation as a double and returns a
        /// float.
        /// </summary>
        public delegate float ActivationEventHandler([In] double u);

        /// <summary>
        /// Range-worker signatures; startIndex and endIndex are inclusive and, depending on the
        /// driver, count image rows, flat pixel indexes or channels.
        /// </summary>
        public delegate void ConvolutionalActivationEventHandler([In] float[][] uChannelList, [In] float[][] bChannelList, [Out] float[][] zChannelList, [In] int startIndex, [In] int endIndex);

        public delegate void NormalizeEventHandler([In] Size pixelSize, [In] float[] wList, [In] float[][] zChannelList, [Out] float[][] uChannelList, [In] int startIndex, [In] int endIndex);

        public delegate void PoolEventHandler([In] NeuralPoolingType poolingType, [In] Size zPixelSize, [In] int wSize, [In] float[][] zChannelList, [In] Size uPixelSize, [In][Out] int[][] wIndexAtMaxChannelList, [Out] float[][] uChannelList, [In] int startIndex, [In] int endIndex);

        public delegate void SpaceFilterEventHandler([In] Size pixelSize, [In] float[][] zChannelList, [In] float[] wList, [Out] float[] uList, [In] int startIndex, [In] int endIndex);

        /// <summary>
        /// Back-step worker shape: preLayer is the layer below, layer is the one whose error is
        /// pushed down, and the inclusive range covers channels or pixels depending on the driver.
        /// </summary>
        public delegate void BackPropagationEventHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex);

        /// <summary>
        /// Delegates that the drivers call through BeginInvoke. Initialize points each one at the
        /// matching handler of this instance. Replacing one changes only the parallel path, since
        /// the single-task path calls the handler method directly.
        /// </summary>
        public SpaceFilterEventHandler OnSpaceFilter;

        public PoolEventHandler OnPool;

        public NormalizeEventHandler OnNormalize;

        public NormalizeEventHandler OnNormalizeDivisively;

        /// <summary>
        /// Default activation pair; UseRectifiedLinear restores the intermediate pair from these
        /// two when switched off.
        /// </summary>
        public ActivationEventHandler OnDefaultActivation;

        public ActivationEventHandler OnDDefaultActivation;

        /// <summary>
        /// Activation for convolution and hidden fully connected layers; its derivative drives
        /// every hidden back step. The output layer uses OnOutputActivation instead.
        /// </summary>
        public ActivationEventHandler OnIntermediateActivation;

        public ActivationEventHandler OnDIntermediateActivation;

        public ActivationEventHandler OnOutputActivation;

        public ActivationEventHandler OnDOutputActivation;

        public ConvolutionalActivationEventHandler OnConvolutionalActivation;

        public BackPropagationEventHandler OnConvolutionBackPropagation;

        public BackPropagationEventHandler OnStoreEForBackPropagation;

        public BackPropagationEventHandler OnStoreEForConvolutionBackPropagation;

        public BackPropagationEventHandler OnPoolingBackPropagation;

        public BackPropagationEventHandler OnNormalizationBackPropagation;

        public BackPropagationEventHandler OnFcToFcBackPropagation;

        public BackPropagationEventHandler OnFcToConvolutionBackPropagation;

        public BackPropagationEventHandler OnFcToInputBackPropagation;

        /// <summary>
        /// Ordered layers: element 0 is the input and the last element is the output; entries are
        /// NeuralLayer objects, cast on every read.
        /// </summary>
        ArrayList network_;

        /// <summary>
        /// Spread passed to Initialize, where it is scaled per fully connected weight row.
        /// </summary>
        float wSigma_;

        float eta_;

        float relEta_;

        /// <summary>
        /// Step size actually used for hidden weights and biases; it follows eta_ with sigmoid
        /// activation and relEta_ with the rectifier, and the Eta, RelEta and UseRectifiedLinear
        /// setters keep it in step.
        /// </summary>
        float innerEta_;

        /// <summary>
        /// Step size for the output-layer bias in Train; Initialize sets it to 0.1, and the Eta and
        /// RelEta setters do not change it.
        /// </summary>
        float outputEta_;

        /// <summary>
        /// Momentum factor: each update is the previous change times mu minus the step size times
        /// the gradient.
        /// </summary>
        float mu_;

        bool useRectifiedLinear_;

        bool useSoftmax_;

        bool useCrossEntropy_;

        /// <summary>
        /// Double-precision accumulator for error flowing into the layer below during convolution
        /// and pooling back steps. It holds one array per lower channel, sized like that channel's
        /// error array. The driver allocates it and sets it back to null afterwards. Convolution
        /// workers also lock on it.
        /// </summary>
        double[][] eChannelListD;

        /// <summary>
        /// Computes one output map for rows startIndex..endIndex. Each pixel gets the sum, over
        /// every input channel and every window cell, of the input value times that cell's weight,
        /// and one weight is shared by all channels. Window coordinates outside the map go through
        /// MirrorIndex. zChannelList and uList are both indexed with pixelSize, so they must have
        /// the same dimensions.
        /// </summary>
        public void SpaceFilterHandler([In] Size pixelSize, [In] float[][] zChannelList, [In] float[] wList, [Out] float[] uList, [In] int startIndex, [In] int endIndex)
        {
            int channelCount = zChannelList.Length;
            // Truncated square root: 9 weights give a 3 by 3 window with halfSize 1, spanning
            // x-1..x+1; a length of 10 also gives 3, and only the first 9 weights are read.
            int windowSize = (int)Math.Sqrt(wList.Length);
            int width = pixelSize.Width;
            int height = pixelSize.Height;
            int halfSize = windowSize / 2;
            for (int y = startIndex; y <= endIndex; y++)
            {
                // Row start in the flat row-major arrays: pixel (x, y) sits at y * width + x.
                int rowIndex = y * width;
                for (int x = 0; x < width; x++)
                {
                    double sum = 0.0;
                    int wIndex = 0;
                    for (int wy = y - halfSize; wy <= y + halfSize; wy++)
                    {
                        // Each window row is mapped once, so the inner loop only maps the column.
                        int offset = Common.General.MirrorIndex(wy, height) * width;
                        for (int wx = x - halfSize; wx <= x + halfSize; wx++)
                        {
                            int neighborIndex = Common.General.MirrorIndex(wx, width) + offset;
                            double weight = wList[wIndex];
                            for (int channel = 0; channel < channelCount; channel++)
                            {
                                sum = zChannelList[channel][neighborIndex] * weight + sum;
                            }
                            wIndex++;
                        }
                    }
                    uList[rowIndex + x] = (float)sum;
                }
            }
        }

        /// <summary>
        /// Fills uList for the whole map, with rows split across tasks. Each task writes only its
        /// own rows of uList and only reads zChannelList and wList, so slices do not overlap. Every
        /// EndInvoke is called before returning; this waits for all tasks and rethrows any
        /// exception raised in one.
        /// </summary>
        public void SpaceFilter([In] Size pixelSize, [In] float[][] zChannelList, [In] float[] wList, [Out] float[] uList)
        {
            int windowSize = (int)Math.Sqrt(wList.Length);
            Common.General.IsEnumMember(typeof(WindowSize), windowSize);
            int height = pixelSize.Height;
            // Small heights run on the calling thread through the handler method itself, bypassing
            // OnSpaceFilter.
            if (Common.General.CheckSingleTask(parallelTaskCount, height))
            {
                SpaceFilterHandler(pixelSize, zChannelList, wList, uList, 0, height - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    // CalcParallelTaskIndex returns the inclusive end row of slice task and sets
                    // taskStart through its out parameter.
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, height, task, out taskStart);
                    results[task] = OnSpaceFilter.BeginInvoke(pixelSize, zChannelList, wList, uList, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnSpaceFilter.EndInvoke(results[task]);
                }
            }
        }

        /// <summary>
        /// Downsamples every channel for output rows startIndex..endIndex. Each output coordinate
        /// is mapped through IntToIntMap.ThickFToX to a centre in the input grid, and a wSize by
        /// wSize window around that centre is scanned. Max pooling keeps the largest value; any
        /// other type keeps the window mean, sum / area. The flat input index of the maximum is
        /// recorded for every type, and PoolingBackPropagationHandler reads it back for max
        /// pooling.
        /// </summary>
        public void PoolHandler([In] NeuralPoolingType poolingType, [In] Size zPixelSize, [In] int wSize, [In] float[][] zChannelList, [In] Size uPixelSize, [In][Out] int[][] wIndexAtMaxChannelList, [Out] float[][] uChannelList, [In] int startIndex, [In] int endIndex)
        {
            int channelCount = zChannelList.Length;
            int zWidth = zPixelSize.Width;
            int zHeight = zPixelSize.Height;
            int uWidth = uPixelSize.Width;
            int uHeight = uPixelSize.Height;
            Range uXRange = new Range(0, uWidth - 1);
            Range zXRange = new Range(0, zWidth - 1);
            IntToIntMap xMap = new IntToIntMap(zXRange, uXRange);
            Range uYRange = new Range(0, uHeight - 1);
            Range zYRange = new Range(0, zHeight - 1);
            IntToIntMap yMap = new IntToIntMap(zYRange, uYRange);
            int area = wSize * wSize;
            int halfSize = wSize / 2;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int rowIndex = uWidth * y;
                int zy = yMap.ThickFToX(y);
                for (int x = 0; x < uWidth; x++)
                {
                    int uIndex = rowIndex + x;
                    int zx = xMap.ThickFToX(x);
                    // The window covers top..bottom-1 and left..right-1: wSize 3 gives zy-1..zy+1,
                    // while wSize 2 gives zy-1..zy, so even sizes lean toward lower indexes.
                    int top = zy - halfSize;
                    int bottom = top + wSize;
                    int left = zx - halfSize;
                    int right = left + wSize;
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        float[] zList = zChannelList[channel];
                        float[] uList = uChannelList[channel];
                        int[] wIndexAtMaxList = wIndexAtMaxChannelList[channel];
                        int indexAtMax = 0;
                        // Starting from float.MinValue and using a strict comparison keeps the
                        // first of equal maxima, so ties send gradient to the earliest scanned
                        // cell.
                        float max = float.MinValue;
                        double sum = 0.0;
                        for (int wy = top; wy < bottom; wy++)
                        {
                            int offset = Common.General.MirrorIndex(wy, zHeight) * zWidth;
                            for (int wx = left; wx < right; wx++)
                            {
                                int zIndex = Common.General.MirrorIndex(wx, zWidth) + offset;
                                float value = zList[zIndex];
                                if (value > max)
                                {
                                    max = value;
                                    indexAtMax = zIndex;
                                }
                                sum += value;
                            }
                        }
                        wIndexAtMaxList[uIndex] = indexAtMax;
                        if (poolingType == NeuralPoolingType.max)
                        {
                            uList[uIndex] = max;
                        }
                        else
                        {
                            uList[uIndex] = (float)(sum / area);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the output rows of uPixelSize across tasks; each task writes only its own rows of
        /// uChannelList and wIndexAtMaxChannelList, and the input is only read.
        /// </summary>
        public void Pool([In] NeuralPoolingType poolingType, [In] Size zPixelSize, [In] int wSize, [In] float[][] zChannelList, [In] Size uPixelSize, [In][Out] int[][] wIndexAtMaxChannelList, [Out] float[][] uChannelList)
        {
            int height = uPixelSize.Height;
            if (Common.General.CheckSingleTask(parallelTaskCount, height))
            {
                PoolHandler(poolingType, zPixelSize, wSize, zChannelList, uPixelSize, wIndexAtMaxChannelList, uChannelList, 0, height - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, height, task, out taskStart);
                    results[task] = OnPool.BeginInvoke(poolingType, zPixelSize, wSize, zChannelList, uPixelSize, wIndexAtMaxChannelList, uChannelList, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnPool.EndInvoke(results[task]);
                }
            }
        }

        /// <summary>
        /// Subtractive step. For each pixel it forms a window-weighted sum over every channel and
        /// divides it by channelCount to get a local mean. That mean is subtracted from each
        /// channel's value at the pixel. Example: with 2 channels, a single weight of 1 and values
        /// 3 and 5, the sum is 8 and the mean is 4, so the outputs are -1 and 1.
        /// </summary>
        public void NormalizeHandler([In] Size pixelSize, [In] float[] wList, [In] float[][] zChannelList, [Out] float[][] uChannelList, [In] int startIndex, [In] int endIndex)
        {
            int windowSize = (int)Math.Sqrt(wList.Length);
            int channelCount = zChannelList.Length;
            int width = pixelSize.Width;
            int height = pixelSize.Height;
            int halfSize = windowSize / 2;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int rowIndex = y * width;
                for (int x = 0; x < width; x++)
                {
                    int pixelIndex = rowIndex + x;
                    double sum = 0.0;
                    int wIndex = 0;
                    for (int wy = y - halfSize; wy <= y + halfSize; wy++)
                    {
                        int offset = Common.General.MirrorIndex(wy, height) * width;
                        for (int wx = x - halfSize; wx <= x + halfSize; wx++)
                        {
                            int neighborIndex = Common.General.MirrorIndex(wx, width) + offset;
                            double weight = wList[wIndex];
                            for (int channel = 0; channel < channelCount; channel++)
                            {
                                sum = zChannelList[channel][neighborIndex] * weight + sum;
                            }
                            wIndex++;
                        }
                    }
                    // Divides only by channelCount, not by the total of the weights, so the
                    // weights set the scale of the mean.
                    double mean = sum / channelCount;
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        uChannelList[channel][pixelIndex] = (float)(zChannelList[channel][pixelIndex] - mean);
                    }
                }
            }
        }

        /// <summary>
        /// Divisive step on already centred data. It sums weight times value squared over the
        /// window and channels, then divides by channelCount to get a local variance. Each channel
        /// of uChannelList at the pixel is divided by a denominator built from that variance.
        /// zChannelList must be a separate copy, because neighbours are read from it while
        /// uChannelList is rewritten in place.
        /// </summary>
        public void NormalizeDivisivelyHandler([In] Size pixelSize, [In] float[] wList, [In] float[][] zChannelList, [Out] float[][] uChannelList, [In] int startIndex, [In] int endIndex)
        {
            int windowSize = (int)Math.Sqrt(wList.Length);
            int channelCount = zChannelList.Length;
            int width = pixelSize.Width;
            int height = pixelSize.Height;
            int halfSize = windowSize / 2;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int rowIndex = y * width;
                for (int x = 0; x < width; x++)
                {
                    int pixelIndex = rowIndex + x;
                    double sum = 0.0;
                    int wIndex = 0;
                    for (int wy = y - halfSize; wy <= y + halfSize; wy++)
                    {
                        int offset = Common.General.MirrorIndex(wy, height) * width;
                        for (int wx = x - halfSize; wx <= x + halfSize; wx++)
                        {
                            int neighborIndex = Common.General.MirrorIndex(wx, width) + offset;
                            double weight = wList[wIndex];
                            for (int channel = 0; channel < channelCount; channel++)
                            {
                                double value = zChannelList[channel][neighborIndex];
                                sum = value * weight * value + sum;
                            }
                            wIndex++;
                        }
                    }
                    double variance = sum / channelCount;
                    double deviation = Math.Sqrt(variance);
                    // With variance 0.04 the deviation 0.2 is below 0.33, so the denominator is
                    // 0.33; with variance 1 the denominator is 1.
                    double denominator = (cForDivisionNormalization > deviation) ? cForDivisionNormalization : deviation;
                    if (DenominatorForDivisionNormalization.sqrt == denominatorForDivisionNormalization)
                    {
                        // Sqrt variant: variance 0.04 gives sqrt(0.04 + 0.1089), about 0.386.
                        denominator = Math.Sqrt(variance + cForDivisionNormalization * cForDivisionNormalization);
                    }
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        float[] uList = uChannelList[channel];
                        // Divides the value already in uList, which the caller set to the centred
                        // value before this pass.
                        uList[pixelIndex] = (float)(uList[pixelIndex] / denominator);
                    }
                }
            }
        }

        /// <summary>
        /// Always runs the subtractive pass into uChannelList. For the divisive type it then copies
        /// that result and runs the divisive pass, reading the copy and scaling uChannelList. The
        /// passes must run in this order, and every subtractive task must finish before the copy.
        /// </summary>
        public void Normalize([In] NeuralNormalizationType normalizationType, [In] Size pixelSize, [In] float[] wList, [In] float[][] zChannelList, [Out] float[][] uChannelList)
        {
            int windowSize = (int)Math.Sqrt(wList.Length);
            Common.General.IsEnumMember(typeof(WindowSize), windowSize);
            int height = pixelSize.Height;
            if (Common.General.CheckSingleTask(parallelTaskCount, height))
            {
                NormalizeHandler(pixelSize, wList, zChannelList, uChannelList, 0, height - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, height, task, out taskStart);
                    results[task] = OnNormalize.BeginInvoke(pixelSize, wList, zChannelList, uChannelList, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnNormalize.EndInvoke(results[task]);
                }
            }
            if (normalizationType == NeuralNormalizationType.divisive)
            {
                // Copy made only after every subtractive task has ended, because the divisive
                // slices read window rows that belong to other tasks.
                float[][] centeredChannelList = new float[uChannelList.Length][];
                for (int channel = 0; channel < uChannelList.Length; channel++)
                {
                    centeredChannelList[channel] = (float[])uChannelList[channel].Clone();
                }
                if (Common.General.CheckSingleTask(parallelTaskCount, height))
                {
                    NormalizeDivisivelyHandler(pixelSize, wList, centeredChannelList, uChannelList, 0, height - 1);
                }
                else
                {
                    IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        int taskStart = 0;
                        int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, height, task, out taskStart);
                        results[task] = OnNormalizeDivisively.BeginInvoke(pixelSize, wList, centeredChannelList, uChannelList, taskStart, taskEnd, null, null);
                    }
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        OnNormalizeDivisively.EndInvoke(results[task]);
                    }
                }
            }
        }

        /// <summary>
        /// Logistic function 1 / (1 + e^-u): u = 0 gives 0.5, and large positive u approaches 1.
        /// </summary>
        public float SigmoidHandler([In] double u)
        {
            return (float)(1.0 / (Math.Exp(0.0 - u) + 1.0));
        }

        /// <summary>
        /// Derivative of the logistic function, written as e^-u / (1 + e^-u)^2, which equals s(1 -
        /// s); u = 0 gives 1 / 4 = 0.25.
        /// </summary>
        public float DSigmoidHandler([In] double u)
        {
            double expValue = Math.Exp(0.0 - u);
            double denominator = expValue + 1.0;
            return (float)(expValue / (denominator * denominator));
        }

        public float TanhHandler([In] double u)
        {
            return (float)Math.Tanh(u);
        }

        /// <summary>
        /// Derivative of tanh, 1 - tanh^2; u = 0 gives 1.
        /// </summary>
        public float DTanhHandler([In] double u)
        {
            double tanh = Math.Tanh(u);
            return (float)(1.0 - tanh * tanh);
        }

        /// <summary>
        /// Leaky rectifier: positive input passes unchanged, while zero and negative input are
        /// multiplied by slopeOfLeakyRel, so u = 3 gives 3 and u = -3 gives -0.03.
        /// </summary>
        public float RectifiedLinearHandler([In] double u)
        {
            double result;
            if (u > 0.0)
            {
                result = u;
            }
            else
            {
                result = u * slopeOfLeakyRel;
            }
            return (float)result;
        }

        /// <summary>
        /// Derivative of the leaky rectifier; at exactly u = 0 it returns 1 because of the &gt;=
        /// test, while the forward value there is 0.
        /// </summary>
        public float DRectifiedLinearHandler([In] double u)
        {
            double result;
            if (u >= 0.0)
            {
                result = 1.0;
            }
            else
            {
                result = slopeOfLeakyRel;
            }
            return (float)result;
        }

        /// <summary>
        /// For flat pixel indexes startIndex..endIndex in every channel, adds the bias to the
        /// pre-activation and applies OnIntermediateActivation. U keeps the value without bias, so
        /// the convolution back steps recompute u + b before taking the derivative.
        /// </summary>
        public void ConvolutionalActivationHandler([In] float[][] uChannelList, [In] float[][] bChannelList, [Out] float[][] zChannelList, [In] int startIndex, [In] int endIndex)
        {
            int channelCount = uChannelList.Length;
            if (isBiasPerPixel)
            {
                for (int index = startIndex; index <= endIndex; index++)
                {
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        zChannelList[channel][index] = OnIntermediateActivation.Invoke((double)uChannelList[channel][index] + (double)bChannelList[channel][index]);
                    }
                }
            }
            else
            {
                for (int index = startIndex; index <= endIndex; index++)
                {
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        zChannelList[channel][index] = OnIntermediateActivation.Invoke((double)uChannelList[channel][index] + (double)bChannelList[channel][0]);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the flat pixel range of channel 0 across tasks; every channel must have that same
        /// pixel count, since each task indexes all channels with one range.
        /// </summary>
        public void ConvolutionalActivation([In] float[][] uChannelList, [In] float[][] bChannelList, [Out] float[][] zChannelList)
        {
            int pixelCount = uChannelList[0].Length;
            if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
            {
                ConvolutionalActivationHandler(uChannelList, bChannelList, zChannelList, 0, pixelCount - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                    results[task] = OnConvolutionalActivation.BeginInvoke(uChannelList, bChannelList, zChannelList, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnConvolutionalActivation.EndInvoke(results[task]);
                }
            }
        }

        /// <summary>
        /// Runs one forward pass and leaves each layer's U and Z arrays filled for Train. Hidden
        /// layers 1 to Count-2 are computed by type from the layer just below. The last layer is
        /// always computed as fully connected with OnOutputActivation, then optionally replaced by
        /// softmax. At least two layers are needed, since the output step reads network_[1] even
        /// when no hidden layer runs.
        /// </summary>
        public void ForwardPropagationWithoutReturn([In] float[][] inputChannelList)
        {
            int inputChannelCount = inputChannelList.Length;
            NeuralLayer layer = (NeuralLayer)network_[0];
            for (int i = inputChannelCount; i > 0; i--)
            {
                // The input layer holds a reference to the caller's arrays, not a copy, and the
                // back step into the input reads them from there.
                layer.ZChannelList = inputChannelList;
            }
            int layerIndex;
            // After this loop layerIndex equals Count - 1, which the output step below relies on.
            for (layerIndex = 1; layerIndex < network_.Count - 1; layerIndex++)
            {
                layer = (NeuralLayer)network_[layerIndex];
                NeuralLayer preLayer = (NeuralLayer)network_[layerIndex - 1];
                int channelCount = layer.ChannelCount;
                Size pixelSize = layer.PixelSize;
                switch (layer.LayerType)
                {
                    case NeuralLayerType.convolution:
                        switch (preLayer.LayerType)
                        {
                            case NeuralLayerType.input:
                            case NeuralLayerType.convolution:
                            case NeuralLayerType.pooling:
                            case NeuralLayerType.normalization:
                                {
                                    // One output channel per weight window: every lower channel is
                                    // filtered with WChannelList[channel] into
                                    // UChannelList[channel]. This layer's pixel size is used for
                                    // both grids, so the lower layer must have the same size.
                                    for (int channel = 0; channel < channelCount; channel++)
                                    {
                                        SpaceFilter(pixelSize, preLayer.ZChannelList, layer.WChannelList[channel], layer.UChannelList[channel]);
                                    }
                                    // Bias and activation run only after every channel is
                                    // filtered, since each task reads all U channels.
                                    ConvolutionalActivation(layer.UChannelList, layer.BChannelList, layer.ZChannelList);
                                    break;
                                }
                        }
                        break;
                    case NeuralLayerType.pooling:
                        switch (preLayer.LayerType)
                        {
                            case NeuralLayerType.input:
                            case NeuralLayerType.convolution:
                            case NeuralLayerType.pooling:
                            case NeuralLayerType.normalization:
                                {
                                    Size uPixelSize = layer.PixelSize;
                                    Size zPixelSize = preLayer.PixelSize;
                                    // Pool writes this layer's UChannelList and max indexes; the
                                    // lower layer's size defines the input grid.
                                    Pool(layer.PoolingType, zPixelSize, layer.WSize, preLayer.ZChannelList, uPixelSize, layer.WIndexAtMaxChannelList, layer.UChannelList);
                                    break;
                                }
                        }
                        break;
                    case NeuralLayerType.normalization:
                        switch (preLayer.LayerType)
                        {
                            case NeuralLayerType.input:
                            case NeuralLayerType.convolution:
                            case NeuralLayerType.pooling:
                            case NeuralLayerType.normalization:
                                {
                                    Size normalizationPixelSize = layer.PixelSize;
                                    // Only the first weight window is used, and no bias or
                                    // activation is applied to normalization output.
                                    Normalize(layer.NormalizationType, normalizationPixelSize, layer.WChannelList[0], preLayer.ZChannelList, layer.UChannelList);
                                    break;
                                }
                        }
                        break;
                    case NeuralLayerType.fullyConnected:
                        {
                            switch (preLayer.LayerType)
                            {
                                case NeuralLayerType.input:
                                case NeuralLayerType.convolution:
                                case NeuralLayerType.pooling:
                                case NeuralLayerType.normalization:
                                    {
                                        // The lower layer is spatial, so its channels are read as
                                        // one flat vector. Input i comes from channel i /
                                        // pixelCount, pixel i % pixelCount; with 64 pixels, i =
                                        // 130 reads channel 2, pixel 2. The length of the weight
                                        // row sets how many inputs are read.
                                        float[][] zChannelList = preLayer.ZChannelList;
                                        int pixelCount = zChannelList[0].Length;
                                        float[] uList = layer.UChannelList[0];
                                        float[] zList = layer.ZChannelList[0];
                                        float[] bList = layer.BChannelList[0];
                                        int neuronCount = uList.Length;
                                        for (int neuron = 0; neuron < neuronCount; neuron++)
                                        {
                                            float[] wList = layer.WChannelList[neuron];
                                            double sum = 0.0;
                                            for (int i = 0; i < wList.Length; i++)
                                            {
                                                sum = zChannelList[i / pixelCount][i % pixelCount] * (double)wList[i] + sum;
                                            }
                                            // U stores the biased sum here, so fully connected
                                            // back steps take the derivative at U directly.
                                            sum = (double)bList[neuron] + sum;
                                            uList[neuron] = (float)sum;
                                            zList[neuron] = OnIntermediateActivation.Invoke(sum);
                                        }
                                        break;
                                    }
                                // Both layers are fully connected: each weight row is dotted with
                                // the lower layer's outputs over preCount inputs, so every row
                                // must be at least preCount long.
                                case NeuralLayerType.fullyConnected:
                                    {
                                        float[] preZList = preLayer.ZChannelList[0];
                                        int preCount = preZList.Length;
                                        float[] uList = layer.UChannelList[0];
                                        float[] zList = layer.ZChannelList[0];
                                        float[] bList = layer.BChannelList[0];
                                        int neuronCount = uList.Length;
                                        for (int neuron = 0; neuron < neuronCount; neuron++)
                                        {
                                            float[] wList = layer.WChannelList[neuron];
                                            double sum = 0.0;
                                            for (int i = 0; i < preCount; i++)
                                            {
                                                sum = (double)wList[i] * (double)preZList[i] + sum;
                                            }
                                            sum = (double)bList[neuron] + sum;
                                            uList[neuron] = (float)sum;
                                            zList[neuron] = OnIntermediateActivation.Invoke(sum);
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                }
            }
            // Output layer: the same two cases as the hidden fully connected layers, but using
            // OnOutputActivation, which UseRectifiedLinear does not change.
            NeuralLayer outputLayer = (NeuralLayer)network_[layerIndex];
            NeuralLayer lastLayer = (NeuralLayer)network_[layerIndex - 1];
            switch (lastLayer.LayerType)
            {
                case NeuralLayerType.input:
                case NeuralLayerType.convolution:
                case NeuralLayerType.pooling:
                case NeuralLayerType.normalization:
                    {
                        float[][] zChannelList = lastLayer.ZChannelList;
                        int pixelCount = zChannelList[0].Length;
                        float[] uList = outputLayer.UChannelList[0];
                        float[] zList = outputLayer.ZChannelList[0];
                        float[] bList = outputLayer.BChannelList[0];
                        int neuronCount = uList.Length;
                        for (int neuron = 0; neuron < neuronCount; neuron++)
                        {
                            float[] wList = outputLayer.WChannelList[neuron];
                            double sum = 0.0;
                            for (int i = 0; i < wList.Length; i++)
                            {
                                sum = zChannelList[i / pixelCount][i % pixelCount] * (double)wList[i] + sum;
                            }
                            sum = (double)bList[neuron] + sum;
                            uList[neuron] = (float)sum;
                            zList[neuron] = OnOutputActivation.Invoke(sum);
                        }
                        break;
                    }
                case NeuralLayerType.fullyConnected:
                    {
                        float[] preZList = lastLayer.ZChannelList[0];
                        int preCount = preZList.Length;
                        float[] uList = outputLayer.UChannelList[0];
                        float[] zList = outputLayer.ZChannelList[0];
                        float[] bList = outputLayer.BChannelList[0];
                        int neuronCount = uList.Length;
                        for (int neuron = 0; neuron < neuronCount; neuron++)
                        {
                            float[] wList = outputLayer.WChannelList[neuron];
                            double sum = 0.0;
                            for (int i = 0; i < preCount; i++)
                            {
                                sum = (double)wList[i] * (double)preZList[i] + sum;
                            }
                            sum = (double)bList[neuron] + sum;
                            uList[neuron] = (float)sum;
                            zList[neuron] = OnOutputActivation.Invoke(sum);
                        }
                        break;
                    }
            }
            // Softmax replaces the activated outputs with exp(u - max) / sum, computed from U.
            // Subtracting the largest U keeps Math.Exp from overflowing without changing the
            // result. For u = [1, 2]: max is 2, the terms are 0.368 and 1, the sum is 1.368, and
            // the outputs are 0.269 and 0.731. An output of length zero throws at uList[0].
            if (useSoftmax_)
            {
                float[] uList = outputLayer.UChannelList[0];
                float[] zList = outputLayer.ZChannelList[0];
                int count = uList.Length;
                float max = uList[0];
                for (int i = 1; i < count; i++)
                {
                    float value = uList[i];
                    if (value > max)
                    {
                        max = value;
                    }
                }
                double sum = 0.0;
                for (int i = 0; i < count; i++)
                {
                    sum = Math.Exp((double)uList[i] - max) + sum;
                }
                for (int i = 0; i < count; i++)
                {
                    zList[i] = (float)(Math.Exp((double)uList[i] - max) / sum);
                }
            }
        }

        /// <summary>
        /// Copies the layer references into network_, resets the learning rates, momentum and
        /// flags, clears the scratch buffer, draws fully connected weights and wires every
        /// delegate. Each fully connected weight comes from randomizer.NextValue(0.0, sigma), with
        /// sigma = wSigma * 5 / sqrt(row length); wSigma 0.01 with 100 inputs gives 0.005.
        /// Convolution windows and all biases keep whatever the supplied layers hold.
        /// </summary>
        public void Initialize([In] NeuralLayer[] network, [In] float wSigma, [In] GaussianRandom randomizer)
        {
            network_ = new ArrayList();
            for (int i = 0; i < network.Length; i++)
            {
                // The layer objects are shared with the caller, so training changes the caller's
                // layers.
                network_.Add(network[i]);
            }
            wSigma_ = wSigma;
            eta_ = 0.1f;
            relEta_ = 0.001f;
            innerEta_ = 0.1f;
            outputEta_ = 0.1f;
            mu_ = 0.7f;
            useRectifiedLinear_ = false;
            useSoftmax_ = false;
            useCrossEntropy_ = false;
            eChannelListD = null;
            for (int layerIndex = 1; layerIndex < network.Length; layerIndex++)
            {
                NeuralLayer layer = network[layerIndex];
                if (layer.LayerType == NeuralLayerType.fullyConnected)
                {
                    float[][] wChannelList = layer.WChannelList;
                    double scale = wSigma * 5.0;
                    for (int channel = 0; channel < wChannelList.Length; channel++)
                    {
                        float[] wList = wChannelList[channel];
                        double sigma = scale / Math.Sqrt(wList.Length);
                        for (int i = 0; i < wList.Length; i++)
                        {
                            wList[i] = (float)randomizer.NextValue(0.0, sigma);
                        }
                    }
                }
            }
            OnConvolutionalActivation = ConvolutionalActivationHandler;
            OnSpaceFilter = SpaceFilterHandler;
            OnPool = PoolHandler;
            OnNormalize = NormalizeHandler;
            OnNormalizeDivisively = NormalizeDivisivelyHandler;
            OnConvolutionBackPropagation = ConvolutionBackPropagationHandler;
            OnStoreEForBackPropagation = StoreEForBackPropagationHandler;
            OnStoreEForConvolutionBackPropagation = StoreEForConvolutionBackPropagationHandler;
            OnPoolingBackPropagation = PoolingBackPropagationHandler;
            OnNormalizationBackPropagation = NormalizationBackPropagationHandler;
            OnFcToFcBackPropagation = FcToFcBackPropagationHandler;
            OnFcToConvolutionBackPropagation = FcToConvolutionBackPropagationHandler;
            OnFcToInputBackPropagation = FcToInputBackPropagationHandler;
            // Sigmoid is the starting activation for hidden and output layers alike;
            // UseRectifiedLinear later swaps only the hidden pair.
            OnDefaultActivation = SigmoidHandler;
            ActivationEventHandler dDefaultActivation = DSigmoidHandler;
            OnDDefaultActivation = dDefaultActivation;
            ActivationEventHandler defaultActivationHandler = OnDefaultActivation;
            OnIntermediateActivation = defaultActivationHandler;
            OnDIntermediateActivation = dDefaultActivation;
            OnOutputActivation = defaultActivationHandler;
            OnDOutputActivation = dDefaultActivation;
        }

        /// <summary>
        /// Back step for output channels startIndex..endIndex of a convolution layer. For each
        /// channel it sums, over every output pixel and every lower channel, the lower value under
        /// each window cell times the pixel's error, giving one gradient per weight. It then
        /// updates the window with momentum. Unless the lower layer is the input, it adds weight
        /// times error into eChannelListD for every lower channel.
        /// </summary>
        public void ConvolutionBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            int channelCount = preLayer.ChannelCount;
            int wSize = layer.WSize;
            Size prePixelSize = preLayer.PixelSize;
            Size pixelSize = layer.PixelSize;
            float[][] eChannelList = layer.EChannelList;
            float[][] wChannelList = layer.WChannelList;
            float[][] dwChannelList = layer.DwChannelList;
            float[][] zChannelList = preLayer.ZChannelList;
            int preWidth = prePixelSize.Width;
            int preHeight = prePixelSize.Height;
            int width = pixelSize.Width;
            int height = pixelSize.Height;
            Range xRange = new Range(0, width - 1);
            Range preXRange = new Range(0, preWidth - 1);
            IntToIntMap xMap = new IntToIntMap(preXRange, xRange);
            Range yRange = new Range(0, height - 1);
            Range preYRange = new Range(0, preHeight - 1);
            IntToIntMap yMap = new IntToIntMap(preYRange, yRange);
            // gradient is local to this call, so each task has its own; it is cleared per channel
            // because one task can handle several channels.
            int wCount = wSize * wSize;
            double[] gradient = new double[wCount];
            int halfSize = wSize / 2;
            for (int channel = startIndex; channel <= endIndex; channel++)
            {
                float[] wList = wChannelList[channel];
                float[] dwList = dwChannelList[channel];
                float[] eList = eChannelList[channel];
                Array.Clear(gradient, 0, gradient.Length);
                for (int y = 0; y < height; y++)
                {
                    // Output coordinates are mapped to lower-grid centres the same way PoolHandler
                    // maps them.
                    int preY = yMap.ThickFToX(y);
                    int rowIndex = y * width;
                    for (int x = 0; x < width; x++)
                    {
                        int preX = xMap.ThickFToX(x);
                        double e = eList[rowIndex + x];
                        for (int preChannel = 0; preChannel < channelCount; preChannel++)
                        {
                            float[] zList = zChannelList[preChannel];
                            int wIndex = 0;
                            for (int wy = preY - halfSize; wy <= preY + halfSize; wy++)
                            {
                                int offset = Common.General.MirrorIndex(wy, preHeight) * preWidth;
                                for (int wx = preX - halfSize; wx <= preX + halfSize; wx++)
                                {
                                    int preIndex = Common.General.MirrorIndex(wx, preWidth) + offset;
                                    gradient[wIndex] = zList[preIndex] * e + gradient[wIndex];
                                    wIndex++;
                                }
                            }
                        }
                    }
                }
                // Momentum step: dw = dw * mu - eta * gradient, then w += dw. With dw 0.1, mu 0.7,
                // gradient 0.5 and eta 0.1, dw becomes 0.07 - 0.05 = 0.02.
                for (int i = 0; i < wCount; i++)
                {
                    dwList[i] = (float)((double)dwList[i] * (double)mu_ - gradient[i] * innerEta_);
                    wList[i] = (float)((double)dwList[i] + (double)wList[i]);
                }
                // Error for the lower layer is spread with the weights just updated, so this must
                // follow the update loop; the input layer receives no error.
                if (preLayer.LayerType != NeuralLayerType.input)
                {
                    // Tasks handle different output channels but add into the same lower-pixel
                    // entries, so the whole accumulation runs under the lock on the shared buffer,
                    // one task at a time.
                    lock (eChannelListD)
                    for (int y = 0; y < height; y++)
                    {
                        int preY = yMap.ThickFToX(y);
                        int rowIndex = y * width;
                        for (int x = 0; x < width; x++)
                        {
                            double e = eList[rowIndex + x];
                            int preX = xMap.ThickFToX(x);
                            int wIndex = 0;
                            for (int wy = preY - halfSize; wy <= preY + halfSize; wy++)
                            {
                                int offset = Common.General.MirrorIndex(wy, preHeight) * preWidth;
                                for (int wx = preX - halfSize; wx <= preX + halfSize; wx++)
                                {
                                    int preIndex = Common.General.MirrorIndex(wx, preWidth) + offset;
                                    for (int preChannel = 0; preChannel < channelCount; preChannel++)
                                    {
                                        double[] eListD = eChannelListD[preChannel];
                                        eListD[preIndex] = wList[wIndex] * e + eListD[preIndex];
                                    }
                                    wIndex++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the accumulated errors in eChannelListD into the lower layer's EChannelList for
        /// flat pixels startIndex..endIndex in every channel. When the lower layer is a
        /// convolution, the error is multiplied by the hidden activation derivative at u + b, and
        /// that pixel's bias takes a momentum step. For any other lower layer type the error is
        /// copied unchanged.
        /// </summary>
        public void StoreEForBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            int channelCount = preLayer.ChannelCount;
            float[][] uChannelList = preLayer.UChannelList;
            float[][] eChannelList = preLayer.EChannelList;
            float[][] bChannelList = preLayer.BChannelList;
            float[][] dbChannelList = preLayer.DbChannelList;
            for (int channel = 0; channel < channelCount; channel++)
            {
                float[] uList = uChannelList[channel];
                float[] eList = eChannelList[channel];
                float[] bList = null;
                float[] dbList = null;
                if (preLayer.LayerType == NeuralLayerType.convolution)
                {
                    bList = bChannelList[channel];
                    dbList = dbChannelList[channel];
                }
                double[] eListD = eChannelListD[channel];
                for (int index = startIndex; index <= endIndex; index++)
                {
                    // Reads the double-precision sum; rounding to float happens only when the
                    // final error is stored.
                    double delta = eListD[index];
                    if (preLayer.LayerType == NeuralLayerType.convolution)
                    {
                        double u = (double)uList[index] + (double)bList[index];
                        delta = (double)OnDIntermediateActivation.Invoke(u) * delta;
                        double change = (double)dbList[index] * (double)mu_ - (double)innerEta_ * delta;
                        dbList[index] = (float)change;
                        bList[index] = (float)((double)bList[index] + change);
                    }
                    eList[index] = (float)delta;
                }
            }
        }

        /// <summary>
        /// Variant for one shared bias per channel, kept in element 0, over channels
        /// startIndex..endIndex. Each pixel's error is scaled by the activation derivative at u +
        /// b[0]. The bias step then uses the mean of those errors: four pixels with errors 0.1,
        /// 0.2, 0.3 and 0.4 give 0.25.
        /// </summary>
        public void StoreEForConvolutionBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            float[][] uChannelList = preLayer.UChannelList;
            float[][] eChannelList = preLayer.EChannelList;
            float[][] bChannelList = preLayer.BChannelList;
            float[][] dbChannelList = preLayer.DbChannelList;
            int pixelCount = uChannelList[0].Length;
            for (int channel = startIndex; channel <= endIndex; channel++)
            {
                float[] uList = uChannelList[channel];
                float[] eList = eChannelList[channel];
                float[] bList = bChannelList[channel];
                float[] dbList = dbChannelList[channel];
                double[] eListD = eChannelListD[channel];
                double sum = 0.0;
                for (int index = 0; index < pixelCount; index++)
                {
                    double delta = eListD[index];
                    double u = (double)uList[index] + (double)bList[0];
                    delta = (double)OnDIntermediateActivation.Invoke(u) * delta;
                    eList[index] = (float)delta;
                    sum = delta + sum;
                }
                // Dividing by pixelCount turns the summed error into a mean, so the bias step does
                // not grow with the size of the map.
                double change = (double)dbList[0] * (double)mu_ - (double)innerEta_ * sum / pixelCount;
                dbList[0] = (float)change;
                bList[0] = (float)((double)bList[0] + change);
            }
        }

        /// <summary>
        /// Routes each pooled pixel's error back to the lower grid for channels
        /// startIndex..endIndex. Max pooling adds the whole error to the input position recorded
        /// during the forward pass. Other types split it evenly over the window: wSize 2 gives area
        /// 4, so an error of 0.8 adds 0.2 to each cell. Tasks own disjoint channels, each with its
        /// own buffer array, so no lock is taken.
        /// </summary>
        public void PoolingBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            NeuralPoolingType poolingType = layer.PoolingType;
            int wSize = layer.WSize;
            Size prePixelSize = preLayer.PixelSize;
            Size pixelSize = layer.PixelSize;
            float[][] eChannelList = layer.EChannelList;
            int[][] wIndexAtMaxChannelList = layer.WIndexAtMaxChannelList;
            int preWidth = prePixelSize.Width;
            int preHeight = prePixelSize.Height;
            int width = pixelSize.Width;
            int height = pixelSize.Height;
            Range xRange = new Range(0, width - 1);
            Range preXRange = new Range(0, preWidth - 1);
            IntToIntMap xMap = new IntToIntMap(preXRange, xRange);
            Range yRange = new Range(0, height - 1);
            Range preYRange = new Range(0, preHeight - 1);
            IntToIntMap yMap = new IntToIntMap(preYRange, yRange);
            int area = wSize * wSize;
            int halfSize = wSize / 2;
            for (int y = 0; y < height; y++)
            {
                int preY = yMap.ThickFToX(y);
                int rowIndex = y * width;
                for (int x = 0; x < width; x++)
                {
                    int index = rowIndex + x;
                    int preX = xMap.ThickFToX(x);
                    for (int channel = startIndex; channel <= endIndex; channel++)
                    {
                        double[] eListD = eChannelListD[channel];
                        double e = eChannelList[channel][index];
                        if (poolingType == NeuralPoolingType.max)
                        {
                            int indexAtMax = wIndexAtMaxChannelList[channel][index];
                            // Relies on the index stored by the last forward pass, so this must
                            // follow a forward pass on the same input, as Train arranges.
                            eListD[indexAtMax] = eListD[indexAtMax] + e;
                        }
                        else
                        {
                            e /= area;
                            int top = preY - halfSize;
                            int bottom = top + wSize;
                            int left = preX - halfSize;
                            int right = left + wSize;
                            for (int wy = top; wy < bottom; wy++)
                            {
                                int offset = Common.General.MirrorIndex(wy, preHeight) * preWidth;
                                for (int wx = left; wx < right; wx++)
                                {
                                    int preIndex = Common.General.MirrorIndex(wx, preWidth) + offset;
                                    eListD[preIndex] = eListD[preIndex] + e;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes this normalization layer's error to the lower layer pixel by pixel, for pixels
        /// startIndex..endIndex in every channel; the normalization itself adds no factor. When the
        /// lower layer is a convolution, the error is first multiplied by the activation derivative
        /// at u + b, and the per-pixel bias takes a momentum step. Both layers must have the same
        /// pixel count.
        /// </summary>
        public void NormalizationBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            float[][] layerEChannelList = layer.EChannelList;
            float[][] uChannelList = preLayer.UChannelList;
            float[][] eChannelList = preLayer.EChannelList;
            float[][] bChannelList = preLayer.BChannelList;
            float[][] dbChannelList = preLayer.DbChannelList;
            int channelCount = uChannelList.Length;
            for (int channel = 0; channel < channelCount; channel++)
            {
                float[] layerEList = layerEChannelList[channel];
                float[] uList = uChannelList[channel];
                float[] eList = eChannelList[channel];
                float[] bList = null;
                float[] dbList = null;
                if (preLayer.LayerType == NeuralLayerType.convolution)
                {
                    bList = bChannelList[channel];
                    dbList = dbChannelList[channel];
                }
                for (int index = startIndex; index <= endIndex; index++)
                {
                    double u = uList[index];
                    double delta = layerEList[index];
                    if (preLayer.LayerType == NeuralLayerType.convolution)
                    {
                        delta = (double)OnDIntermediateActivation.Invoke(u + (double)bList[index]) * delta;
                        double change = (double)dbList[index] * (double)mu_ - (double)innerEta_ * delta;
                        dbList[index] = (float)change;
                        bList[index] = (float)((double)bList[index] + change);
                    }
                    eList[index] = (float)delta;
                }
            }
        }

        /// <summary>
        /// Handles lower neurons startIndex..endIndex between two fully connected layers. At each
        /// lower position, every upper neuron's weight is stepped using its error times the lower
        /// output z, and the updated weight times the upper error is summed. That sum times the
        /// hidden derivative at the lower U becomes the lower error, and the lower bias is stepped.
        /// Each task writes only its own weight columns and lower entries.
        /// </summary>
        public void FcToFcBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            float[][] wChannelList = layer.WChannelList;
            float[][] dwChannelList = layer.DwChannelList;
            // WChannelList[n] is the weight row of upper neuron n, indexed by lower position; all
            // upper errors come from channel 0.
            float[] eList = layer.EChannelList[0];
            float[] preZList = preLayer.ZChannelList[0];
            float[] preUList = preLayer.UChannelList[0];
            float[] preEList = preLayer.EChannelList[0];
            float[] preBList = preLayer.BChannelList[0];
            float[] preDbList = preLayer.DbChannelList[0];
            for (int index = startIndex; index <= endIndex; index++)
            {
                double z = preZList[index];
                double sum = 0.0;
                for (int neuron = 0; neuron < wChannelList.Length; neuron++)
                {
                    float[] wList = wChannelList[neuron];
                    float[] dwList = dwChannelList[neuron];
                    double wChange = (double)dwList[index] * (double)mu_ - (double)eList[neuron] * (double)innerEta_ * z;
                    dwList[index] = (float)wChange;
                    wList[index] = (float)((double)wList[index] + wChange);
                    // The sum uses each weight after its update, so swapping these lines would
                    // change the propagated error.
                    sum = (double)wList[index] * (double)eList[neuron] + sum;
                }
                double u = preUList[index];
                sum = (double)OnDIntermediateActivation.Invoke(u) * sum;
                preEList[index] = (float)sum;
                double bChange = (double)preDbList[index] * (double)mu_ - (double)innerEta_ * sum;
                preDbList[index] = (float)bChange;
                preBList[index] = (float)((double)preBList[index] + bChange);
            }
        }

        /// <summary>
        /// Same step as FcToFcBackPropagationHandler for a spatial lower layer, with
        /// startIndex..endIndex counting pixels within each channel. Only a convolution layer below
        /// gets the derivative factor and a bias step. For a pooling or normalization layer, the
        /// raw weighted sum becomes its error.
        /// </summary>
        public void FcToConvolutionBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            float[][] wChannelList = layer.WChannelList;
            float[][] dwChannelList = layer.DwChannelList;
            float[] eList = layer.EChannelList[0];
            float[][] zChannelList = preLayer.ZChannelList;
            float[][] uChannelList = preLayer.UChannelList;
            float[][] preEChannelList = preLayer.EChannelList;
            float[][] bChannelList = preLayer.BChannelList;
            float[][] dbChannelList = preLayer.DbChannelList;
            int channelCount = zChannelList.Length;
            int pixelCount = zChannelList[0].Length;
            int channelOffset = 0;
            for (int channel = 0; channel < channelCount; channel++)
            {
                float[] zList = zChannelList[channel];
                float[] uList = uChannelList[channel];
                float[] preEList = preEChannelList[channel];
                float[] bList = null;
                float[] dbList = null;
                if (preLayer.LayerType == NeuralLayerType.convolution)
                {
                    bList = bChannelList[channel];
                    dbList = dbChannelList[channel];
                }
                for (int index = startIndex; index <= endIndex; index++)
                {
                    // Matches the flat order of the forward pass: with 64 pixels, channel 2, pixel
                    // 2 is weight 130.
                    int wIndex = channelOffset + index;
                    double z = zList[index];
                    double sum = 0.0;
                    for (int neuron = 0; neuron < wChannelList.Length; neuron++)
                    {
                        float[] wList = wChannelList[neuron];
                        float[] dwList = dwChannelList[neuron];
                        double wChange = (double)dwList[wIndex] * (double)mu_ - (double)eList[neuron] * (double)innerEta_ * z;
                        dwList[wIndex] = (float)wChange;
                        wList[wIndex] = (float)((double)wList[wIndex] + wChange);
                        sum = (double)wList[wIndex] * (double)eList[neuron] + sum;
                    }
                    if (preLayer.LayerType == NeuralLayerType.convolution)
                    {
                        double u = uList[index];
                        sum = (double)OnDIntermediateActivation.Invoke(u) * sum;
                        double bChange = (double)dbList[index] * (double)mu_ - (double)innerEta_ * sum;
                        dbList[index] = (float)bChange;
                        bList[index] = (float)((double)bList[index] + bChange);
                    }
                    preEList[index] = (float)sum;
                }
                // Moves to the next channel's block of weight positions.
                channelOffset += pixelCount;
            }
        }

        /// <summary>
        /// Updates only the weights fed from the input layer, using the same flat indexing and
        /// momentum step; no error is produced, since nothing lies below the input.
        /// </summary>
        public void FcToInputBackPropagationHandler([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer, [In] int startIndex, [In] int endIndex)
        {
            float[][] wChannelList = layer.WChannelList;
            float[][] dwChannelList = layer.DwChannelList;
            float[] eList = layer.EChannelList[0];
            float[][] zChannelList = preLayer.ZChannelList;
            int channelCount = zChannelList.Length;
            int pixelCount = zChannelList[0].Length;
            int channelOffset = 0;
            for (int channel = 0; channel < channelCount; channel++)
            {
                float[] zList = zChannelList[channel];
                for (int index = startIndex; index <= endIndex; index++)
                {
                    int wIndex = channelOffset + index;
                    double z = zList[index];
                    for (int neuron = 0; neuron < wChannelList.Length; neuron++)
                    {
                        float[] wList = wChannelList[neuron];
                        float[] dwList = dwChannelList[neuron];
                        double wChange = (double)dwList[wIndex] * (double)mu_ - (double)eList[neuron] * (double)innerEta_ * z;
                        dwList[wIndex] = (float)wChange;
                        wList[wIndex] = (float)((double)wList[wIndex] + wChange);
                    }
                }
                channelOffset += pixelCount;
            }
        }

        /// <summary>
        /// Full back step through a convolution layer. It allocates a zeroed buffer sized like the
        /// lower layer's errors, then runs the weight update and error spread over output channels.
        /// It then converts the buffer into lower-layer errors with a store step. When the lower
        /// layer is the input, only the weights change and no buffer is made.
        /// </summary>
        public void ConvolutionBackPropagation([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer)
        {
            int channelCount = layer.ChannelCount;
            int preChannelCount = preLayer.ChannelCount;
            float[][] preEChannelList = preLayer.EChannelList;
            if (preLayer.LayerType != NeuralLayerType.input)
            {
                eChannelListD = new double[preChannelCount][];
                for (int channel = 0; channel < preChannelCount; channel++)
                {
                    eChannelListD[channel] = new double[preEChannelList[channel].Length];
                    double[] eListD = eChannelListD[channel];
                    Array.Clear(eListD, 0, eListD.Length);
                }
            }
            // Work is split by this layer's output channels, not by the lower layer's channel
            // count.
            if (Common.General.CheckSingleTask(parallelTaskCount, channelCount))
            {
                ConvolutionBackPropagationHandler(preLayer, layer, 0, channelCount - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, channelCount, task, out taskStart);
                    results[task] = OnConvolutionBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnConvolutionBackPropagation.EndInvoke(results[task]);
                }
            }
            if (preLayer.LayerType != NeuralLayerType.input)
            {
                // With isBiasPerPixel fixed at true this condition is false, so the per-pixel
                // store below runs.
                if (!isBiasPerPixel && preLayer.LayerType == NeuralLayerType.convolution)
                {
                    if (Common.General.CheckSingleTask(parallelTaskCount, preChannelCount))
                    {
                        StoreEForConvolutionBackPropagationHandler(preLayer, layer, 0, preChannelCount - 1);
                    }
                    else
                    {
                        IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                        for (int task = 0; task < parallelTaskCount; task++)
                        {
                            int taskStart = 0;
                            int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, preChannelCount, task, out taskStart);
                            results[task] = OnStoreEForConvolutionBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                        }
                        for (int task = 0; task < parallelTaskCount; task++)
                        {
                            OnStoreEForConvolutionBackPropagation.EndInvoke(results[task]);
                        }
                    }
                }
                else
                {
                    // The store step is split by flat pixel index, so each task covers its pixel
                    // range across every lower channel.
                    int pixelCount = preEChannelList[0].Length;
                    if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
                    {
                        StoreEForBackPropagationHandler(preLayer, layer, 0, pixelCount - 1);
                    }
                    else
                    {
                        IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                        for (int task = 0; task < parallelTaskCount; task++)
                        {
                            int taskStart = 0;
                            int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                            results[task] = OnStoreEForBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                        }
                        for (int task = 0; task < parallelTaskCount; task++)
                        {
                            OnStoreEForBackPropagation.EndInvoke(results[task]);
                        }
                    }
                }
                // Dropping the buffer and forcing a collection frees the per-step allocation; the
                // next back step allocates a fresh buffer.
                eChannelListD = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Back step through a pooling layer. It allocates a zeroed buffer per lower channel and
        /// lets the workers route errors into it by channel. It then runs the store step, so a
        /// convolution layer below also gets its activation derivative and bias update.
        /// LayerBackPropagation never calls this with the input below, so the buffer is always
        /// built.
        /// </summary>
        public void PoolingBackPropagation([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer)
        {
            int channelCount = preLayer.ChannelCount;
            float[][] eChannelList = preLayer.EChannelList;
            eChannelListD = new double[channelCount][];
            for (int channel = 0; channel < channelCount; channel++)
            {
                eChannelListD[channel] = new double[eChannelList[channel].Length];
                double[] eListD = eChannelListD[channel];
                Array.Clear(eListD, 0, eListD.Length);
            }
            if (Common.General.CheckSingleTask(parallelTaskCount, channelCount))
            {
                PoolingBackPropagationHandler(preLayer, layer, 0, channelCount - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, channelCount, task, out taskStart);
                    results[task] = OnPoolingBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnPoolingBackPropagation.EndInvoke(results[task]);
                }
            }
            if (!isBiasPerPixel && preLayer.LayerType == NeuralLayerType.convolution)
            {
                if (Common.General.CheckSingleTask(parallelTaskCount, channelCount))
                {
                    StoreEForConvolutionBackPropagationHandler(preLayer, layer, 0, channelCount - 1);
                }
                else
                {
                    IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        int taskStart = 0;
                        int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, channelCount, task, out taskStart);
                        results[task] = OnStoreEForConvolutionBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                    }
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        OnStoreEForConvolutionBackPropagation.EndInvoke(results[task]);
                    }
                }
            }
            else
            {
                // Pixel count of lower channel 0 sets the split, so every lower channel must have
                // that length.
                int pixelCount = eChannelList[0].Length;
                if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
                {
                    StoreEForBackPropagationHandler(preLayer, layer, 0, pixelCount - 1);
                }
                else
                {
                    IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        int taskStart = 0;
                        int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                        results[task] = OnStoreEForBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                    }
                    for (int task = 0; task < parallelTaskCount; task++)
                    {
                        OnStoreEForBackPropagation.EndInvoke(results[task]);
                    }
                }
            }
            eChannelListD = null;
            GC.Collect();
        }

        /// <summary>
        /// Splits the lower layer's channel-0 pixel count across tasks. No scratch buffer is
        /// needed, because each lower pixel takes its error from exactly one upper pixel.
        /// </summary>
        public void NormalizationBackPropagation([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer)
        {
            int pixelCount = preLayer.UChannelList[0].Length;
            if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
            {
                NormalizationBackPropagationHandler(preLayer, layer, 0, pixelCount - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    int taskStart = 0;
                    int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                    results[task] = OnNormalizationBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                }
                for (int task = 0; task < parallelTaskCount; task++)
                {
                    OnNormalizationBackPropagation.EndInvoke(results[task]);
                }
            }
        }

        /// <summary>
        /// Chooses the worker by the lower layer's type. Every branch splits the lower layer's
        /// per-channel element count across tasks, so for spatial layers one task covers the same
        /// pixel range in all channels.
        /// </summary>
        public void FullConnectedBackPropagation([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer)
        {
            switch (preLayer.LayerType)
            {
                case NeuralLayerType.input:
                    {
                        int pixelCount = preLayer.ZChannelList[0].Length;
                        if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
                        {
                            FcToInputBackPropagationHandler(preLayer, layer, 0, pixelCount - 1);
                        }
                        else
                        {
                            IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                int taskStart = 0;
                                int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                                results[task] = OnFcToInputBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                            }
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                OnFcToInputBackPropagation.EndInvoke(results[task]);
                            }
                        }
                        break;
                    }
                case NeuralLayerType.convolution:
                case NeuralLayerType.pooling:
                case NeuralLayerType.normalization:
                    {
                        int pixelCount = preLayer.ZChannelList[0].Length;
                        if (Common.General.CheckSingleTask(parallelTaskCount, pixelCount))
                        {
                            FcToConvolutionBackPropagationHandler(preLayer, layer, 0, pixelCount - 1);
                        }
                        else
                        {
                            IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                int taskStart = 0;
                                int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, pixelCount, task, out taskStart);
                                results[task] = OnFcToConvolutionBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                            }
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                OnFcToConvolutionBackPropagation.EndInvoke(results[task]);
                            }
                        }
                        break;
                    }
                case NeuralLayerType.fullyConnected:
                    {
                        int neuronCount = preLayer.ZChannelList[0].Length;
                        if (Common.General.CheckSingleTask(parallelTaskCount, neuronCount))
                        {
                            FcToFcBackPropagationHandler(preLayer, layer, 0, neuronCount - 1);
                        }
                        else
                        {
                            IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                int taskStart = 0;
                                int taskEnd = Common.General.CalcParallelTaskIndex(parallelTaskCount, neuronCount, task, out taskStart);
                                results[task] = OnFcToFcBackPropagation.BeginInvoke(preLayer, layer, taskStart, taskEnd, null, null);
                            }
                            for (int task = 0; task < parallelTaskCount; task++)
                            {
                                OnFcToFcBackPropagation.EndInvoke(results[task]);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Dispatches one back step by the upper layer's type. A pooling or normalization layer
        /// directly above the input is skipped, while a convolution or fully connected layer there
        /// still updates its weights.
        /// </summary>
        public void LayerBackPropagation([In][Out] NeuralLayer preLayer, [In][Out] NeuralLayer layer)
        {
            switch (layer.LayerType)
            {
                case NeuralLayerType.convolution:
                    switch (preLayer.LayerType)
                    {
                        case NeuralLayerType.input:
                        case NeuralLayerType.convolution:
                        case NeuralLayerType.pooling:
                        case NeuralLayerType.normalization:
                            {
                                ConvolutionBackPropagation(preLayer, layer);
                                break;
                            }
                    }
                    break;
                case NeuralLayerType.pooling:
                    switch (preLayer.LayerType)
                    {
                        case NeuralLayerType.convolution:
                        case NeuralLayerType.pooling:
                        case NeuralLayerType.normalization:
                            {
                                PoolingBackPropagation(preLayer, layer);
                                break;
                            }
                    }
                    break;
                case NeuralLayerType.normalization:
                    switch (preLayer.LayerType)
                    {
                        case NeuralLayerType.convolution:
                        case NeuralLayerType.pooling:
                        case NeuralLayerType.normalization:
                            {
                                NormalizationBackPropagation(preLayer, layer);
                                break;
                            }
                    }
                    break;
                case NeuralLayerType.fullyConnected:
                    FullConnectedBackPropagation(preLayer, layer);
                    break;
            }
        }

        /// <summary>
        /// Seeds the Gaussian generator that Initialize uses for the fully connected weights.
        /// </summary>
        public ConvolutionalNeuralNetwork([In] NeuralLayer[] network, [In] float wSigma, [In] int seedOfRandomNumber)
        {
            GaussianRandom gaussianRandom = new GaussianRandom(seedOfRandomNumber);
            Initialize(network, wSigma, gaussianRandom);
        }

        /// <summary>
        /// Uses a GaussianRandom built without a seed.
        /// </summary>
        public ConvolutionalNeuralNetwork([In] NeuralLayer[] network, [In] float wSigma)
        {
            GaussianRandom gaussianRandom = new GaussianRandom();
            Initialize(network, wSigma, gaussianRandom);
        }

        /// <summary>
        /// Returns a new array on each call but the same layer objects, so edits to a returned
        /// layer affect this network.
        /// </summary>
        public NeuralLayer[] Network
        {
            get
            {
                NeuralLayer[] layers = new NeuralLayer[network_.Count];
                for (int i = 0; i < layers.Length; i++)
                {
                    layers[i] = (NeuralLayer)network_[i];
                }
                return layers;
            }
        }

        public float WSigma
        {
            get
            {
                return wSigma_;
            }
        }

        /// <summary>
        /// Setting Eta changes the hidden step size only while sigmoid activation is in use; the
        /// output bias step is not affected.
        /// </summary>
        public float Eta
        {
            get
            {
                return eta_;
            }
            [param: In]
            set
            {
                eta_ = value;
                if (!useRectifiedLinear_)
                {
                    innerEta_ = value;
                }
            }
        }

        /// <summary>
        /// Affects innerEta_ at once only while the rectifier is on; otherwise the value is stored
        /// and applied when UseRectifiedLinear is switched on.
        /// </summary>
        public float RelEta
        {
            get
            {
                return relEta_;
            }
            [param: In]
            set
            {
                relEta_ = value;
                if (useRectifiedLinear_)
                {
                    innerEta_ = value;
                }
            }
        }

        public float Mu
        {
            get
            {
                return mu_;
            }
            [param: In]
            set
            {
                mu_ = value;
            }
        }

        /// <summary>
        /// Switches the hidden activation pair and the hidden step size together. On gives the
        /// leaky rectifier with relEta_; off restores the default pair with eta_. The output
        /// activation never changes here. Toggling between a forward pass and its back step would
        /// take derivatives of a function other than the one used going forward.
        /// </summary>
        public bool UseRectifiedLinear
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return useRectifiedLinear_;
            }
            [param: In]
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                useRectifiedLinear_ = value;
                if (value)
                {
                    OnIntermediateActivation = RectifiedLinearHandler;
                    OnDIntermediateActivation = DRectifiedLinearHandler;
                    innerEta_ = relEta_;
                }
                else
                {
                    OnIntermediateActivation = OnDefaultActivation;
                    OnDIntermediateActivation = OnDDefaultActivation;
                    innerEta_ = eta_;
                }
            }
        }

        /// <summary>
        /// Read by the forward pass, which then overwrites the output Z with softmax, and by Train,
        /// which then uses z - t as the output error without the activation derivative.
        /// </summary>
        public bool UseSoftmax
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return useSoftmax_;
            }
            [param: In]
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                useSoftmax_ = value;
            }
        }

        /// <summary>
        /// Changes only which loss Train returns; the errors and updates are computed the same way
        /// either way.
        /// </summary>
        public bool UseCrossEntropy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return useCrossEntropy_;
            }
            [param: In]
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                useCrossEntropy_ = value;
            }
        }

        /// <summary>
        /// Returns the output layer's own Z array, not a copy, so the next pass or training step
        /// overwrites the values the caller holds.
        /// </summary>
        public float[] ForwardPropagation([In] float[][] inputChannelList)
        {
            ForwardPropagationWithoutReturn(inputChannelList);
            NeuralLayer outputLayer = (NeuralLayer)network_[network_.Count - 1];
            return outputLayer.ZChannelList[0];
        }

        /// <summary>
        /// One training step on a single example. It runs a forward pass, computes the output error
        /// and updates the output bias, then runs back steps from the output layer down to layer 1.
        /// teacher must be at least as long as the output. It returns half the summed squared
        /// error, or the cross entropy -sum t * ln z when UseCrossEntropy is on, both measured
        /// before any update.
        /// </summary>
        public double Train([In] float[][] inputChannelList, [In] float[] teacher)
        {
            ForwardPropagationWithoutReturn(inputChannelList);
            int layerIndex = network_.Count - 1;
            NeuralLayer outputLayer = (NeuralLayer)network_[layerIndex];
            float[] zList = outputLayer.ZChannelList[0];
            float[] uList = outputLayer.UChannelList[0];
            float[] eList = outputLayer.EChannelList[0];
            float[] bList = outputLayer.BChannelList[0];
            float[] dbList = outputLayer.DbChannelList[0];
            double squaredErrorSum = 0.0;
            double crossEntropy = 0.0;
            for (int index = 0; index < zList.Length; index++)
            {
                double z = zList[index];
                double u = uList[index];
                // Example: outputs 0.8 and 0.3 against targets 1 and 0 give errors -0.2 and 0.3, a
                // squared sum of 0.13 and a returned loss of 0.065.
                double e = z - (double)teacher[index];
                squaredErrorSum = e * e + squaredErrorSum;
                if (useCrossEntropy_)
                {
                    // An output of exactly 0 with a nonzero target makes Math.Log return negative
                    // infinity, so the loss becomes infinite.
                    crossEntropy = crossEntropy - Math.Log(z) * (double)teacher[index];
                }
                if (!useSoftmax_)
                {
                    // Without softmax the error is scaled by the output derivative at U; with
                    // softmax it stays z - t.
                    e = (double)OnDOutputActivation.Invoke(u) * e;
                }
                eList[index] = (float)e;
                // The output bias uses outputEta_. The output weights are updated in the back
                // steps below by the fully connected worker for the last layer, which uses
                // innerEta_.
                double change = (double)dbList[index] * (double)mu_ - (double)outputEta_ * e;
                dbList[index] = (float)change;
                bList[index] = (float)((double)bList[index] + change);
            }
            double halfSquaredError = squaredErrorSum * 0.5;
            // Walks down to layerIndex 1, so the last call pairs layer 1 with the input. The
            // errors each step stores are what the next lower step reads.
            while (layerIndex >= 1)
            {
                NeuralLayer layer = (NeuralLayer)network_[layerIndex];
                int preLayerIndex = layerIndex - 1;
                NeuralLayer preLayer = (NeuralLayer)network_[preLayerIndex];
                LayerBackPropagation(preLayer, layer);
                layerIndex = preLayerIndex;
            }
            if (useCrossEntropy_)
            {
                return crossEntropy;
            }
            return halfSquaredError;
        }

        /// <summary>
        /// Half the summed squared difference, the same measure Train returns without cross
        /// entropy; teacher must be at least as long as output.
        /// </summary>
        public static double E([In] float[] output, [In] float[] teacher)
        {
            double sum = 0.0;
            int count = output.Length;
            for (int index = 0; index < count; index++)
            {
                double difference = (double)output[index] - (double)teacher[index];
                sum = difference * difference + sum;
            }
            return sum * 0.5;
        }

        /// <summary>
        /// The appended layer becomes the output for the forward pass, and no weights are drawn for
        /// it here, unlike layers passed to Initialize.
        /// </summary>
        public void AddLayer([In] NeuralLayer layer)
        {
            network_.Add(layer);
        }

        /// <summary>
        /// Shifts later layers up by one; the inserted layer keeps its own weights.
        /// </summary>
        public void InsertLayer([In] int layerIndex, [In] NeuralLayer layer)
        {
            network_.Insert(layerIndex, layer);
        }

        /// <summary>
        /// Removing index 0 makes the next layer receive the input arrays on the next forward pass.
        /// </summary>
        public void RemoveLayer([In] int layerIndex)
        {
            network_.RemoveAt(layerIndex);
        }
    }
}
