// Stand-in for the data container interface of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common
{
  /// <summary>
  /// A container of bus data elements that are known by their ids.
  /// </summary>
  public interface IDataContainer
  {
    /// <summary>
    /// Sets the next free id past the highest id that the container holds.
    /// </summary>
    void SynchronizeIds();
  }
}
