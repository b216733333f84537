namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
  /// <summary>
  /// The priority of a message.
  /// </summary>
  public enum MessagePriority
  {
    INFO_LOW_PRIORITY,
    INFO_HIGH_PRIORITY,
    WARNING,
    ERROR,
    FATAL
  }
}
