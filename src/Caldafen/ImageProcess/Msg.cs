/*
 * Display strings for image-processing labels and setup captions, used as composite format strings
 * with numbered placeholders; g5 keeps five significant digits and d prints an integer.
 */
namespace Caldafen.ImageProcess
{
	internal abstract class Msg
	{
		public const string rstrThresholdsLabelFormat = "Lower Threshold: {0:g5} Upper Threshold: {1:g5}";

		public const string rstrThresholdLabelFormat = "Threshold: {0:g5}";

		public const string rstrXAxisLabelForHistogram = "Intensity";

		public const string rstrYAxisLabelForHistogram = "Count";

		public const string rstrXForLineProfile = "X";

		public const string rstrYForLineProfile = "Y";

		public const string rstrIntensityForLineProfile = "Intensity";

		public const string rstrCursorLabelFormat = "Cursor: {0:d}, {1:g5}";

		/// <summary>
		/// The placeholder order differs from the text order: argument 0 is X, argument 1 is Y and
		/// argument 2 is the intensity, although intensity is printed first.
		/// </summary>
		public const string rstrPointIntensity = "Intensity= {2:g5}, X= {0:d}, Y= {1:d}";

		public const string rstrDynamicContrastSetup = "Dynamic Contrast Setup";

		public const string rstrVarianceSetup = "Variance Setup";

		public const string rstrSkewnessSetup = "Skewness Setup";
	}
}
