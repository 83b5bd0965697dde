/*
 * A user-facing error. AoThread throws it from Start and shows queued instances in a message box.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// DaldeRexの処理で利用者に伝えるエラーを表します。
    /// </summary>
    public class AoException : Exception
    {
        public AoException([In] string message)
            : base(message)
        {
        }
    }
}
