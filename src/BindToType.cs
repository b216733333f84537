namespace torneTec.FlexRayMM.ProjectManager
{
  using System;

  /// <summary>
  /// Specifies the method that maps a deserialized type to a different type on read.
  /// </summary>
  /// <param name="assemblyName">The deserialized assembly name</param>
  /// <param name="typeName">The deserialized type name</param>
  /// <returns>A Type.</returns>
  internal delegate Type BindToType(string assemblyName, string typeName);
}
