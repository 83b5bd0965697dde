using System;

namespace Caldafen.SignalProcess
{
	public partial class XyChromaDiagram
	{
		private abstract partial class SpectrumXyzData
		{
			/// <summary>
			/// 스펙트럼 궤적(행마다 파장 λ[nm], X, Y, Z)은 CIE 1964 10° 등색함수 표의 lambdaRange(380~780nm) 행
			/// </summary>
			static SpectrumXyzData()
			{
				double[]	table=ColorMatchingFunction.cie10Deg1964;
				int	first=Array.IndexOf(table,lambdaRange.Lower);
				int	last=Array.IndexOf(table,lambdaRange.Upper);
				// Adding columnCount keeps the whole row at the upper bound (λ plus X, Y, Z):
				// first 0 and last 400 give 404 values.
				cie10Deg1964=new double[last-first+columnCount];
				Array.Copy(table,first,cie10Deg1964,0,cie10Deg1964.Length);
			}
		}
	}
}
