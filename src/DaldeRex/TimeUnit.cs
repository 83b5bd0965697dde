namespace DaldeRex;

//
// Compath with FrequencyUnit
//
public enum TimeUnit
{
    /// <summary>
    /// Negative base-10 exponents: ms = -3 means 10^-3 s, mirroring FrequencyUnit.
    /// </summary>
    s = 0,
    ms = -3,
    us = -6,
    ns = -9,
    ps = -12
}
