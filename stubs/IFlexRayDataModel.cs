// Stand-in for the FlexRay data model interface of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces
{
  using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

  /// <summary>
  /// The FlexRay data of a project.
  /// </summary>
  public interface IFlexRayDataModel
  {
    /// <summary>
    /// The K-Matrix data of the named cluster; null names the one cluster that the model holds.
    /// </summary>
    IDataContainer KMatrixData(string clusterName);

    /// <summary>
    /// The bus configuration data of the named cluster; null names the one cluster that the model holds.
    /// </summary>
    IDataContainer BusCfgData(string clusterName);
  }
}
