/*
 * Enum with two neural normalization kinds: subtractive (0) and divisive (1).
 */
namespace Caldafen.ImageProcess
{
    public enum NeuralNormalizationType
    {
        subtractive = 0,
        divisive = 1
    }
}
