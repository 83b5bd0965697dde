/*
 * Enum with two neural pooling kinds: max (0) and average (1).
 */
namespace Caldafen.ImageProcess
{
    public enum NeuralPoolingType
    {
        max = 0,
        average = 1
    }
}
