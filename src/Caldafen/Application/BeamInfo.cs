/*
 * Holds three doubles fixed at construction and exposes them only through read-only properties.
 * The constructor does no checking, so negative, zero or NaN values are stored exactly as given.
 */
namespace Caldafen.Application
{
    using System;


    public class BeamInfo
    {
        private readonly double peakHeight;
        private readonly double beamRadius;
        private readonly double powerDensityRatio;

        public BeamInfo(double peakHeight, double beamRadius, double powerDensityRatio)
        {
            this.peakHeight = peakHeight;
            this.beamRadius = beamRadius;
            this.powerDensityRatio = powerDensityRatio;
        }
        public double PeakHeight
        {
            get { return this.peakHeight; }
        }
        public double BeamRadius
        {
            get { return this.beamRadius; }
        }
        public double PowerDensityRatio
        {
            get { return this.powerDensityRatio; }
        }
    }
}
