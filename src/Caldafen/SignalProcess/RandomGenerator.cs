/*
 * Generates normally distributed random numbers from a System.Random source, either by the
 * Box–Muller transform or by summing uniform samples. NextValue turns one pair of uniform draws
 * into two values, returns the first, and keeps the second in randomNum2 with toggle set, so the
 * next call can return it without drawing. The kept value is discarded whenever average or
 * stdDeviation differs from the stored pair. NextValueByUniformSum keeps no state between calls.
 * Both methods draw from the same randomizer, so a fixed seed reproduces the whole mixed sequence.
 */
using System;
using System.Runtime.InteropServices;
namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 提供雜訊生成器。
    /// </summary>
    public class GaussianRandom
    {
        /// <summary>
        /// Holds the starting values for the instance fields below.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const double prevAverage = 0;
            public const double prevStdDeviation = 0;
            public const double randomNum2 = 0;
            public const bool toggle = false;
        }
        /// <summary>
        /// 取得上一組期望值。
        /// </summary>
        private double prevAverage = PrivateDefault.prevAverage;

        /// <summary>
        /// 取得上一組標準差。
        /// </summary>
        private double prevStdDeviation = PrivateDefault.prevStdDeviation;

        /// <summary>
        /// 儲存的第二個隨機值。
        /// </summary>
        private double randomNum2 = PrivateDefault.randomNum2;

        /// <summary>
        /// 隨機數生成器，與 System.Random 無異。
        /// </summary>
        private Random randomizer;

        /// <summary>
        /// 函數是否儲存兩個數。
        /// </summary>
        private bool toggle = PrivateDefault.toggle;
        /// <summary>
        /// 使具備固定種子數之高斯分布隨機抽樣生成函數。
        /// </summary>
        /// <param name="seed">
        /// 種子數。再產生相同的隨機數列表之前，種子數需相同。
        /// </param>
        public GaussianRandom([In] int seed)
        {
            randomizer = new Random(seed);
        }
        /// <summary>
        /// 使不具備固定種子數之高斯分布隨機抽樣生成函數。
        /// </summary>
        public GaussianRandom()
        {
            randomizer = new Random();
        }
        /// <summary>
        /// 依指定期望值與標準差取得常態隨機雜訊數列表之下一個值。
        /// </summary>
        /// <param name="average">期望值。</param>
        /// <param name="stdDeviation">標準差。</param>
        /// <returns></returns>
        public double NextValue([In] double average, [In] double stdDeviation)
        {
            // A kept second value belongs to the parameters it was drawn with, so a mismatch with
            // prevAverage or prevStdDeviation forces a fresh pair.
            if (prevAverage != average || prevStdDeviation != stdDeviation)
            {
                toggle = false;
            }
            double randomNumber;
            if (!toggle)
            {
                toggle = true;
                double n1, n2, d1, factor2;
                // Subtracting from 1 maps NextDouble's [0, 1) onto (0, 1], so Math.Log never
                // receives zero.
                double n2a = 1.0d - randomizer.NextDouble();
                double n2b = 1.0d - randomizer.NextDouble();
                // The Box–Muller radius is sqrt(−2 ln u1) times σ; with u1 = e^−2 the radius is 2,
                // giving 2σ.
                factor2 = Math.Sqrt(Math.Log(n2a) * -2.0) * stdDeviation;
                // The angle is 2π·u2; with u2 = 0.25 it is π/2, so in the example above d1 =
                // average and d2 = average + 2σ.
                n1 = n2b * Math.PI * 2.0d;
                d1 = Math.Cos(n1) * factor2 + average;
                var d2 = Math.Sin(n1) * (Math.Sqrt(Math.Log(n2a) * -2.0) * stdDeviation) + average;
                randomNum2 = d2;
                randomNumber = d1;
            }
            else
            {
                toggle = false;
                randomNumber = randomNum2;
            }
            return randomNumber;
        }
        /// <summary>
        /// 透過均勻總和此方法取得常態隨機雜訊數列表之下一個值。
        /// <para>https://rosettacode.org/wiki/Statistics/Normal_distribution</para>
        /// </summary>
        /// <param name="average"></param>
        /// <param name="stdDeviation"></param>
        /// <returns></returns>
        public double NextValueByUniformSum([In] double average, [In] double stdDeviation)
        {
            // Two uniform samples in [0, 1] sum to a value with mean 1 and variance 2/12 = 1/6, so
            // factor is the standard deviation of that sum.
            int n = 2;
            var factor = Math.Sqrt(1 / 6.0);
            double sum = 0.0;
            for (uint i = 0; i < n; i += 1)
                sum += (randomizer.Next(int.MaxValue) / (double)(int.MaxValue - 1));
            // Centering the sum and dividing by factor standardizes it before scaling; for
            // example, a sum of 1.5 gives 0.5/0.408 ≈ 1.22, so the result is average + 1.22σ.
            var d = (sum - 1.0) * stdDeviation / factor;
            return d + average;
        }
    }
}
