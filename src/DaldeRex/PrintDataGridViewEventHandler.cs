/*
 * Declares a callback taking PrintDataGridViewEventArgs, marked as an output parameter.
 */
using System.Runtime.InteropServices;

namespace DaldeRex;

public delegate void PrintDataGridViewEventHandler([Out] PrintDataGridViewEventArgs e);
