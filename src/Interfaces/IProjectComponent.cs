namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  using System;
  using System.Reflection;

  /// <summary>
  /// A part of the program whose data is saved in and loaded from the project file.
  /// </summary>
  public interface IProjectComponent
  {
    /// <summary>
    /// The data of the component that is written to the project file.
    /// </summary>
    object DataObject { get; set; }

    /// <summary>
    /// Empties the data of the component.
    /// </summary>
    void ClearDataStructure();

    /// <summary>
    /// Returns the type that an old type name of a project file now has.
    /// </summary>
    /// <param name="assemblyName">The assembly name in the project file</param>
    /// <param name="typeName">The type name in the project file</param>
    /// <returns>The type of today, or null where the component has none.</returns>
    Type GetDeserializationType(AssemblyName assemblyName, string typeName);
  }
}
