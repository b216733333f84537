// Stand-in for the FlexRay data model of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporter
{
  using System;
  using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
  using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

  /// <summary>
  /// The data of the one cluster: its K-Matrix and its bus configuration.
  /// </summary>
  [Serializable]
  public class FlexRayDataModel : IFlexRayDataModel
  {
    private readonly DataContainer kMatrix = new DataContainer();
    private readonly DataContainer busCfg = new DataContainer();

    /// <summary>
    /// The K-Matrix data of the cluster.
    /// </summary>
    public IDataContainer KMatrixData(string clusterName)
    {
      return kMatrix;
    }

    /// <summary>
    /// The bus configuration data of the cluster.
    /// </summary>
    public IDataContainer BusCfgData(string clusterName)
    {
      return busCfg;
    }
  }
}
