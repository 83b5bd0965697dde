/*
 * Holds an image whose pixels are Complex values in one flat array of Width × Height elements,
 * together with its size, and saves or loads it through the IAoBinaryStream contract. The binary
 * layout is the width and height as Int32, then each pixel's real and imaginary parts as doubles
 * in array order. Read checks this layout against a 16×16 minimum size and the bytes left in the
 * stream before allocating. The shared static values, the default 32×32 size and the 16×16
 * minimum, are fixed once in the static constructors.
 */
using DaldeRex;

using System;


using System.Drawing;

using System.IO;


using System.Numerics;

using System.Runtime.InteropServices;




namespace Caldafen.Image;

/// <summary>シンプルな画像データ型です。画素値は、複素数型として持たせます。</summary>
public class SimpleImageC
    :IAoBinaryStream
{
    /// <summary>このコンピューターで同時に動かせるタスクの数です。</summary>
    static readonly int parallelTaskCount;

    /// <summary>画素空間の最小値です。</summary>
    static readonly Size minimumPixelSize;

    /// <summary>既定値を格納します。</summary>
    abstract private class Default
    {
        /// <summary>画素空間の既定値です。</summary>
        public static readonly Size pixelSize;

        /// <summary>
        /// Default is abstract and private, so it only serves as a holder for the 32×32 size used
        /// by the parameterless constructor.
        /// </summary>
        static Default()
        {
            Size size = new(32, 32);
            pixelSize = size;
        }
    }


    /// <summary>画素空間の大きさを取得、設定します。</summary>
    public Size PixelSize
    {
        get => pixelSize_;

        set
        {
            Size check = value;
            int number = check.Width * check.Height;

            //要素数が変化した場合は、データを破棄して再確保。
            if (number != pixelSize_.Width * pixelSize_.Height || data_ == null)
            {
                Complex[] data = new Complex[number];
                this.data_ = data;

                // 再確保した場合はゼロで初期化する。
                int c = 0;
                // The guard skips the loop when the new array is empty, for example a 0×N size.
                if (c < data.Length) do
                {
                    Complex complex = default;

                    this.data_[c] = complex;
                    c++;

                } while (c < data_.Length);
            }

            // The size is stored even when the array was kept, so PixelSize and Data stay in step.
            this.pixelSize_ = value;
        }
    }

    /// <summary>画素空間を格納する配列を取得します。</summary>
    public Complex[] Data => this.data_;

    /// <summary>画素空間の大きさを格納します。</summary>
    private Size pixelSize_;

    /// <summary>画素空間を格納します。</summary>
    private Complex[] data_;



    /// <summary>シンプル画像データ型のインスタンスをコピーして初期化します。</summary>
    /// <param name="image">コピーしたいインスタンス。</param>
    public SimpleImageC(in SimpleImageC image)
    {
        Size size;

        this.pixelSize_ = size = image.pixelSize_;
        int num = size.Width * size.Height;
        Complex[] newData = new Complex[num];
        this.data_ = newData;

        // The array is copied, not shared, so later edits to either image do not affect the other.
        Array.Copy(image.data_, newData, num);
    }

    /// <summary>画素値と配列の大きさから、シンプル画像データ型のインスタンスを初期化します。</summary>
    /// <param name="data">画素値の配列。</param>
    /// <param name="pixelSize">配列の要素数。</param>
    public SimpleImageC(in Complex[] data, in Size pixelSize)
    {
        this.pixelSize_ = pixelSize;
        // The array is stored as given, so the caller and this instance share it. The length is
        // not checked here, but Assert can confirm it matches the size.
        this.data_ = data;
    }

    /// <summary>指定した大きさから、シンプル画像データ型のインスタンスを初期化します。画素値はゼロで初期化されます。</summary>
    /// <param name="pixelSize">画素空間の大きさ。</param>
    public SimpleImageC(in Size pixelSize)
    {
        this.pixelSize_ = pixelSize;
        this.data_ = new Complex[pixelSize_.Width * pixelSize_.Height];
    }

    /// <summary>シンプル画像データ型のインスタンスを既定値で初期化します。</summary>
    public SimpleImageC()
    {
        var size = Default.pixelSize;
        this.pixelSize_ = size;
        this.data_ = new Complex[size.Width * size.Height];
    }



    /// <summary>アサーションを検査します。</summary>
    /// <returns>アサーションに成功したとき真。</returns>
    public bool Assert()
    {
        // Requires a non-null array, positive dimensions and exactly Width × Height elements. For
        // example, a 3×2 size needs a length of 6.
        if (this.data_ == null) return false;
        if (this.pixelSize_.Width <= 0) return false;
        if (this.pixelSize_.Height <= 0) return false;

        int size = this.pixelSize_.Width * this.pixelSize_.Height;
        return (data_.Length == size);
    }

    /// <summary>オブジェクトをストリームから初期化します。</summary>
    /// <param name="caller">オブジェクトを呼び出したオブジェクト。</param>
    /// <param name="stream">初期化に使用するストリーム。</param>
    /// <exception cref="AoException">ストリームのデータが壊れているか、読み取りに失敗したときは、この例外をスローします。</exception>
    public virtual void Read([In] object caller, BinaryReader stream)
    {
        string n = null;
        try
        {
            //自身のオブジェクトに記録された値を読み出す。
            int w = stream.ReadInt32();
            if (w < minimumPixelSize.Width) throw new AoException($"1013:Broken Data[{nameof(SimpleImageC)}]");
            int h = stream.ReadInt32();
            if (h < minimumPixelSize.Height) throw new AoException($"1013:Broken Data[{nameof(SimpleImageC)}]");

            // The product is computed in long so that two large Int32 values cannot overflow
            // before the int.MaxValue check.
            long total = (long)h * w;
            if (total > int.MaxValue) throw new AoException($"1013:Broken Data[{nameof(SimpleImageC)}]");

            // 各画素は実部と虚部の2つの double (16 バイト) で格納されている。
            Stream baseStream = stream.BaseStream;
            // Each pixel takes 16 bytes, so a 16×16 image needs at least 4096 bytes left. This
            // check runs only on seekable streams, so a short record is rejected before a large
            // array is allocated.
            if (baseStream != null && baseStream.CanSeek
                && (baseStream.Length - baseStream.Position) / (2 * sizeof(double)) < total)
            {
                throw new AoException($"1013:Broken Data[{nameof(SimpleImageC)}]");
            }

            // The size is set before the array is allocated and filled, so both are replaced
            // together.
            this.pixelSize_ = new Size(w, h);

            int number = (int)total;
            this.data_ = new Complex[number];
            var arr = this.data_;

            int index = 0;
            for (int count = 0; count < number; count++)
            {
                double real = stream.ReadDouble();
                double imaginary = stream.ReadDouble();
                arr[index++] = new Complex(real, imaginary);
            }


        }
        catch (EndOfStreamException eofE)
        {
            n = eofE.Message;

        }
        catch (ObjectDisposedException difE)
        {
            n = difE.Message;
        }
        catch (IOException ioE)
        {
            n = ioE.Message;
        }
        finally
        {
            if (n != null)
            {
                // Each caught read failure is rethrown as an AoException with the 1015 code
                // prefixed to the original message.
                n = $"1015:Failed to read the object[{typeof(SimpleImageC).Name}]:" + n;
                throw new AoException(n);
            }
        }

    }

    /// <summary>このオブジェクトを、ストリームに格納します。</summary>
    /// <param name="caller">メソッドの呼び出し元。</param>
    /// <param name="stream">値を格納するストリーム。</param>
    public virtual void Write([In] object caller, BinaryWriter stream)
    {
        string n = null;
        try
        {
            stream.Write(this.pixelSize_.Width);
            stream.Write(this.pixelSize_.Height);
            // Writes every element of the array as two doubles, which is the per-pixel layout Read
            // expects after the two dimensions.
            foreach (var item in this.data_)
            {
                stream.Write(item.Real);
                stream.Write(item.Imaginary);
            }
        }
        catch (ObjectDisposedException dispE)
        {
            n = dispE.Message;
        }
        catch (IOException ioE)
        {
            n = ioE.Message;
        }
        finally
        {
            if (n != null)
            {
                // Write failures are reported the same way as read failures, using the 1014 code.
                n = $"1014:Failed to write the object[{typeof(SimpleImageC).Name}]:" + n;
                throw new AoException(n);
            }
        }
    }

    static SimpleImageC()
    {
        parallelTaskCount = Environment.ProcessorCount;

        // The 16×16 minimum is the smallest size that Read accepts from a stream.
        Size size = new(16, 16);
        minimumPixelSize = size;
    }

}
