// Stand-in for the bus data access supporter of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporter
{
  using System.IO;
  using System.Runtime.Serialization.Formatters.Binary;
  using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;

  /// <summary>
  /// Holds a FlexRay data model and writes it to and reads it from a stream.
  /// </summary>
  public class BusDataAccessSupporter : IBusDataAccessSupporter
  {
    private FlexRayDataModel model = new FlexRayDataModel();

    /// <summary>
    /// The data model that the supporter holds.
    /// </summary>
    public IFlexRayDataModel FlexRayDataModel
    {
      get
      {
        return model;
      }
    }

    /// <summary>
    /// Writes the data model to the stream.
    /// </summary>
    public void Save(Stream stream)
    {
      new BinaryFormatter().Serialize(stream, model);
    }

    /// <summary>
    /// Replaces the data model by the one read from the stream.
    /// </summary>
    public void Load(Stream stream)
    {
      model = (FlexRayDataModel)new BinaryFormatter().Deserialize(stream);
    }
  }
}
