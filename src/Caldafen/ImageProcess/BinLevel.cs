/*
 * Int-backed enum for a binary level: zero, one, or others (-1).
 */
namespace Caldafen.ImageProcess
{
    public enum BinLevel : int
    {
        others = -1,
        zero = 0,
        one = 1,
    }
}
