/*
 * Contract exposing a version number and an Update taking another IAoVersionControl.
 */
using System.Runtime.InteropServices;

namespace DaldeRex;

public interface IAoVersionControl
{
    int VersionNo { get; }

    void Update([In] IAoVersionControl oldVersion);
}
