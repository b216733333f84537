using System;
using System.Collections.Generic;
using System.IO;
using torneTec.Bus.Common.BusDataAccessSupporter;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using Xunit;

namespace ProjectManager.Tests
{
  /// <summary>
  /// Tests the jobs of the project manager, joined as the example joins it.
  /// </summary>
  public class ProjectManagerTests : IDisposable
  {
    private readonly string folder = Directory.CreateTempSubdirectory("pm").FullName;
    private readonly BusDataAccessSupporter bdas = new BusDataAccessSupporter();
    private readonly ProjectComponent dataManager = new ProjectComponent();
    private readonly ProjectComponent kMatrix = new ProjectComponent();
    private readonly ProjectComponent codeGenerators = new ProjectComponent();
    private readonly List<(MessageIDList Id, MessagePriority Priority, object[] Args)> messages = new List<(MessageIDList, MessagePriority, object[])>();
    private readonly IProjectManagerController projectManager;

    public ProjectManagerTests()
    {
      projectManager = new torneTec.FlexRayMM.ProjectManager.ProjectManager(dataManager, kMatrix, codeGenerators,
        (id, priority, sender, args) => messages.Add((id, priority, args)), bdas);
    }

    public void Dispose()
    {
      Directory.Delete(folder, true);
    }

    private DataContainer KMatrixData
    {
      get { return (DataContainer)bdas.FlexRayDataModel.KMatrixData(null); }
    }

    [Fact]
    public void SaveAsClearAndLoadBringTheProjectBack()
    {
      string file = Path.Combine(folder, "project.fpr");
      KMatrixData.Add("Frame_1");
      KMatrixData.Add("Signal_1");
      codeGenerators.DataObject = new Dictionary<string, List<int>> { { "C code", new List<int> { 1, 2 } } };
      codeGenerators.IsChanged = true;

      Assert.True(projectManager.SaveAs(file));
      projectManager.Clear();
      Assert.Null(codeGenerators.DataObject);
      Assert.True(projectManager.Load(file));

      Assert.Equal(file, projectManager.CurrentProjectName);
      Assert.False(projectManager.IsChanged);
      Assert.Equal(new List<int> { 1, 2 }, ((Dictionary<string, List<int>>)codeGenerators.DataObject)["C code"]);
      Assert.Same(bdas, dataManager.DataObject);
      Assert.Same(KMatrixData, kMatrix.DataObject);
      Assert.Equal(new[] { "Frame_1", "Signal_1" }, KMatrixData.Elements.Values);
      Assert.Equal(2, KMatrixData.Add("Frame_2"));
    }
  }
}
