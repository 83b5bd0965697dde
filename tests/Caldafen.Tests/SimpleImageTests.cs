/*
 * Checks the double-valued image class and its 8-, 16-, 32-bit and complex kin on a 64×32 ramp.
 * One test builds the same image from every pixel array type and from each sibling image; another
 * runs per-pixel arithmetic. A third covers min/max, normalisation and grey bitmaps. The last
 * writes each type to memory, reads it back into a fresh instance through IAoBinaryStream, and
 * expects AoException from truncated or altered bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using Caldafen.Image;
using DaldeRex;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// SimpleImage (double) and its 8/16/32-bit and complex kin (Caldafen.Image).
    /// </summary>
    public class SimpleImageTests
    {
        /// <summary>
        /// 64×32 = 2048 pixels, shared by every test through Ramp.
        /// </summary>
        private static readonly Size size = new Size(64, 32);

        /// <summary>A ramp image: pixel i holds i % 200.</summary>
        private static double[] Ramp()
        {
            double[] data = new double[size.Width * size.Height];
            for (int i = 0; i < data.Length; i++)
            {
                // Values repeat every 200 pixels, so they run 0..199 and fit a byte, short, int or
                // float unchanged.
                data[i] = i % 200;
            }
            return data;
        }

        [Fact]
        public void ArraysOfEveryPixelTypeBecomeTheSameDoubleImage()
        {
            double[] ramp = Ramp();
            // Each cast loses nothing, since every value is a whole number below 200.
            byte[] bytes = Array.ConvertAll(ramp, v => (byte)v);
            short[] shorts = Array.ConvertAll(ramp, v => (short)v);
            int[] ints = Array.ConvertAll(ramp, v => (int)v);
            float[] floats = Array.ConvertAll(ramp, v => (float)v);

            foreach (SimpleImage image in new[]
            {
                new SimpleImage(ramp, size), new SimpleImage(bytes, size), new SimpleImage(shorts, size),
                new SimpleImage(ints, size), new SimpleImage(floats, size),
                new SimpleImage(new SimpleImage8(bytes, size)), new SimpleImage(new SimpleImage16(shorts, size)),
                new SimpleImage(new SimpleImage32(ints, size)), new SimpleImage(new SimpleImage(ramp, size))
            })
            {
                Assert.Equal(size, image.PixelSize);
                Assert.Equal(ramp, image.Data);
                Assert.True(image.Assert());
            }

            // a new size of the same area keeps the data and takes the new shape
            SimpleImage turned = new SimpleImage(ramp, size);
            // 32×64 covers the same 2048 pixels, so setting PixelSize reshapes the image while
            // Data stays as it was.
            turned.PixelSize = new Size(size.Height, size.Width);
            Assert.Equal(new Size(size.Height, size.Width), turned.PixelSize);
            Assert.Equal(ramp, turned.Data);
            Assert.True(turned.Assert());
        }

        [Fact]
        public void ArithmeticWithAConstantAndWithAnImageWorksOnEveryPixel()
        {
            double[] ramp = Ramp();
            SimpleImage a = new SimpleImage(ramp, size);
            SimpleImage b = new SimpleImage(Array.ConvertAll(ramp, v => v + 1.0), size);

            // size is far above the processor count: the parallel branch runs on a multi-core machine.
            for (int i = 0; i < ramp.Length; i += 97)
            {
                // Every 97th pixel is sampled; 97 does not divide 200, so samples fall at varied
                // places in the ramp's cycle.
                Assert.Equal(ramp[i] + 2.5, a.Add(2.5).Data[i]);
                Assert.Equal(ramp[i] - 2.5, a.Subtract(2.5).Data[i]);
                Assert.Equal(ramp[i] * 3.0, a.Multiply(3.0).Data[i]);
                Assert.Equal(ramp[i] / 4.0, a.Divide(4.0).Data[i]);
                Assert.Equal(2 * ramp[i] + 1, a.Add(b).Data[i]);
                // b is a + 1 pixel by pixel, so a − b is −1 everywhere.
                Assert.Equal(-1.0, a.Subtract(b).Data[i]);
                Assert.Equal(ramp[i] * (ramp[i] + 1), a.Multiply(b).Data[i]);
                // No divisor is zero, since b ≥ 1; at pixel 0 the quotient is 0/1 = 0.
                Assert.Equal(ramp[i] / (ramp[i] + 1), a.Divide(b).Data[i]);
            }
            // the operands are left as they were
            Assert.Equal(ramp, a.Data);
            // the last pixel is reached by the last task
            int last = ramp.Length - 1;
            // Index 2047 holds 2047 % 200 = 47, so a + b there is 47 + 48 = 95.
            Assert.Equal(ramp[last] + ramp[last] + 1, a.Add(b).Data[last]);
        }

        [Fact]
        public void MinMaxNormalisationAndBitmapFollowTheValues()
        {
            double[] data = Ramp();
            // Pixel 5 becomes the minimum, while the ramp still supplies the maximum of 199.
            data[5] = -100.0;
            SimpleImage image = new SimpleImage(data, size);

            Assert.Equal(new RangeD(-100.0, 199.0), image.GetMinAndMaxValues());
            SimpleImage normal = image.NormalizeIntensity();
            Assert.Equal(new RangeD(0.0, 1.0), normal.GetMinAndMaxValues());
            // Min-max scaling maps v to (v + 100)/299, so pixel 0, which holds 0, becomes 100/299
            // ≈ 0.334.
            Assert.Equal(100.0 / 299.0, normal.Data[0], 10);
            SimpleImage signed = image.NormalizeIntensityWithSign();
            // Both checks fit v / 199, dividing by the largest absolute value: −100 stays
            // negative, and 199 becomes 1.
            Assert.Equal(-100.0 / 199.0, signed.Data[5], 10);
            Assert.Equal(1.0, signed.Data[199], 10);

            // The grey bitmap maps the given range to 0..255 and limits what lies outside.
            using (Bitmap bitmap = image.MakeBitmap(new RangeD(0.0, 100.0)))
            {
                Assert.Equal(size, bitmap.Size);
                Assert.Equal(Color.FromArgb(0, 0, 0), bitmap.GetPixel(5, 0));         // -100: below
                Assert.Equal(Color.FromArgb(0, 0, 0), bitmap.GetPixel(0, 0));         // 0
                // 50 is halfway through 0..100, and 127.5 comes out as 128.
                Assert.Equal(Color.FromArgb(128, 128, 128), bitmap.GetPixel(50, 0));  // 50: middle
                Assert.Equal(Color.FromArgb(255, 255, 255), bitmap.GetPixel(63, 1));  // 127: above
            }
            // Without a range, the image's own min..max is used.
            using (Bitmap bitmap = new SimpleImage(new double[] { 10, 20 }, new Size(2, 1)).MakeBitmap())
            {
                // The two pixels are the image's own minimum and maximum, so 10 maps to 0 and 20
                // maps to 255.
                Assert.Equal(0, bitmap.GetPixel(0, 0).R);
                Assert.Equal(255, bitmap.GetPixel(1, 0).R);
            }
            // The integer images do the same through their own ranges.
            byte[] bytes = { 0, 50, 100, 255 };
            using (Bitmap b8 = new SimpleImage8(bytes, new Size(4, 1)).MakeBitmap(new DaldeRex.Range(0, 100)))
            using (Bitmap b16 = new SimpleImage16(new short[] { 0, 50, 100, 255 }, new Size(4, 1)).MakeBitmap())
            using (Bitmap b32 = new SimpleImage32(new int[] { 0, 50, 100, 255 }, new Size(4, 1)).MakeBitmap())
            {
                // In range 0..100, 50 maps to 128, and both 100 and 255 are limited to 255.
                Assert.Equal(new[] { 0, 128, 255, 255 }, new[] { b8.GetPixel(0, 0).R, b8.GetPixel(1, 0).R, b8.GetPixel(2, 0).R, b8.GetPixel(3, 0).R }.Select(v => (int)v));
                Assert.Equal(255, b16.GetPixel(3, 0).G);
                // Without a range, 0..255 is the 32-bit image's own span, so 100 stays 100, just
                // as 255 stays 255 for the 16-bit image.
                Assert.Equal(100, b32.GetPixel(2, 0).B);
            }
        }

        [Fact]
        public void BinaryWriteAndReadRoundTripAndAShortStreamThrows()
        {
            double[] ramp = Ramp();
            Complex[] complex = Array.ConvertAll(ramp, v => new Complex(v, -v));
            IAoBinaryStream[] sources =
            {
                new SimpleImage(ramp, size),
                new SimpleImage8(Array.ConvertAll(ramp, v => (byte)v), size),
                new SimpleImage16(Array.ConvertAll(ramp, v => (short)v), size),
                new SimpleImage32(Array.ConvertAll(ramp, v => (int)v), size),
                new SimpleImageC(complex, size)
            };
            foreach (IAoBinaryStream source in sources)
            {
                MemoryStream memory = new MemoryStream();
                // The test object itself is passed as the first argument of Write and Read.
                source.Write(this, new BinaryWriter(memory));
                byte[] bytes = memory.ToArray();

                // Activator.CreateInstance needs a parameterless constructor, so every image type
                // here must have one.
                IAoBinaryStream copy = (IAoBinaryStream)Activator.CreateInstance(source.GetType());
                copy.Read(this, new BinaryReader(new MemoryStream(bytes)));
                // Data and PixelSize are read by reflection, so one check covers all five types
                // without casts.
                object data = copy.GetType().GetProperty("Data").GetValue(copy);
                Assert.Equal((System.Collections.IEnumerable)source.GetType().GetProperty("Data").GetValue(source), (System.Collections.IEnumerable)data);
                Assert.Equal(size, (Size)copy.GetType().GetProperty("PixelSize").GetValue(copy));

                // The same file cut short: the reader reports a broken or short stream.
                IAoBinaryStream broken = (IAoBinaryStream)Activator.CreateInstance(source.GetType());
                // Dropping only the last byte is enough for Read to throw AoException.
                Assert.Throws<AoException>(() => broken.Read(this, new BinaryReader(new MemoryStream(bytes, 0, bytes.Length - 1))));
                // A width below the minimum is broken data.
                byte[] narrow = (byte[])bytes.Clone();
                narrow[0] = 3;
                // The same instance, which has already failed once, is reused; overwriting byte 0
                // with 3 must also make Read throw.
                Assert.Throws<AoException>(() => broken.Read(this, new BinaryReader(new MemoryStream(narrow))));
            }
        }
    }
}
