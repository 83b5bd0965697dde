namespace Caldafen.SignalProcess
{
	public partial class XyChromaDiagram
	{
		private abstract partial class SpetrumXyzData
		{
			/// <summary>
			/// 스펙트럼 궤적(행마다 파장 λ[nm], X, Y, Z)은 CIE 1964 10° 등색함수 표 그대로 (380nm, 780nm 행을 포함)
			/// </summary>
			static SpetrumXyzData()
			{
				cie10Deg1964=ColorMatchingFunction.cie10Deg1964;
			}
		}
	}
}
