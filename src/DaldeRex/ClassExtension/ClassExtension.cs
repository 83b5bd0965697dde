// DaldeRex.ClassExtension は拡張メソッドの名前空間です（Public/WaveAnalysis.cs がusingで名指しします）。
// 拡張メソッド本体は名前空間DaldeRexのGeneralExtensionにあります。
namespace DaldeRex.ClassExtension
{
}
