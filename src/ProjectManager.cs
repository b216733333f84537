using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using System.Runtime.Serialization;
using System.IO;
using System.IO.Compression;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using System.Reflection;

namespace torneTec.FlexRayMM.ProjectManager
{
  /// <summary>
  /// The implementation of the IProjectManager Interface.
  /// </summary>
  public class ProjectManager : IProjectManagerController
  {

    /// <summary>
    /// Nested type of the project format used up to 1.4.1, kept only so those files can still be
    /// read. The binary formatter matches fields by name, so renaming or removing any of these
    /// fields breaks loading of such files.
    /// </summary>
    [Serializable]
    private class FileDataObject
    {
      /// <summary>
      /// The field is kept so that old files that still carry GUI data deserialize. When it is
      /// non-null, ReadFileDataObject hands it to the migrator together with the data manager data.
      /// </summary>
      [Obsolete("In the new version, there is no more GUIData. The settings are saved in the DataManagerData/BDAS.")]
      public object GUIData;
      public object DataManagerData;
      public object FIBEXData;
      public object CodeGenerators;
    }

    /// <summary>
    /// Current file format. It implements ISerializable, so the string keys below, not the member
    /// names, define the format. The keys in GetObjectData and in the deserialization constructor
    /// must stay identical.
    /// </summary>
    [Serializable]
    private class FileSerializationObject: ISerializable
    {
      #region constants

      public FileSerializationObject(string version)
      {
        Version = version;
      }
      protected FileSerializationObject(SerializationInfo info, StreamingContext context)
      {
        // PalladionData and CodeGeneratorData are required. A file without them makes GetValue
        // throw, and that aborts the whole load.
        PalladionData = (byte[])info.GetValue("FileSerializationObject_PalladionData", typeof(byte[]));
        CodeGeneratorData = info.GetValue("FileSerializationObject_CodeGeneratorData", typeof(object));
        try
        {
          // Files without a K-matrix entry still load. The missing key is turned into null, and
          // ReadFileDataObject then takes the K-matrix from the loaded BDAS.
          KMatrixData = info.GetValue("FileSerializationObject_KMatrixData", typeof(object));
        }
        catch
        {
          KMatrixData = null;
        }
        try
        {
          Version = info.GetString("FileSerializationObject_VERSION");
        }
        catch
        {
          // A file without a version entry is treated as the current VERSION of the outer class.
          Version = VERSION;
        }
      }

      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        info.AddValue("FileSerializationObject_VERSION", Version);
        info.AddValue("FileSerializationObject_CodeGeneratorData", CodeGeneratorData);
        info.AddValue("FileSerializationObject_PalladionData", PalladionData);
        info.AddValue("FileSerializationObject_KMatrixData", KMatrixData);

      }

      #endregion constants

      #region public



      public object CodeGeneratorData
      {
        get;
        set;
      }

      public object KMatrixData
      {
        get;
        set;
      }

      public byte[] PalladionData
      {
        get;
        set;
      }
      /// <summary>
      /// Only the constructors assign the version. Saving always writes VERSION.
      /// </summary>
      public string Version
      {
        get;
        private set;
      }
      #endregion

    }

    /// <summary>
    /// A Serialize Binder who enables to deserialize old project files.
    /// </summary>
    private class ProjectSerializationBinder : SerializationBinder
    {
      #region private members
      private IProjectComponent[] projectComponents;
      private MessageManager.Interfaces.SendMessage sendMessage;
      private Type fileDataObjectType;
      #endregion
      /// <summary>
      /// Construction
      /// </summary>
      /// <param name="projectComponents">The project components which we want to manage the serialization/deserialization</param>
      /// <param name="fileDataObjectType">the type which should be used if we want to load an old project file (1.4.1 or less)</param>
      public ProjectSerializationBinder(IProjectComponent[] projectComponents, Type fileDataObjectType, MessageManager.Interfaces.SendMessage sendMessage)
      {
        this.projectComponents = projectComponents;
        this.sendMessage = sendMessage;
        this.fileDataObjectType = fileDataObjectType;
      }


      /// <summary>
      /// This function enables to deserialize objects to the correct types.
      /// </summary>
      /// <param name="assemblyName">The assembly name where the object was located inside.</param>
      /// <param name="typeName">The complex name of the object type.</param>
      /// <returns>return the new type if we could determine a new type, else use the normal deserialization.</returns>
      public Type BindToNormalType(string assemblyName, string typeName)
      {
        // The pre-1.4.1 top-level type is redirected to the type passed in, so old project files
        // bind to FileDataObject even if its location changes.
        if (typeName.Equals("torneTec.FlexRayMM.ProjectManager.ProjectManager+FileDataObject") && new AssemblyName(assemblyName).Name.Equals("torneTec.FlexRayMM.ProjectManager"))
        {// for ProjectFiles 1.3 and less
          return fileDataObjectType;
        }

        // Components are asked in the order DataManager, FIBEX, CodeGenerators, as fixed in the
        // constructor. The first non-null answer wins, so an earlier component can shadow a later
        // one for the same type name.
        foreach (var pc in this.projectComponents)
        {
          var currentType = pc.GetDeserializationType(new AssemblyName(assemblyName), typeName);
          if (currentType != null)
            return currentType;
        }

        Type type = null;

        try
        {
          type = Type.GetType(typeName + "," + assemblyName);
        }
        catch (TypeLoadException)
        {
          type = null;
        }
        catch (System.IO.FileLoadException)
        {
          type = null;
        }

        // An unresolvable type warns with its name and then aborts deserialization.
        // OpenReadAndCloseFile catches the SerializationException directly, or inside a
        // TargetInvocationException.
        if (type == null)
        {
          this.sendMessage(MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.WARNING, this, typeName);
          throw new SerializationException(MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER.ToString());
        }

        return type;
      }

      /// <summary>
      /// This function enables to deserialize old objects. Overriden for .net 3.5 support.
      /// </summary>
      /// <param name="assemblyName">The assembly name where the object was located inside.</param>
      /// <param name="typeName">The complex name of the object type.</param>
      /// <returns>return the new type if we could determine a new type, else use the normal deserialization.</returns>
      public override Type BindToType(string assemblyName, string typeName)
      {
        // BindToNormalType is handed over as the resolver for the individual type names.
        return ComplexTypeHelper.GetComplexType(typeName, assemblyName, BindToNormalType);
      }

    }


    #region private members
    /// <summary>
    /// The version-information
    /// </summary>
    private const string VERSION = "3.0";

    /// <summary>
    /// The extension for backup files.
    /// </summary>
    private const string m_BackupExtension = "_backup";
    /// <summary>
    /// The extension for backup files that are created before an project update.
    /// </summary>
    private const string m_PreUpdateExtension = "_beforeUpdate";

    /// <summary>
    /// The subcomponents Datamanager, FIBEX and Codegenerator
    /// </summary>
    private IChangableProjectComponent m_DataManager;
    private IChangableProjectComponent m_FIBEX;
    private IChangableProjectComponent m_CodeGenerators;

    /// <summary>
    /// Funcktion to call to send messages
    /// </summary>
    private MessageManager.Interfaces.SendMessage m_MessageSendingFunction;
    /// <summary>
    /// The formater who is responsible for the file access.
    /// </summary>
    private IFormatter m_Formatter;

    /// <summary>
    /// The filename of the currently set Project file. Is null by default.
    /// </summary>
    private string m_CurrentProjectFileName;

    /// <summary>
    /// Returns true if the state of any component changed since last loading (initial: false).
    /// </summary>
    private bool m_IsChanged;

    /// <summary>
    /// if true, we create a backup before we save the old project file.
    /// </summary>
    private bool m_BackupFile;
    private IBusDataAccessSupporter BDAS;
    #endregion private members

    #region contructors
    /// <summary>
    /// The normal constructor.
    /// </summary>
    public ProjectManager(IChangableProjectComponent DataManager, IChangableProjectComponent FIBEX,
                              IChangableProjectComponent CodeGenerators,
                              MessageManager.Interfaces.SendMessage MessageSendingFunction, IBusDataAccessSupporter bdas)
    {
      // The catch rethrows with only the parameter name, so callers see which component was null.
      // The original stack trace is not kept.
      try
      {
        this.BDAS = bdas;
        m_DataManager = GetObjectIfNotNull<IChangableProjectComponent>(DataManager, "DataManager");
        m_FIBEX = GetObjectIfNotNull<IChangableProjectComponent>(FIBEX, "FIBEX");
        m_CodeGenerators = GetObjectIfNotNull<IChangableProjectComponent>(CodeGenerators, "CodeGenerators");
        m_MessageSendingFunction = GetObjectIfNotNull<torneTec.FlexRayMM.MessageManager.Interfaces.SendMessage>(MessageSendingFunction, "MessageSendingFunction");
        // The field is already null here, so the setter raises no CurrentProjectNameChangedEvent
        // during construction.
        CurrentProjectName = null;
        
        // This runs before the handlers are subscribed, so resetting the component flags cannot
        // re-enter ProjectComponent_IsChangedPropertyChangedEvent.
        SetInitialState();
        
        m_DataManager.IsChangedPropertyChangedEvent += new IsChangedPropertyChanged(ProjectComponent_IsChangedPropertyChangedEvent);
        m_FIBEX.IsChangedPropertyChangedEvent+= new IsChangedPropertyChanged(ProjectComponent_IsChangedPropertyChangedEvent);
        m_CodeGenerators.IsChangedPropertyChangedEvent+= new IsChangedPropertyChanged(ProjectComponent_IsChangedPropertyChangedEvent);
      }
      catch (ArgumentNullException ex)
      {
        throw new ArgumentNullException(ex.ParamName);
      }

      m_Formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      // This order also sets the order in which the binder consults the components.
      m_Formatter.Binder = new ProjectSerializationBinder(new IProjectComponent[] { m_DataManager, m_FIBEX, m_CodeGenerators }, typeof(ProjectManager.FileDataObject), m_MessageSendingFunction);


    }

    /// <summary>
    /// NewState is ignored. The combined flag is recomputed from all three components, and the
    /// event fires only when the combined value flips.
    /// </summary>
    void ProjectComponent_IsChangedPropertyChangedEvent(bool NewState)
    {
      // The non-short-circuit OR reads all three IsChanged getters every time.
      bool isChanged = (m_CodeGenerators.IsChanged | m_FIBEX.IsChanged | m_DataManager.IsChanged);

      if (isChanged != m_IsChanged)
      {
          m_IsChanged = isChanged;
          OnIsChangedPropertyChangedEvent(m_IsChanged);
      }
    }
    #endregion contructors

    #region public members
    /// <summary>
    /// Clears all subcomponents using their Clear Methods, sets CurrentProjectName to null.
    /// </summary>
    public void Clear()
    {
      string OldCurrentProjectName = CurrentProjectName;
      ClearAllComponents(); //Clearing the project first, because otherwise when it would be cleared by 
      // setting CurrentProjectName (because some component bindings could reset the variable after the 
      // cleaning), then ProjetDirectory wouldn't be set and user interface could crash. 
      CurrentProjectName = null;
      // The name is captured before the reset, so the message names the project that was cleared.
      SendMessage(MessageManager.Interfaces.MessageIDList.INFO_CLEARED_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY, OldCurrentProjectName);
      OnDataSetOrCleared();
      SetInitialState();    
    }

    //test if project has been changed since last load/save
    public bool IsChanged
    {
      get
      {
        return (m_CodeGenerators.IsChanged | m_FIBEX.IsChanged | m_DataManager.IsChanged);
      }
    }

    public bool Load(string FilePath)
    {
      if (FilePath == null)
      {
        throw new System.ArgumentNullException("FilePath");
      }

      SendMessage(MessageManager.Interfaces.MessageIDList.INFO_LOADING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY, FilePath);

      // OpenReadAndCloseFile reports its own specific error messages. The two messages in the else
      // branch are sent in addition to them.
      if (OpenReadAndCloseFile(FilePath))
      {
        OnDataSetOrCleared();
        //now project has been completely loaded
        //set it back to unchanged
        m_DataManager.IsChanged = false;
        m_CodeGenerators.IsChanged = false;
        m_IsChanged = false;

        CurrentProjectName = FilePath;
        SendMessage(MessageManager.Interfaces.MessageIDList.INFO_LOADED_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY,FilePath);
        return true;
      }
      else
      {
        // Reading can fail after some components were already assigned from the file, so
        // everything is cleared again to avoid a half-loaded project.
        this.ClearAllComponents();
        OnDataSetOrCleared();//Open UI again
        CurrentProjectName = null;
        SendFinalLoadingErrorMessage();
        SendMessage(MessageManager.Interfaces.MessageIDList.ERROR_LOADING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY,FilePath);
        return false;
      }
    }

    public bool SaveAs(string FilePath)
    {
      if (FilePath == null)
      {
        throw new System.ArgumentNullException("FilePath");
      }

      // A backup is made only when overwriting the currently open file after an old-format project
      // was loaded (m_BackupFile). Example: C:\p\a.frp is copied to C:\p\backup\a_backup.frp. The
      // third argument of File.Copy overwrites an earlier backup.
      if (FilePath == CurrentProjectName && m_BackupFile)
      {
        string backupFileDirectory = System.IO.Path.GetDirectoryName(FilePath);
        string backupFileName = System.IO.Path.GetFileNameWithoutExtension(FilePath);
        string backupFileExtension = System.IO.Path.GetExtension(FilePath);
        string backupFilePath = backupFileDirectory + @"\backup\" + backupFileName + m_BackupExtension + backupFileExtension;
        try
        {
            if (!System.IO.Directory.Exists(backupFileDirectory + @"\backup"))
            {
                System.IO.Directory.CreateDirectory(backupFileDirectory + @"\backup");
            }
            System.IO.File.Copy(FilePath, backupFilePath, true);
            SendMessage(MessageManager.Interfaces.MessageIDList.INFO_CREATED_BACKUP_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_LOW_PRIORITY, backupFilePath);
        }
        catch (UnauthorizedAccessException)
        {
            SendMessage(MessageManager.Interfaces.MessageIDList.ERROR_AUTHORIZED_BACKUP_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, backupFilePath);
            return false;
        }
      }

      SendMessage(MessageManager.Interfaces.MessageIDList.INFO_SAVING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY,FilePath);
      if (CreateWriteAndCloseFile(FilePath))
      {
          // Flags are reset only after a successful write. A failed save leaves IsChanged as it
          // was.
          SetInitialState();
          this.CurrentProjectName = FilePath;
          SendMessage(MessageManager.Interfaces.MessageIDList.INFO_SAVED_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY,FilePath);
          return true;
      }
      else
      {
        SendFinalSavingErrorMessage();
        SendMessage(MessageManager.Interfaces.MessageIDList.ERROR_SAVING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.INFO_HIGH_PRIORITY,FilePath);
        return false;
      }
    }

    public bool Save()
    {
      if (this.CurrentProjectName != null)
      {
        return SaveAs(this.CurrentProjectName);
      }
      else
      {
        // Save needs a project name from an earlier Load or SaveAs.
        throw new System.NotSupportedException();
      }
    }
    #endregion members

    #region public properties

    public string CurrentProjectName
    {
      get
      {
        return m_CurrentProjectFileName;
      }
      private set
      {//9.12.09 added to avoid additional messages (-> Status messages for proj.files in wrong order)
        // The event is raised only on an actual change, so saving to the same path does not raise
        // it again.
        if (m_CurrentProjectFileName != value)
        {
          m_CurrentProjectFileName = value;
          OnCurrentProjectNameChanged();
        }
      }
    }

    #endregion

    #region events

    public event torneTec.FlexRayMM.ProjectManager.Interfaces.CurrentProjectNameChanged CurrentProjectNameChangedEvent;
    public event torneTec.FlexRayMM.ProjectManager.Interfaces.IsChangedPropertyChanged IsChangedPropertyChangedEvent;
    public event System.EventHandler DataSetOrClearedEvent;

    #endregion events

    #region private members


    /// <summary>
    /// This function will call the Clear function for all subcomponents. 
    /// </summary>
    private void ClearAllComponents()
    {
      try
      {
        // If a component throws ArgumentNullException, later components are not cleared and
        // SetInitialState is skipped, because that exception is swallowed.
        m_CodeGenerators.ClearDataStructure();
        m_DataManager.ClearDataStructure();
        m_FIBEX.ClearDataStructure();
        SetInitialState();
      }
      catch (NullReferenceException nre)
      {
        throw new NullReferenceException("Unhandled NullReferenceEcxeption", nre);
      }
      catch (ArgumentNullException)
      {
      }
    }


    protected void OnCurrentProjectNameChanged()
    {
        if (this.CurrentProjectNameChangedEvent != null)
            this.CurrentProjectNameChangedEvent.Invoke(this, new EventArgs());
    }
    protected void OnIsChangedPropertyChangedEvent(bool NewValue)
    {
        if (this.IsChangedPropertyChangedEvent != null)
            this.IsChangedPropertyChangedEvent.Invoke(NewValue);
    }
    /// <summary>
    /// Notifies that the data set or the cleared state changed
    /// Necessary e.g. to disable the UI while the data set is not valid.
    /// </summary>
    protected void OnDataSetOrCleared()
    {
      if (DataSetOrClearedEvent != null)
      {
        this.DataSetOrClearedEvent(this, new System.EventArgs());
      }
    }

    /// <summary>
    /// The initial state is: IsChanged = false.
    /// </summary>
    private void SetInitialState()
    {
        this.m_DataManager.IsChanged = false;
        this.m_CodeGenerators.IsChanged = false;
        this.m_FIBEX.IsChanged = false;
        this.m_IsChanged = false;
    }


    /// <summary>
    /// Opens the given file, sets the data structure from the file using the formatter.
    /// Closes the file after calling the formatter-functions.
    /// </summary>
    /// <param name="FilePath"> The identifier of the file. </param>
    /// <returns>Return true if read successfull, false if an exception occured.</returns>
    private bool OpenReadAndCloseFile(string FilePath)
    {
      // Components are cleared before anything is read, so data from the previous project never
      // mixes with the new one.
      ClearAllComponents();
      System.IO.FileStream fStream = GetFileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

      // GetFileStream has already reported the reason when it returns null.
      if (fStream != null)
      {
        // Project files are gzip-compressed binary-formatter streams, matching
        // CreateWriteAndCloseFile.
        System.IO.Compression.GZipStream gStream = new System.IO.Compression.GZipStream(fStream, System.IO.Compression.CompressionMode.Decompress);

        try
        {
          // The filtered SerializationException catch must stay before the general one. Otherwise
          // a non-gzip file would be reported as a serialization error instead of an invalid file
          // format.
          Object fileDataObject = m_Formatter.Deserialize(gStream);
          return ReadFileDataObject(fileDataObject);
        }
        catch (SerializationException se) when (se.InnerException is System.IO.InvalidDataException)
        {
            // The BinaryFormatter package wraps the error of a stream that is not gzip-compressed.
            HandleInvalidDataException((System.IO.InvalidDataException)se.InnerException);
            return false;
        }
        catch(SerializationException se)
        {
            HandleSerializationException(se);
            return false;
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            // Exceptions thrown inside a deserialization constructor arrive wrapped. The inner
            // chain is searched for the first SerializationException so it gets the same message
            // as a direct one.
            for (Exception currentException = e.InnerException; currentException != null; currentException = currentException.InnerException)
            {
                if (currentException is SerializationException)
                {
                    HandleSerializationException((SerializationException)currentException);
                    return false;
                }
            }
            HandleUnknownException(e, "OpenReadAndCloseFile");
            return false;
        }
        catch (System.IO.InvalidDataException ide)
        {
            HandleInvalidDataException(ide);
            return false;
        }
        catch (System.IO.IOException ioe)
        {
            HandleIOException(ioe);
            return false;
        }
        catch (System.Text.DecoderFallbackException dfe)
        {
            HandleDecoderException(dfe);
            return false;
        }
        catch (System.Exception ue)
        {
            HandleUnknownException(ue, "OpenReadAndCloseFile");
            return false;
        }
        finally
        {
          gStream.Close();
          fStream.Close();
          gStream.Dispose();
        }
      }

      return false;
    }

    /// <summary>
    /// Creates the given file and stores every subelement using the formatter.
    /// Closes the file after calling the formatter-functions.
    /// </summary>
    /// <param name="FilePath"> The identifier of the new file. </param>
    private bool CreateWriteAndCloseFile(string FilePath)
    {
      // FileMode.Create truncates an existing file before serialization starts.
      System.IO.FileStream fStream = GetFileStream(FilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
      if (fStream != null)
      {
        System.IO.Compression.GZipStream gStream = new System.IO.Compression.GZipStream(fStream, System.IO.Compression.CompressionMode.Compress);
        Object fileDataObject = CreateFileDataObject(VERSION);
        try
        {
          // Only SerializationException is turned into false. Other exceptions propagate after the
          // finally block has closed the streams.
          m_Formatter.Serialize(gStream, fileDataObject);
        }
        catch (SerializationException se)
        {
          HandleSerializationException(se);
          return false;
        }
        finally
        {
          // The streams are flushed and closed before the method returns, so the gzip data is
          // complete on disk.
          gStream.Flush();
          gStream.Close();
          fStream.Close();
          gStream.Dispose();
          // This is reset in finally, so even a failed save clears the request. The backup is
          // attempted at most once per old-format load.
          m_BackupFile = false;
        }

        return true;
      }

      return false;
    }

    private void SendFinalSavingErrorMessage()
    {
      SendMessage(MessageIDList.ERROR_GENERIC_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR);
    }
    private void SendFinalLoadingErrorMessage()
    {
      SendMessage(MessageIDList.ERROR_READING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR);
    }

    /// <summary>
    /// Helper function for the serialization/deserialization of the Code generator, K-Matrix and Data manager project components.
    /// Create the data which should be serialized.
    /// </summary>
    /// <returns>The newly created data object.</returns>
    private object CreateFileDataObject(string version)
    {
      FileSerializationObject retval = new FileSerializationObject(version);
      System.IO.MemoryStream ms = new System.IO.MemoryStream();
      // The BDAS state is embedded as a byte array, and ReadFileDataObject feeds it back through
      // BDAS.Load.
      BDAS.Save(ms);
      retval.PalladionData = ms.ToArray();

      ms.Close();

      retval.KMatrixData = m_FIBEX.DataObject;
      retval.CodeGeneratorData = m_CodeGenerators.DataObject;


      return retval;
    }

    /// <summary>
    /// Helper function for the serialization/deserialization of the Code generator, K-Matrix and Data manager project components.
    /// Sets the read data object to the project responsible project components.
    /// </summary>
    /// <param name="DataObject">The Data object which should be read in.</param>
    /// <returns>Indicates if everything was ok.</returns>
    private bool ReadFileDataObject(Object DataObject)
    {
      // location records the step in progress and is passed with the version-problem warning when
      // an ArgumentException occurs.
      string location = "";
      FileSerializationObject fsObj = DataObject as FileSerializationObject;

      if (fsObj == null)
      {
        //we have the old Project format

        m_BackupFile = true;
        // m_BackupFile is set even if the object then proves not to be a FileDataObject.
        ProjectManager.FileDataObject oldObj = DataObject as ProjectManager.FileDataObject;
        if (oldObj == null)
        {
          SendMessage(MessageIDList.ERROR_INVALID_FILE_FORMAT, MessageManager.Interfaces.MessagePriority.ERROR);
          return false;
        }


        try
        {
          torneTec.Bus.Common.FlexRayProjectMigrator.FlexRayProjectMigrator migrator = new torneTec.Bus.Common.FlexRayProjectMigrator.FlexRayProjectMigrator(this.m_MessageSendingFunction);

          location = "DataModel";
          m_FIBEX.DataObject = oldObj.FIBEXData;


          location = "DataManager & User Interface";
          if (oldObj.GUIData != null)
          {
            var filerComponents = new Dictionary<string, object>();
            filerComponents.Add("DataManager", oldObj.DataManagerData);
            filerComponents.Add("GUIComponent", oldObj.GUIData);
            // location is overwritten before Migrate, so a failure in this branch reports
            // "Configuration".
            location = "Configuration";
            migrator.Migrate(filerComponents, BDAS);
            m_DataManager.DataObject = BDAS;
          }
          else
          {
            location = "Configuration";
            migrator.Migrate(oldObj.DataManagerData, BDAS);
            m_DataManager.DataObject = BDAS;
          }
          location = "CodeGenerators";
          m_CodeGenerators.DataObject = oldObj.CodeGenerators;
          return true;
        }
        catch (ArgumentException)
        {
            SendMessage(MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.WARNING,location);
          return false;
        }
        catch(KeyNotFoundException)
        {
          // A KeyNotFoundException sends no message here. Load only reports its generic loading
          // errors.
          return false;
        }
      }
      else
      {
        this.m_BackupFile = false;
      try
      {
          location = "BDAS";
          MemoryStream ms = new MemoryStream(fsObj.PalladionData);
          // BDAS must be loaded before its containers are read. SynchronizeIds runs on both
          // containers before any component receives them.
          BDAS.Load(ms);
          ms.Dispose();
          torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common.IDataContainer data;
          data = BDAS.FlexRayDataModel.KMatrixData(null);
          data.SynchronizeIds();
          data = BDAS.FlexRayDataModel.BusCfgData(null);
          data.SynchronizeIds();

          // A null entry also results when the key was missing from the file (see the
          // deserialization constructor).
          if (fsObj.KMatrixData != null)
          {
            m_FIBEX.DataObject = fsObj.KMatrixData;
          }
          else
          {
            m_FIBEX.DataObject = BDAS.FlexRayDataModel.KMatrixData(null);
          }
          // The data manager receives the BDAS instance itself.
          m_DataManager.DataObject = BDAS;
          location = "CodeGenerators";
          m_CodeGenerators.DataObject = fsObj.CodeGeneratorData;
          return true;
        }
      catch (ArgumentException)
      {
          SendMessage(MessageIDList.GUI_OPEN_VERSION_PROBLEM_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.WARNING,location);
          return false;
      }
      }
    }

    private void SendMessageForEmptyFilePathException()
    {
      SendMessage(MessageIDList.ERROR_EMPTY_PATH_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR);
    }

    private void SendMessageForInvalidCharException(string FilePath, int pos)
    {
      string argument;
      // The offending character is shown in parentheses. Example: "C:\a|b.txt" with pos 4 gives
      // "C:\a(|)b.txt". When pos is the last index, the tail part is omitted.
      if (pos + 1 < FilePath.Length)
      {
        argument = string.Format("{0}({1}){2}", FilePath.Substring(0, pos), FilePath[pos], FilePath.Substring(pos + 1));
      }
      else
      {
        argument = string.Format("{0}({1})", FilePath.Substring(0, pos), FilePath[pos]);
      }

      SendMessage(MessageIDList.ERROR_INVALID_CHARACTER_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, argument);
    }


    #region helper functions

    /// <summary>
    /// Returns the Parameter Object.
    /// Throws ArgumentNullException, if parameter Object is null.
    /// </summary>
    /// <param name="Comp">
    /// The Object which should be returned if it is not null.
    /// </param>
    /// <param name="ParamName">
    /// Name of the variable (will be used to set the 'ParamName' in the thrown exception)
    /// </param>
    /// <returns>
    /// The Parameter Object.
    /// </returns>
    private static T GetObjectIfNotNull<T>(T Comp, string ParamName)
    {
      if (Comp == null)
      {
        throw new System.ArgumentNullException(ParamName);
      }
      else
      {
        return Comp;
      }
    }

    /// <summary>
    /// Handles the exceptions that may occure when using the FileStream Constructor.
    /// </summary>
    /// <param name="FilePath">
    /// A string that contains the path of the file to work with.
    /// </param>
    /// <param name="Mode">
    /// A FileMode enumeration value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.
    /// </param>
    /// <param name="Access">
    /// A FileAccess enumeration value that specifies whether the file will be opened for Reading, Writing, or both.
    /// </param>
    /// <returns>
    /// Returns the requested FileStream or null, if the Filestream couldn't be created.
    /// </returns>
    private System.IO.FileStream GetFileStream(string FilePath, System.IO.FileMode Mode, System.IO.FileAccess Access)
    {
      try
      {
        // FileNotFound, DirectoryNotFound and PathTooLong derive from IOException. Their catches
        // must stay before the IOException catch, or they would get the generic I/O message.
        return new System.IO.FileStream(FilePath, Mode, Access);
      }
      catch (System.ArgumentException)
      {
        HandleArgumentException(FilePath);
      }
      catch (System.IO.FileNotFoundException e)
      {
        HandleFileNotFoundException(e);
      }
      catch (System.IO.DirectoryNotFoundException)
      {
        HandleDirectoryInvalidException();
      }
      catch (System.IO.PathTooLongException)
      {
        HandlePathToLongException();
      }
      catch (System.IO.IOException ex)
      {
        HandleIOException(ex);
      }
      catch (System.Security.SecurityException)
      {
        // SecurityException and UnauthorizedAccessException produce the same message.
        HandleSequrityException(FilePath);
      }
      catch (System.UnauthorizedAccessException)
      {
        HandleSequrityException(FilePath);
      }

      return null;
    }

    /// <summary>
    /// Invokes the m_MessageSendingFunction-Delegate with the given parameters.
    /// </summary>
    /// <param name="messageId">The Id of the Message</param>
    /// <param name="priority">The priority of the Message</param>
    /// <param name="args">The complete arguments of the Message</param>
    private void SendMessage(MessageIDList messageId, MessageManager.Interfaces.MessagePriority priority, params object[] args)
    {
      // This instance is always passed as the sender.
      this.m_MessageSendingFunction(messageId, priority,this, args);
    }

    #endregion helper functions

    #region handle exceptions

    private void HandleSerializationException(SerializationException SE)
    {
        SendMessage(MessageIDList.ERROR_SERIALIZING_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, SE);
    }


    private void HandleFileNotFoundException(System.IO.FileNotFoundException FNFE)
    {
       SendMessage(MessageIDList.ERROR_FILE_NOT_FOUND_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, FNFE.FileName);
    }


    private void HandleIOException(System.IO.IOException IOE)
    {
        SendMessage(MessageIDList.ERROR_IOEXCEPTION_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, IOE.Message, IOE);
    }
    private void HandleDecoderException(System.Text.DecoderFallbackException DFE)
    {
      SendMessage(MessageIDList.ERROR_INVALID_FILE_FORMAT, MessageManager.Interfaces.MessagePriority.ERROR, DFE.Message, DFE);
    }


    private void HandlePathToLongException()
    {
        SendMessage(MessageIDList.ERROR_PATH_TOO_LONG_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR);
    }


    private void HandleDirectoryInvalidException()
    {
        SendMessage(MessageIDList.ERROR_DIRECTORY_NOT_FOUND_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR);
    }


    private void HandleSequrityException(string FilePath)
    {
        SendMessage(MessageIDList.ERROR_SECURITY_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.ERROR, FilePath);
    }


    /// <summary>
    /// Called if the ArgumentException is raised when using the FileStream Object.
    /// </summary>
    /// <param name="FilePath">
    /// The FilePath that was given to the FileStream Object when raising the Exception
    /// </param>
    private void HandleArgumentException(string FilePath)
    {
      int invalidPos;
      // invalid path chars ?
      invalidPos = FilePath.IndexOfAny(System.IO.Path.GetInvalidPathChars());

      if (invalidPos < 0)
      {
        // invalid file name chars
        string fileName = System.IO.Path.GetFileName(FilePath);
        invalidPos = fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars());
        if (invalidPos >= 0)
        {
          // Converts the index within the file name to an index in the full path. Example: index 1
          // in a 3-character name inside a 10-character path gives 1 + 7 = 8.
          invalidPos += FilePath.Length - fileName.Length;
        }
      }

      if (invalidPos >= 0)
      {
        SendMessageForInvalidCharException(FilePath, invalidPos);
      }
      else
      {
        // An ArgumentException without any invalid character is reported as an empty path.
        SendMessageForEmptyFilePathException();
      }
    }

    private void HandleInvalidDataException(System.IO.InvalidDataException IDE)
    {
      SendMessage(MessageIDList.ERROR_INVALID_FILE_FORMAT, MessageManager.Interfaces.MessagePriority.ERROR, IDE);
    }

    private void HandleUnknownException(Exception ue, string methodName)
    {
        // The message, class name, method name and stack trace are passed in this order.
        SendMessage(MessageIDList.FATAL_GENERIC_FLEXRAY_PROJECTMANAGER, MessageManager.Interfaces.MessagePriority.FATAL, ue.Message, "ProjectManager", methodName, ue.StackTrace);
    }

    #endregion handle exceptions
    #endregion private members
  }
}
