/*
 * Internal four-case state; bothExist is the default zero value.
 */
namespace DaldeRex;

internal enum RangeState
{
    bothExist,
    xNoRange,
    fNoRange,
    bothNoRanges
}
