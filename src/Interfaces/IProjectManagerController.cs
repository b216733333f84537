namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  using System;

  /// <summary>
  /// Loads, saves and clears the project file of the program.
  /// </summary>
  public interface IProjectManagerController
  {
    /// <summary>
    /// Clears all project components and the project name.
    /// </summary>
    void Clear();

    /// <summary>
    /// Loads the project file into the project components.
    /// </summary>
    /// <returns>True if the file was loaded.</returns>
    bool Load(string FilePath);

    /// <summary>
    /// Saves the project components into the given project file.
    /// </summary>
    /// <returns>True if the file was saved.</returns>
    bool SaveAs(string FilePath);

    /// <summary>
    /// Saves the project components into the current project file.
    /// </summary>
    /// <returns>True if the file was saved.</returns>
    bool Save();

    /// <summary>
    /// True if any project component changed since the last load or save.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    /// The path of the current project file, null if there is none.
    /// </summary>
    string CurrentProjectName { get; }

    /// <summary>
    /// Raised when CurrentProjectName changes.
    /// </summary>
    event CurrentProjectNameChanged CurrentProjectNameChangedEvent;

    /// <summary>
    /// Raised when IsChanged gets a new value.
    /// </summary>
    event IsChangedPropertyChanged IsChangedPropertyChangedEvent;

    /// <summary>
    /// Raised when the project data was set or cleared.
    /// </summary>
    event EventHandler DataSetOrClearedEvent;
  }
}
