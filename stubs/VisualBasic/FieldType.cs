// Stand-in for Microsoft.VisualBasic.FileIO.FieldType (Microsoft.VisualBasic.dll, which Mono here
// lacks and no package serves). Only what Deconvolution uses.

namespace Microsoft.VisualBasic.FileIO
{
    /// <summary>
    /// How the fields of a text file are laid out.
    /// </summary>
    public enum FieldType
    {
        Delimited,
        FixedWidth
    }
}
