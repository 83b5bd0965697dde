/*
 * Enum of five neural layer kinds, numbered from input (0) to fullyConnected (4).
 */
namespace Caldafen.ImageProcess
{
    public enum NeuralLayerType
    {
        input = 0,
        convolution = 1,
        pooling = 2,
        normalization = 3,
        fullyConnected = 4
    }
}
