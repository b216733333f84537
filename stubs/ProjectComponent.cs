// Stand-in for the data manager, K-Matrix and code generator components of the larger program,
// which the caller hands to the project manager.
namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  using System;
  using System.Reflection;

  /// <summary>
  /// A project component that holds any serializable object.
  /// </summary>
  public class ProjectComponent : IChangableProjectComponent
  {
    private bool isChanged;

    /// <summary>
    /// The data of the component.
    /// </summary>
    public object DataObject { get; set; }

    /// <summary>
    /// True if the data changed since the last load or save.
    /// </summary>
    public bool IsChanged
    {
      get
      {
        return isChanged;
      }
      set
      {
        if (isChanged != value)
        {
          isChanged = value;
          IsChangedPropertyChangedEvent?.Invoke(value);
        }
      }
    }

    /// <summary>
    /// Raised when IsChanged gets a new value.
    /// </summary>
    public event IsChangedPropertyChanged IsChangedPropertyChangedEvent;

    /// <summary>
    /// Empties the data of the component.
    /// </summary>
    public void ClearDataStructure()
    {
      DataObject = null;
    }

    /// <summary>
    /// Renames no types.
    /// </summary>
    public virtual Type GetDeserializationType(AssemblyName assemblyName, string typeName)
    {
      return null;
    }
  }
}
