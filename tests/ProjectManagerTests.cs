/*
 * xUnit tests that join a ProjectManager to a bus data access supporter and three
 * ProjectComponents, as the example does, and record every message sent. Each test gets its own
 * temporary folder, which Dispose deletes. Helpers build objects of the manager's private file
 * classes by reflection and write them gzip-compressed with BinaryFormatter, optionally through a
 * binder that writes a renamed type name. Other helpers produce serialized supporter bytes. The
 * tests cover the round trip, migration and backup of old files, clearing, change tracking, error
 * reporting and type rebinding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using torneTec.Bus.Common.BusDataAccessSupporter;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using Xunit;

namespace ProjectManager.Tests
{
  /// <summary>
  /// Code generator data of today, which older files hold under an old type name.
  /// </summary>
  [Serializable]
  public class GeneratorSettings
  {
    public string Target = "C code";
  }

  /// <summary>
  /// A generic class with a nested class, whose type name holds the nested name after the argument count.
  /// </summary>
  public class GenericSettings<T>
  {
    [Serializable]
    public class Nested
    {
    }
  }

  /// <summary>
  /// Tests the jobs of the project manager, joined as the example joins it.
  /// </summary>
  public class ProjectManagerTests : IDisposable
  {
    /// <summary>
    /// RenamingBinder writes this name and RenamingComponent maps it back, so both must use the
    /// same string.
    /// </summary>
    private const string OldTypeName = "ProjectManager.Tests.OldGeneratorSettings";

    /// <summary>
    /// xUnit builds a new instance of the class for each test, so each test gets a fresh folder
    /// with the prefix "pm".
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("pm").FullName;
    private readonly BusDataAccessSupporter bdas = new BusDataAccessSupporter();
    private readonly ProjectComponent dataManager = new ProjectComponent();
    private readonly ProjectComponent kMatrix = new ProjectComponent();
    private readonly ProjectComponent codeGenerators = new ProjectComponent();
    /// <summary>
    /// The sender is dropped; tests only look at the id, the priority and the arguments.
    /// </summary>
    private readonly List<(MessageIDList Id, MessagePriority Priority, object[] Args)> messages = new List<(MessageIDList, MessagePriority, object[])>();
    private readonly IProjectManagerController projectManager;

    /// <summary>
    /// A code generator component that maps the old type name to GeneratorSettings.
    /// </summary>
    private class RenamingComponent : ProjectComponent
    {
      public override Type GetDeserializationType(AssemblyName assemblyName, string typeName)
      {
        // Any other name gives null, as the base component does.
        return typeName == OldTypeName ? typeof(GeneratorSettings) : null;
      }
    }

    /// <summary>
    /// Writes GeneratorSettings under the old type name.
    /// </summary>
    private class RenamingBinder : SerializationBinder
    {
      /// <summary>
      /// A null name leaves the formatter's default, so only GeneratorSettings is written under
      /// another name.
      /// </summary>
      public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
      {
        assemblyName = null;
        typeName = serializedType == typeof(GeneratorSettings) ? OldTypeName : null;
      }

      /// <summary>
      /// The binder is only given to the formatter for writing, so reading never reaches this.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        throw new NotSupportedException();
      }
    }

    public ProjectManagerTests()
    {
      projectManager = NewProjectManager(codeGenerators);
    }

    public void Dispose()
    {
      Directory.Delete(folder, true);
    }

    /// <summary>
    /// Every manager shares the same supporter, the same two other components and the same message
    /// list; only the code generator component varies.
    /// </summary>
    private IProjectManagerController NewProjectManager(ProjectComponent codeGeneratorComponent)
    {
      return new torneTec.FlexRayMM.ProjectManager.ProjectManager(dataManager, kMatrix, codeGeneratorComponent,
        (id, priority, sender, args) => messages.Add((id, priority, args)), bdas);
    }

    private DataContainer KMatrixData
    {
      get { return (DataContainer)bdas.FlexRayDataModel.KMatrixData(null); }
    }

    /// <summary>
    /// Gives the arguments of all recorded messages with this id, in the order they were sent.
    /// </summary>
    private IEnumerable<object[]> ArgsOf(MessageIDList id)
    {
      return messages.Where(m => m.Id == id).Select(m => m.Args);
    }

    /// <summary>
    /// Creates an object of the named private class of ProjectManager.
    /// </summary>
    private static object NewFileObject(string className, params object[] args)
    {
      // NonPublic finds the private nested class, and the non-public flags allow a non-public
      // constructor; args choose the constructor, for example the version "3.0".
      Type type = typeof(torneTec.FlexRayMM.ProjectManager.ProjectManager).GetNestedType(className, BindingFlags.NonPublic);
      return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }

    /// <summary>
    /// GetField without flags finds only public fields, so a public property is set otherwise.
    /// </summary>
    private static void Set(object target, string member, object value)
    {
      Type type = target.GetType();
      if (type.GetField(member) != null)
      {
        type.GetField(member).SetValue(target, value);
      }
      else
      {
        type.GetProperty(member).SetValue(target, value);
      }
    }

    /// <summary>
    /// Every call writes "written.fpr" in the folder, so a later call overwrites the file of an
    /// earlier one. A null binder keeps the default type names.
    /// </summary>
    private string WriteProjectFile(object fileObject, SerializationBinder binder = null)
    {
      string file = Path.Combine(folder, "written.fpr");
      using (var stream = new GZipStream(File.Create(file), CompressionMode.Compress))
      {
        new BinaryFormatter { Binder = binder }.Serialize(stream, fileObject);
      }
      return file;
    }

    /// <summary>
    /// Elements get ids 0, 1 and so on; the bytes are what the supporter's Save writes, the form
    /// that FlexRayProjectMigrator.Migrate reads as byte[].
    /// </summary>
    private byte[] SupporterData(params string[] kMatrixElements)
    {
      var supporter = new BusDataAccessSupporter();
      foreach (string element in kMatrixElements)
      {
        ((DataContainer)supporter.FlexRayDataModel.KMatrixData(null)).Add(element);
      }
      var stream = new MemoryStream();
      supporter.Save(stream);
      return stream.ToArray();
    }

    [Fact]
    public void SaveAsClearAndLoadBringTheProjectBack()
    {
      string file = Path.Combine(folder, "project.fpr");
      KMatrixData.Add("Frame_1");
      KMatrixData.Add("Signal_1");
      codeGenerators.DataObject = new Dictionary<string, List<int>> { { "C code", new List<int> { 1, 2 } } };
      // Set so that the IsChanged check after the load shows that loading resets it.
      codeGenerators.IsChanged = true;

      Assert.True(projectManager.SaveAs(file));
      projectManager.Clear();
      Assert.Null(codeGenerators.DataObject);
      Assert.True(projectManager.Load(file));

      Assert.Equal(file, projectManager.CurrentProjectName);
      Assert.False(projectManager.IsChanged);
      Assert.Equal(new List<int> { 1, 2 }, ((Dictionary<string, List<int>>)codeGenerators.DataObject)["C code"]);
      // After a load the data manager holds the supporter itself, and the K-Matrix component holds
      // the supporter's current container.
      Assert.Same(bdas, dataManager.DataObject);
      Assert.Same(KMatrixData, kMatrix.DataObject);
      Assert.Equal(new[] { "Frame_1", "Signal_1" }, KMatrixData.Elements.Values);
      // nextId is not serialized, so a loaded container starts at 0, and adding would hit the
      // duplicate key 0. The id 2 is only given if ids were synchronized after the load: the
      // highest key 1 plus 1.
      Assert.Equal(2, KMatrixData.Add("Frame_2"));
    }

    [Fact]
    public void OldProjectFileIsMigratedAndBackedUpOnTheNextSave()
    {
      object oldFile = NewFileObject("FileDataObject");
      Set(oldFile, "DataManagerData", SupporterData("Frame_1"));
      Set(oldFile, "FIBEXData", "FIBEX");
      Set(oldFile, "CodeGenerators", new List<string> { "C code" });
      Set(oldFile, "GUIData", "GUI");
      string file = Path.Combine(folder, "old", "project.fpr");
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      // Moved into its own folder so that the later WriteProjectFile call can't overwrite it.
      File.Move(WriteProjectFile(oldFile), file);

      Assert.True(projectManager.Load(file));
      Assert.Equal(new[] { "Frame_1" }, KMatrixData.Elements.Values);
      Assert.Equal("FIBEX", kMatrix.DataObject);
      Assert.Equal(new List<string> { "C code" }, codeGenerators.DataObject);

      // The first save after a migration must report exactly one backup, with the backup path as
      // its first argument. The second save must add no further backup message.
      Assert.True(projectManager.Save());
      string backup = (string)Assert.Single(ArgsOf(MessageIDList.INFO_CREATED_BACKUP_FLEXRAY_PROJECTMANAGER))[0];
      Assert.True(File.Exists(backup));
      Assert.True(projectManager.Save());
      Assert.Single(ArgsOf(MessageIDList.INFO_CREATED_BACKUP_FLEXRAY_PROJECTMANAGER));

      Set(oldFile, "GUIData", null);
      // A string is not byte[], so Migrate throws ArgumentException, and the load is expected to
      // answer false with a version warning.
      Set(oldFile, "DataManagerData", "no data manager data");
      Assert.False(projectManager.Load(WriteProjectFile(oldFile)));
      Assert.Contains(messages, m => m.Id == MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER && m.Priority == MessagePriority.WARNING);
    }

    [Fact]
    public void ClearEmptiesTheComponentsAndForgetsTheName()
    {
      string file = Path.Combine(folder, "project.fpr");
      codeGenerators.DataObject = "C code";
      Assert.True(projectManager.SaveAs(file));
      int cleared = 0;
      // Subscribed after SaveAs, so only the Clear is counted.
      projectManager.DataSetOrClearedEvent += (sender, e) => cleared++;

      projectManager.Clear();

      Assert.Null(codeGenerators.DataObject);
      Assert.Null(projectManager.CurrentProjectName);
      // The cleared message names the file that was current before the Clear.
      Assert.Equal(file, Assert.Single(ArgsOf(MessageIDList.INFO_CLEARED_FLEXRAY_PROJECTMANAGER))[0]);
      Assert.Equal(1, cleared);
    }

    [Fact]
    public void ChangesAreTrackedUntilTheNextSave()
    {
      var changes = new List<bool>();
      int nameChanges = 0;
      // The method group fits IsChangedPropertyChanged, so each new value of IsChanged is
      // recorded.
      projectManager.IsChangedPropertyChangedEvent += changes.Add;
      projectManager.CurrentProjectNameChangedEvent += (sender, e) => nameChanges++;

      kMatrix.IsChanged = true;
      Assert.True(projectManager.IsChanged);
      Assert.Equal(new[] { true }, changes);

      Assert.True(projectManager.SaveAs(Path.Combine(folder, "project.fpr")));
      Assert.False(projectManager.IsChanged);
      // The name changes once, from none to the saved path.
      Assert.Equal(1, nameChanges);
    }

    [Fact]
    public void ErrorsAreReportedAndAnsweredWithFalse()
    {
      string notGzip = Path.Combine(folder, "text.fpr");
      File.WriteAllText(notGzip, "no project");
      // The cases are: a missing file, an empty path, a NUL character, a text file that is not
      // gzip, and gzip data that holds a string instead of a file object.
      var loads = new[]
      {
        (Path.Combine(folder, "missing.fpr"), MessageIDList.ERROR_FILE_NOT_FOUND_FLEXRAY_PROJECTMANAGER),
        ("", MessageIDList.ERROR_EMPTY_PATH_FLEXRAY_PROJECTMANAGER),
        (Path.Combine(folder, "a\0b.fpr"), MessageIDList.ERROR_INVALID_CHARACTER_FLEXRAY_PROJECTMANAGER),
        (notGzip, MessageIDList.ERROR_INVALID_FILE_FORMAT),
        (WriteProjectFile("no project"), MessageIDList.ERROR_INVALID_FILE_FORMAT),
      };
      foreach (var (path, error) in loads)
      {
        // Cleared for each case, so Contains checks only the messages of that load.
        messages.Clear();
        Assert.False(projectManager.Load(path));
        Assert.Contains(messages, m => m.Id == error && m.Priority == MessagePriority.ERROR);
      }

      Assert.False(projectManager.SaveAs(Path.Combine(folder, "missing", "project.fpr")));
      Assert.Contains(messages, m => m.Id == MessageIDList.ERROR_DIRECTORY_NOT_FOUND_FLEXRAY_PROJECTMANAGER);
      // Save is expected to throw, not answer false, since no SaveAs in this test succeeded.
      Assert.Throws<NotSupportedException>(() => projectManager.Save());
      var nullArgument = Assert.Throws<ArgumentNullException>(() =>
        new torneTec.FlexRayMM.ProjectManager.ProjectManager(dataManager, null, codeGenerators, (id, priority, sender, args) => { }, bdas));
      // A null K-Matrix component is reported under the parameter name "FIBEX".
      Assert.Equal("FIBEX", nullArgument.ParamName);
    }

    [Fact]
    public void RenamedTypesAreBoundThroughTheComponents()
    {
      object fileObject = NewFileObject("FileSerializationObject", "3.0");
      Set(fileObject, "PalladionData", SupporterData());
      Set(fileObject, "CodeGeneratorData", new GeneratorSettings());
      string file = WriteProjectFile(fileObject, new RenamingBinder());

      // The default component returns null for the old name, so the load fails and the warning
      // carries that name as its first argument.
      Assert.False(projectManager.Load(file));
      Assert.Equal(OldTypeName, Assert.Single(ArgsOf(MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER))[0]);

      var renamingComponent = new RenamingComponent();
      Assert.True(NewProjectManager(renamingComponent).Load(file));
      Assert.IsType<GeneratorSettings>(renamingComponent.DataObject);

      // Nested generic arguments and a class nested in a generic class give type names with
      // brackets and "+". These objects must come back as the same types through the plain
      // component.
      codeGenerators.DataObject = new List<object> { new Dictionary<string, List<int>[]>(), new GenericSettings<int>.Nested() };
      Assert.True(projectManager.SaveAs(Path.Combine(folder, "project.fpr")));
      Assert.True(projectManager.Load(projectManager.CurrentProjectName));
      Assert.Equal(new[] { typeof(Dictionary<string, List<int>[]>), typeof(GenericSettings<int>.Nested) },
        ((List<object>)codeGenerators.DataObject).Select(o => o.GetType()));
    }
  }
}
