namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  using System;

  /// <summary>
  /// Specifies the method that is called when the name of the current project changes.
  /// </summary>
  public delegate void CurrentProjectNameChanged(object sender, EventArgs e);
}
