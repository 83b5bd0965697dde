/*
 * Generates and verifies 64-bit license codes shown as 16 hex digits. A code is derived from a
 * Random seeded with the application offset plus a customer number, so the same pair always
 * regenerates the same code. Verification regenerates codes for every customer number in turn
 * until one matches.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;


namespace DaldeRex
{
    public class LicenseControl
    {
        /// <summary>
        /// Returned by IsLicensed for any key that matches no customer number, including malformed
        /// keys.
        /// </summary>
        public const int invalidCustomerNo = -1;

        private const string hexFormat = "X16";
        private const int codeLength = 16;
        /// <summary>
        /// Customer numbers 0 through 99999 are searched, so a failed check builds 100000 codes.
        /// </summary>
        private const int licenseSpaceSize = 100000;

        private int applicationOffset_;



        #region Helper functions
        /// <summary>
        /// Parses hexadecimal text, upper or lower case. A null text is swallowed and yields 0; the
        /// other parse failures are rethrown as AoException with code 1016.
        /// </summary>
        private static UInt64 ToCode([In] string text)
        {
            string message = null;
            UInt64 code = 0;
            try
            {
                code = UInt64.Parse(text, NumberStyles.HexNumber);
            }
            #region Error handling part
            catch (ArgumentNullException)
            {
                // Noting to do
            }
            catch (ArgumentException e)
            {
                message = e.Message;
            }
            catch (FormatException e)
            {
                message = e.Message;
            }
            catch (OverflowException e)
            {
                message = e.Message;
            }
            #endregion
            finally
            {
                if (message != null)
                {
                    message = "1016:Failed to convert the text to the code:" + message;
                    throw new AoException(message);
                }
            }
            return code;
        }

        private static string ToText([In] UInt64 code)
        {
            UInt64 c = code;
            return c.ToString(hexFormat);
        }
        #endregion



        public LicenseControl([In] int applicationOffset)
        {
            applicationOffset_ = applicationOffset;
        }


        #region Properties
        public int ApplicationOffset
        {
            get { return applicationOffset_; }
        }
        #endregion



        #region Client functions
        /// <summary>
        /// Each Random.Next() value is non-negative and below 2^31, so the top bit of each 32-bit
        /// half is always zero. X16 pads the result to exactly 16 uppercase digits.
        /// </summary>
        public string MakeLicenseCode([In] int customerNo)
        {
            Random rnd = new Random(applicationOffset_ + customerNo);
            UInt64 lower = (UInt32)rnd.Next();
            // The second draw fills the upper 32 bits and the first draw the lower 32.
            UInt64 upper = ((UInt64)rnd.Next()) << 32;
            UInt64 code = upper | lower;
            return code.ToString(hexFormat);
        }
        #endregion


        #region Functions used by Tool or others
        /// <summary>
        /// Returns the matching customer number, or invalidCustomerNo. Keys are compared as
        /// numbers, so a lower-case key matches its upper-case code.
        /// </summary>
        public int IsLicensed([In] string text)
        {
            // Rejects any text that is not exactly 16 characters before parsing, so a trailing
            // newline invalidates a key. A null text throws here because its Length is read.
            if (text.Length != codeLength) return invalidCustomerNo;

            UInt64 keyCode, code;
            int customerNo = invalidCustomerNo;
            try
            {
                keyCode = ToCode(text);

                for (int i = 0; i < licenseSpaceSize; i++)
                {
                    code = ToCode(MakeLicenseCode(i));
                    if (keyCode == code)
                    {
                        // ライセンスキーが合っているので、継続する。
                        customerNo = i;
                        break;
                    }
                }
            }
            // 処理なし
            catch (AoException) { }
            return customerNo;
        }
        #endregion
    }
}
