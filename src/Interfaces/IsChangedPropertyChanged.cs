namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
  /// <summary>
  /// Specifies the method that is called when IsChanged gets a new value.
  /// </summary>
  /// <param name="NewState">The new value of IsChanged</param>
  public delegate void IsChangedPropertyChanged(bool NewState);
}
