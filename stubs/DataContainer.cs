// Stand-in for a data container of the shared bus library, which can't be had here.
namespace torneTec.Bus.Common.BusDataAccessSupporter
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

  /// <summary>
  /// Keeps named elements by their ids.
  /// </summary>
  [Serializable]
  public class DataContainer : IDataContainer
  {
    private readonly SortedDictionary<int, string> elements = new SortedDictionary<int, string>();

    /// <summary>
    /// The next free id; it is not saved.
    /// </summary>
    [NonSerialized]
    private int nextId;

    /// <summary>
    /// The names of the elements by their ids.
    /// </summary>
    public IReadOnlyDictionary<int, string> Elements
    {
      get
      {
        return elements;
      }
    }

    /// <summary>
    /// Adds an element under the next free id.
    /// </summary>
    /// <returns>The id of the new element.</returns>
    public int Add(string name)
    {
      elements.Add(nextId, name);
      return nextId++;
    }

    /// <summary>
    /// Sets the next free id past the highest id held.
    /// </summary>
    public void SynchronizeIds()
    {
      nextId = elements.Count == 0 ? 0 : elements.Keys.Max() + 1;
    }
  }
}
