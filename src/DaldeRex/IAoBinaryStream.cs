/*
 * Pairs a BinaryReader-based Read with a BinaryWriter-based Write, each given a caller.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace DaldeRex;

public interface IAoBinaryStream
{
    void Read([In] object caller, [In] BinaryReader stream);

    void Write([In] object caller, [In] BinaryWriter stream);
}
