/*
 * Implements a fully connected feed-forward network trained one sample at a time by gradient
 * descent with momentum. Initialize builds `network` as an array of layers and wires the
 * activation and propagation delegates. Each unit holds its incoming weights, bias, pre-activation
 * U, output Z, error term E and previous weight and bias steps. ForwordPropagtion and Train both
 * start with ForwordPropagtionWithoutReturn, which fills U and Z layer by layer from the input
 * upward. Train then sets the output layer's E and walks back down; at each step
 * BackPropagationHandler updates the upper layer's weights and the lower layer's E and bias. Train
 * depends on Z and U having just been stored by the forward pass for the same input, since all of
 * this state lives in the shared units.
 */
using System;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    public class NeuralNetwork
    {
        #region Default
        /// <summary>
        /// Starting values copied into the fields by Initialize: both learning rates are 0.7,
        /// momentum is 0.5, and rectified linear, softmax and cross-entropy are all off.
        /// </summary>
        private abstract class Default
        {
            public const double eta = 0.7;

            public const double relEta = 0.7;

            public const double mu = 0.5;

            public const bool useRectifiedLinear = false;

            public const bool useSoftmax = false;

            public const bool useCrossEntropy = false;
        }
        #endregion

        #region Logic
        /// <summary>
        /// Handles units startIndex..endIndex inclusive. For each unit it computes U = B + sum of
        /// preLayer[j].Z * W[j] and Z = OnIntermediateActivation(U). Each unit writes only its own
        /// U and Z and only reads preLayer, so separate index ranges touch separate units.
        /// </summary>
        private void ForwardPropagationHandler([In] NeuralUnit[] preLayer, [In, Out] NeuralUnit[] layer, [In] int startIndex, [In] int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                var wList = layer[i].WList;
                var u = default(double);
                for (int j = 0; j < wList.Length; j++)
                {
                    u = preLayer[j].Z * wList[j] + u;
                }

                u = layer[i].B + u;
                layer[i].U = u;

                layer[i].Z = OnIntermediateActivation(u);
            }
        }

        /// <summary>
        /// Handles lower-layer units i in startIndex..endIndex. For each upper unit j, the new step
        /// is Dw = mu * oldDw - innerEta * E_j * Z_i, and it is added to weight W_j[i]. For
        /// example, mu 0.5, oldDw 0.02, innerEta 0.7, E_j 0.1 and Z_i 0.5 give 0.01 - 0.035 =
        /// -0.025. The sum of E_j * W_j[i] is taken with the already updated weight and becomes
        /// unit i's error before the activation derivative is applied. Only column i of each upper
        /// unit's lists is written.
        /// </summary>
        private void BackPropagationHandler([In] NeuralUnit[] preLayer, [In, Out] NeuralUnit[] layer, [In] int startIndex, [In] int endIndex)
        {
            var inputLayer = network[0];
            for (int i = startIndex; i <= endIndex; i++)
            {
                var z = preLayer[i].Z;
                var u = preLayer[i].U;
                var e = default(double);
                for (int j = 0; j < layer.Length; j++)
                {
                    var dw = layer[j].DwList[i];
                    var deltaDw = mu_ * dw;
                    var deltaE = layer[j].E * innerEta_ * z;
                    var Dw = deltaDw - deltaE;
                    layer[j].DwList[i] = Dw;

                    layer[j].WList[i] += layer[j].DwList[i];

                    e = layer[j].E * layer[j].WList[i] + e;
                }

                // The input layer, matched by reference, has no error term or bias to learn, so
                // only hidden layers get E and a momentum bias step here.
                if (preLayer != inputLayer)
                {
                    e = OnDIntermediateActivation(u) * e;
                    preLayer[i].E = e;

                    // The bias step follows the same rule as the weights: Db = mu * oldDb -
                    // innerEta * E.
                    var deltaDwb = preLayer[i].Db * mu_;
                    var deltaEb = innerEta_ * e;
                    var Db = deltaDwb - deltaEb;
                    preLayer[i].Db = Db;
                    preLayer[i].B = preLayer[i].B + preLayer[i].Db;
                }
            }
        }

        /// <summary>
        /// Builds the layers from the length list. The units of layer 0 are left at their array
        /// default and get no weights; every other unit gets one weight per unit of the layer
        /// below. It then resets the rates and flags to the Default values and points every
        /// activation slot at the sigmoid.
        /// </summary>
        private void Initialize([In] int[] layerLengthLis, [In] double wSigma, [In] GaussianRandom randomizer)
        {
            int i, j;
            NeuralUnit[] newLayer;
            NeuralUnit[] preLayer;
            int k;
            double[] WList;
            double n;
            network = new NeuralUnit[layerLengthLis.Length][];
            for (i = 0; i < network.Length; i++)
            {
                newLayer = new NeuralUnit[layerLengthLis[i]];
                if (i > 0)
                {
                    preLayer = network[i - 1];
                    // The spread passed to the randomizer shrinks with fan-in. For example, wSigma
                    // 0.2 with 100 units below gives 0.2 * 5 / 10 = 0.1.
                    n = wSigma * 5 / Math.Sqrt(preLayer.Length);
                    for (j = 0; j < newLayer.Length; j++)
                    {
                        newLayer[j] = new NeuralUnit(preLayer.Length);
                        WList = newLayer[j].WList;
                        for (k = 0; k < WList.Length; k++)
                        {
                            WList[k] = randomizer.NextValue(0, n);
                        }
                    }
                }

                network[i] = newLayer;
            }

            wSigma_ = wSigma;

            eta_ = Default.eta;
            relEta_ = Default.relEta;

            // Rectified linear starts off, so the hidden-layer rate starts equal to eta.
            innerEta_ = Default.eta;

            outputEta_ = Default.eta;

            mu_ = Default.mu;

            useRectifiedLinear_ = Default.useRectifiedLinear;
            useSoftmax_ = Default.useSoftmax;

            useCrossEntropy_ = Default.useCrossEntropy;

            OnForwardPropagation = ForwardPropagationHandler;
            OnBackPropagation = BackPropagationHandler;


            OnDefaultActivation = SigmoidHandler;
            // The derivative delegate is created once and shared, so the default, hidden and
            // output derivative slots all hold the same sigmoid derivative.
            ActivationEventHandler DSigmoid = DSigmoidHandler;
            OnDDefaultActivation = DSigmoid;
            OnIntermediateActivation = OnDefaultActivation;
            OnDIntermediateActivation = DSigmoid;
            OnOutputActivation = OnDefaultActivation;
            OnDOutputActivation = DSigmoid;
        }

        private double SigmoidHandler([In] double u)
        {
            return 1 / (Math.Exp(-u) + 1);
        }

        /// <summary>
        /// Computes e^-u / (1 + e^-u)^2, which equals s(1 - s) for s = sigmoid(u). At u = 0 this
        /// gives 1 / (2 * 2) = 0.25.
        /// </summary>
        private double DSigmoidHandler([In] double u)
        {
            var y = Math.Exp(-u);
            var z = y + 1;

            return y / (z * z);
        }

        private double TanhHandler([In] double u)
        {
            return Math.Tanh(u);
        }
        private double DTanhHandler([In] double u)
        {
            var y = Math.Tanh(u);

            return 1 - y * y;
        }

        /// <summary>
        /// Leaky form: u = 2 gives 0.2 with relSlope 0.1. With slopeOfLeakyRel 0, u = -1 gives 0.
        /// </summary>
        private double RectifiedLinearHandler([In] double u)
        {
            if (u > 0)
            {
                return u * relSlope;
            }
            else
            {
                return u * slopeOfLeakyRel;
            }
        }
        /// <summary>
        /// The derivative at exactly u = 0 is taken from the positive side and returns relSlope.
        /// </summary>
        private double DRectifiedLinearHandler([In] double u)
        {
            if (u >= 0)
            {
                return relSlope;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Copies `input` into the input layer's Z, so `input` needs at least as many entries as
        /// that layer. Layers 1 through Length-2 use the intermediate activation. The output layer
        /// is computed separately with the output activation, and with only two layers the hidden
        /// loop does not run.
        /// </summary>
        private void ForwordPropagtionWithoutReturn([In] double[] input)
        {
            var inputLayer = network[0];
            for (int i = 0; i < inputLayer.Length; i++)
            {
                inputLayer[i].Z = input[i];
            }

            var parallelTaskCount_ = parallelTaskCount;
            for (int i = 1; i < network.Length - 1; i++)
            {
                var preLayer = network[i - 1];

                var layer = network[i];

                int count = layer.Length;

                // If General.CheckSingleTask returns true, the whole layer is handled in one
                // direct call. Otherwise the unit range is split into parallelTaskCount_ chunks
                // whose bounds come from General.CalcParallelTaskIndex, and each chunk runs
                // through a delegate BeginInvoke.
                if (General.CheckSingleTask(parallelTaskCount_, count))
                {
                    ForwardPropagationHandler(preLayer, layer, 0, count - 1);
                }
                else
                {
                    var asyncResults0 = new IAsyncResult[parallelTaskCount_];
                    for (int j = 0; j < parallelTaskCount_; j++)
                    {
                        var startIndex = default(int);
                        var endIndex = General.CalcParallelTaskIndex(parallelTaskCount_, count, j, out startIndex);

                        asyncResults0[j] = OnForwardPropagation.BeginInvoke(preLayer, layer, startIndex, endIndex, null, null);
                    }

                    // EndInvoke blocks until every chunk finishes, so the next layer reads a
                    // complete set of Z values.
                    for (int j = 0; j < parallelTaskCount_; j++)
                    {
                        OnForwardPropagation.EndInvoke(asyncResults0[j]);
                    }
                }
            }

            var outputLayerIndex = network.Length - 1;
            var outputLayer = network[outputLayerIndex];
            var preOutputLayer = network[outputLayerIndex - 1];
            for (int i = 0; i < outputLayer.Length; i++)
            {
                var wList = outputLayer[i].WList;
                var u = default(double);
                for (int j = 0; j < wList.Length; j++)
                {
                    u = preOutputLayer[j].Z * wList[j] + u;
                }

                u = outputLayer[i].B + u;
                outputLayer[i].U = u;
                outputLayer[i].Z = OnOutputActivation(u);
            }
            // Softmax overwrites the Z values just set by OnOutputActivation but keeps U.
            // Subtracting the largest U keeps every exponent at or below zero, so Exp cannot
            // overflow. For example, U = [1, 2, 3] gives exponentials of about 0.135, 0.368 and 1,
            // which sum to about 1.503, so Z is about [0.090, 0.245, 0.665].
            if (useSoftmax_)
            {
                var omega = outputLayer[0].U;
                for (int i = 1; i < outputLayer.Length; i++)
                {
                    var x = outputLayer[i].U;
                    if (x > omega)
                    {
                        omega = x;
                    }
                }
                var Z = default(double);
                for (int i = 0; i < outputLayer.Length; i++)
                {
                    var x = outputLayer[i].U;
                    Z = Math.Exp(x - omega) + Z;
                }
                for (int i = 0; i < outputLayer.Length; i++)
                {
                    var x = outputLayer[i].U;
                    outputLayer[i].Z = Math.Exp(x - omega) / Z;
                }
            }
        }
        #endregion

        #region NeuralNetwork
        public NeuralNetwork([In] int[] layerLengthList, [In] double wSigma, [In] int seedOfRandomNumber)
        {
            var randomizer = new GaussianRandom(seedOfRandomNumber);
            Initialize(layerLengthList, wSigma, randomizer);
        }

        public NeuralNetwork([In] int[] layerLengthList, [In] double wSigma)
        {
            var randomizer = new GaussianRandom();

            Initialize(layerLengthList, wSigma, randomizer);
        }
        #endregion

        #region WSigma
        public double WSigma
        {
            get
            {
                return wSigma_;
            }
        }
        #endregion

        #region Eta
        /// <summary>
        /// Eta always sets the output-bias rate. It sets the hidden rate only while rectified
        /// linear is off, so innerEta_ keeps matching the active mode.
        /// </summary>
        public double Eta
        {
            get
            { return eta_; }
            [param: In]
            set
            {
                eta_ = value;
                outputEta_ = value;
                if (!useRectifiedLinear_)
                {
                    innerEta_ = value;
                }
            }
        }
        #endregion

        #region RelEta
        /// <summary>
        /// RelEta reaches innerEta_ only while rectified linear is on. Otherwise it is stored and
        /// applied later when UseRectifiedLinear is set to true.
        /// </summary>
        public double RelEta
        {
            get
            { return relEta_; }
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
        #endregion

        #region Mu
        public double Mu
        {
            get
            { return mu_; }
            [param: In]
            set
            { mu_ = value; }
        }
        #endregion

        #region UseRectifiedLinear
        /// <summary>
        /// Switching swaps the hidden-layer activation and derivative pair and moves innerEta_ to
        /// the rate of the chosen mode. The output layer keeps its own activation either way.
        /// </summary>
        public bool UseRectifiedLinear
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            { return useRectifiedLinear_; }
            [param: In, MarshalAs(UnmanagedType.U1)]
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
        #endregion

        #region UseSoftmax
        /// <summary>
        /// Softmax changes the forward output and also makes Train skip the output derivative
        /// factor.
        /// </summary>
        public bool UseSoftmax
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            { return useSoftmax_; }
            [param: In, MarshalAs(UnmanagedType.U1)]
            set
            { useSoftmax_ = value; }
        }
        #endregion

        #region UseCrossEntropy
        public bool UseCrossEntropy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            { return useCrossEntropy_; }
            [param: In, MarshalAs(UnmanagedType.U1)]
            set
            { useCrossEntropy_ = value; }
        }
        #endregion

        #region ForwordPropagtion
        /// <summary>
        /// Returns a new array of output Z values, so changing it does not touch the network.
        /// </summary>
        public double[] ForwordPropagtion([In] double[] input)
        {
            ForwordPropagtionWithoutReturn(input);
            var outputLayer = network[network.Length - 1];
            var outputZList = new double[outputLayer.Length];
            for (int i = 0; i < outputZList.Length; i++)
            {
                outputZList[i] = outputLayer[i].Z;
            }

            return outputZList;
        }
        #endregion

        #region Train
        /// <summary>
        /// Runs a forward pass, sets the output layer's error terms and biases, and then
        /// backpropagates layer by layer. The return value is the half squared error, or the
        /// cross-entropy when UseCrossEntropy is on; the squared error is computed either way.
        /// </summary>
        public double Train([In] double[] input, [In] double[] teacher)
        {
            ForwordPropagtionWithoutReturn(input);


            var outputLayerIndex = network.Length - 1;

            var outputLayer = network[outputLayerIndex];

            var preOutputLayer = network[outputLayerIndex - 1];
            var sumE = default(double);
            var Ec = default(double);
            for (int i = 0; i < outputLayer.Length; i++)
            {
                var z = outputLayer[i].Z;
                var u = outputLayer[i].U;
                var e = z - teacher[i];

                sumE = e * e + sumE;

                if (useCrossEntropy_)
                {
                    // Accumulates -teacher * ln(z). An output z of 0 with a non-zero teacher value
                    // makes this infinite.
                    Ec = Ec - Math.Log(z) * teacher[i];
                }

                // With softmax on, the delta stays as the plain z - teacher. Otherwise it is
                // scaled by the output activation derivative at U.
                if (!useSoftmax_)
                {
                    e = OnDOutputActivation(u) * e;
                }
                outputLayer[i].E = e;


                var deltaDwb = outputLayer[i].Db * mu_;
                // Output biases use outputEta_. Weights in every layer, including the output
                // layer's incoming weights, use innerEta_ in BackPropagationHandler.
                var deltaEb = outputEta_ * e;
                var Db = deltaDwb - deltaEb;
                outputLayer[i].Db = Db;
                outputLayer[i].B = outputLayer[i].B + outputLayer[i].Db;
            }

            var E = sumE * 0.5;

            var parallelTaskCount_ = parallelTaskCount;
            // The walk runs top-down because each step reads E of postLayer. That E was set by the
            // output loop above or by the step before.
            for (int i = outputLayerIndex; i >= 1; i--)
            {
                var postLayer = network[i];
                var preLayer = network[i - 1];

                int count = preLayer.Length;
                if (General.CheckSingleTask(parallelTaskCount_, count))
                {
                    BackPropagationHandler(preLayer, postLayer, 0, count - 1);
                }
                else
                {
                    var asyncResults1 = new IAsyncResult[parallelTaskCount_];
                    for (int j = 0; j < parallelTaskCount_; j++)
                    {
                        var startIndex = default(int);
                        var endIndex = General.CalcParallelTaskIndex(parallelTaskCount_, count, j, out startIndex);

                        asyncResults1[j] = OnBackPropagation.BeginInvoke(preLayer, postLayer, startIndex, endIndex, null, null);
                    }

                    for (int j = 0; j < parallelTaskCount_; j++)
                    {
                        OnBackPropagation.EndInvoke(asyncResults1[j]);
                    }
                }
            }

            if (useCrossEntropy_)
            {
                return Ec;
            }
            else
            {
                return E;
            }
        }
        #endregion

        #region E
        /// <summary>
        /// Half the sum of squared differences over output.Length entries. For example, output [1,
        /// 0] against teacher [0, 0] gives 0.5.
        /// </summary>
        public static double E([In] double[] output, [In] double[] teacher)
        {
            var sigmaError = default(double);
            var outputLength = output.Length;
            for (int i = 0; i < outputLength; i++)
            {
                var e = output[i] - teacher[i];
                sigmaError = e * e + sigmaError;
            }

            return sigmaError * 0.5;
        }
        #endregion

        #region RangeWSigma
        private static readonly RangeD coefficientRange = new RangeD(0, 1);
        #endregion

        #region Field
        private NeuralUnit[][] network;

        private double wSigma_;
        private double eta_;


        private double relEta_;

        /// <summary>
        /// The rate for every weight step and for hidden-layer bias steps. It always equals eta_ or
        /// relEta_, depending on useRectifiedLinear_.
        /// </summary>
        private double innerEta_;

        /// <summary>
        /// The rate used only for output-layer bias steps in Train. It follows eta_.
        /// </summary>
        private double outputEta_;

        private double mu_;

        private bool useRectifiedLinear_;

        private bool useSoftmax_;

        private bool useCrossEntropy_;

        /// <summary>
        /// Read once per pass into a local, which sets how many chunks a layer is split into when
        /// it runs in parallel.
        /// </summary>
        private static readonly int parallelTaskCount = Environment.ProcessorCount;
        #endregion

        #region Delegate
        private delegate double ActivationEventHandler([In] double u);

        private enum DefaultActivation
        {
            sigmoid,
            tanh
        }
        #endregion


        #region Const
        private const int minimumLayerCount = 2;

        private const double relSlope = .1;
        private const double slopeOfLeakyRel = 0;
        private const double uScaleFactor = 1;

        private const DefaultActivation defaultActivation = DefaultActivation.sigmoid;
        #endregion
        #region ForwardPropagationHandler
        private delegate void PropagtionEventHandler([In] NeuralUnit[] preLayer, [In, Out] NeuralUnit[] layer, [In] int startIndex, [In] int endIndex);
        #endregion
        #region OnForwardPropagation
        private PropagtionEventHandler OnForwardPropagation;

        private PropagtionEventHandler OnBackPropagation;
        #endregion

        #region IntermediateActivation
        private ActivationEventHandler OnDefaultActivation;
        private ActivationEventHandler OnDDefaultActivation;

        private ActivationEventHandler OnIntermediateActivation;

        private ActivationEventHandler OnDIntermediateActivation;


        private ActivationEventHandler OnOutputActivation;

        private ActivationEventHandler OnDOutputActivation;
        #endregion
    }
}
