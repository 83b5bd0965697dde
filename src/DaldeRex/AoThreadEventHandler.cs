/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace DaldeRex;

public delegate void AoThreadEventHandler();
