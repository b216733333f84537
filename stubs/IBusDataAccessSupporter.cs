// Stand-in for the bus data access supporter interface of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces
{
  using System.IO;

  /// <summary>
  /// Holds the bus data of a project and writes it to and reads it from a stream.
  /// </summary>
  public interface IBusDataAccessSupporter
  {
    /// <summary>
    /// Writes the data model to the stream.
    /// </summary>
    void Save(Stream stream);

    /// <summary>
    /// Replaces the data model by the one read from the stream.
    /// </summary>
    void Load(Stream stream);

    /// <summary>
    /// The data model that the supporter holds.
    /// </summary>
    IFlexRayDataModel FlexRayDataModel { get; }
  }
}
