namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 등색함수의 종류
    /// </summary>
    public enum CmfType
    {
        /// <summary>
        /// CIE 1931 2° 표준 관찰자 (ISO 11664-1)
        /// </summary>
        iso11664_1,

        /// <summary>
        /// CIE 1964 10° 보조 표준 관찰자
        /// </summary>
        cie10Deg1964
    }
}
