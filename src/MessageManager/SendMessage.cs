namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
  /// <summary>
  /// Specifies the method that shows a message of the program to the user.
  /// </summary>
  /// <param name="messageId">The Id of the Message</param>
  /// <param name="priority">The priority of the Message</param>
  /// <param name="sender">The object that sends the Message</param>
  /// <param name="args">The arguments of the Message</param>
  public delegate void SendMessage(MessageIDList messageId, MessagePriority priority, object sender, params object[] args);
}
