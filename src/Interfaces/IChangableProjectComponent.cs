namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  /// <summary>
  /// A project component that tells when its data changes.
  /// </summary>
  public interface IChangableProjectComponent : IProjectComponent
  {
    /// <summary>
    /// True if the data changed since the last load or save.
    /// </summary>
    bool IsChanged { get; set; }

    /// <summary>
    /// Raised when IsChanged gets a new value.
    /// </summary>
    event IsChangedPropertyChanged IsChangedPropertyChangedEvent;
  }
}
