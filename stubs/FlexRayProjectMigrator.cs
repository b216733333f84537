// Stand-in for the project migrator of the shared bus library, which can't be had here. The old
// formats are not known here: it takes data manager data in the form that the supporter saves.
namespace torneTec.Bus.Common.FlexRayProjectMigrator
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
  using torneTec.FlexRayMM.MessageManager.Interfaces;

  /// <summary>
  /// Moves the data of an old project file into the bus data access supporter.
  /// </summary>
  public class FlexRayProjectMigrator
  {
    private readonly SendMessage sendMessage;

    /// <summary>
    /// Construction
    /// </summary>
    /// <param name="sendMessage">The function to send messages</param>
    public FlexRayProjectMigrator(SendMessage sendMessage)
    {
      this.sendMessage = sendMessage;
    }

    /// <summary>
    /// Loads the old data manager data into the supporter.
    /// </summary>
    /// <param name="oldData">The data manager data, or a dictionary that holds it under "DataManager"</param>
    /// <param name="bdas">The supporter that gets the data</param>
    public void Migrate(object oldData, IBusDataAccessSupporter bdas)
    {
      var components = oldData as Dictionary<string, object>;
      var data = (components != null ? components["DataManager"] : oldData) as byte[];
      if (data == null)
      {
        throw new ArgumentException("The data manager data has an unknown format.", "oldData");
      }
      using (var stream = new MemoryStream(data))
      {
        bdas.Load(stream);
      }
    }
  }
}
