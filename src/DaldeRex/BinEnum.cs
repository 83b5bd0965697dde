/*
 * Two-state switch value, with off as the default zero value.
 */
namespace DaldeRex;

public enum Bin
{
    off,
    on
}
