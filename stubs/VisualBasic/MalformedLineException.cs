// Stand-in for Microsoft.VisualBasic.FileIO.MalformedLineException (Microsoft.VisualBasic.dll, which
// Mono here lacks and no package serves). Only what Deconvolution uses.

using System;

namespace Microsoft.VisualBasic.FileIO
{
    /// <summary>
    /// Thrown by TextFieldParser.ReadFields when a line can't be parsed into fields.
    /// </summary>
    public class MalformedLineException : Exception
    {
        public MalformedLineException(string message)
            : base(message)
        {
        }
    }
}
