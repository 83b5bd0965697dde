/*
 * Frequency units whose values rise by three per step, mirroring TimeUnit.
 */
namespace DaldeRex;

public enum FrequencyUnit
{
    hz = 0,
    kHz = 3,
    mHz = 6,
    gHz = 9,
    tHz = 12
}
