/*
 * Builds one bus data access supporter and three project components and hands them, with a message
 * function that prints to the console, to the project manager. It then fills the K-Matrix and the
 * code generator list, saves to the given path, clears, loads the same path and prints what the
 * supporter and the component hold afterwards. The exit code is 2 for wrong arguments, 1 if the
 * save or the load answered false, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using torneTec.Bus.Common.BusDataAccessSupporter;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;

namespace Example
{
  /// <summary>
  /// Saves a small project to the file given as argument, clears it, loads it and prints what came back.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// The entry point.
    /// </summary>
    public static int Main(string[] args)
    {
      if (args.Length != 1)
      {
        Console.WriteLine("usage: dotnet run --project example -- FILE");
        return 2;
      }
      var bdas = new BusDataAccessSupporter();
      var dataManager = new ProjectComponent();
      var kMatrix = new ProjectComponent();
      var codeGenerators = new ProjectComponent();
      IProjectManagerController projectManager = new torneTec.FlexRayMM.ProjectManager.ProjectManager(dataManager, kMatrix, codeGenerators,
        (id, priority, sender, messageArgs) => Console.WriteLine("{0} {1} {2}", priority, id, string.Join(" ", messageArgs)), bdas);

      // The interface gives only SynchronizeIds, so the container is cast to reach Add; the two
      // adds get ids 0 and 1.
      var kMatrixData = (DataContainer)bdas.FlexRayDataModel.KMatrixData(null);
      kMatrixData.Add("Frame_1");
      kMatrixData.Add("Signal_1");
      codeGenerators.DataObject = new List<string> { "C code", "AUTOSAR" };

      bool done = projectManager.SaveAs(args[0]);
      projectManager.Clear();
      // A compound & on bool evaluates both sides, so Load runs even after a failed save, and done
      // stays false if either failed.
      done &= projectManager.Load(args[0]);

      // The container is fetched again because the supporter's Load replaces its whole model, so
      // kMatrixData still points at the container from before the load.
      foreach (var element in ((DataContainer)bdas.FlexRayDataModel.KMatrixData(null)).Elements)
      {
        Console.WriteLine("K-Matrix element {0}: {1}", element.Key, element.Value);
      }
      Console.WriteLine("Code generators: {0}", string.Join(", ", (List<string>)codeGenerators.DataObject));
      return done ? 0 : 1;
    }
  }
}
