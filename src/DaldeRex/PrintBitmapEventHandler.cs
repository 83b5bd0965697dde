/*
 * Declares a callback receiving PrintBitmapEventArgs marked as both input and output.
 */
using System.Runtime.InteropServices;

namespace DaldeRex;

public delegate void PrintBitmapEventHandler([In][Out] PrintBitmapEventArgs e);
