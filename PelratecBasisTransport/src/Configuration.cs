/*
 * Keeps the application's sync settings in an XML file under the common application data folder
 * and shares them through one Configuration object. The first GetInstance call builds that object,
 * and its constructor calls Load. Load starts from a ConfigurationSettings whose sub-objects fill
 * in their own defaults. If the file exists, its contents replace those defaults; if it does not,
 * Load writes the defaults out through Save. Property setters change only the in-memory settings,
 * and nothing reaches disk until Save runs Serialize and writes the result, which sets the flag
 * that HasChanged reports once.
 */
using System;
using System.Xml;
using System.IO;

namespace Pelratec.BasisTransport
{
  public class Configuration
  {
    /// <summary>
    /// The {0} placeholder takes the CommonApplicationData folder path, and the format adds two
    /// subfolders and a trailing backslash; AppDataPath and ConfigPathAndFile both build on it.
    /// </summary>
    private const string CONFIG_PATH = "{0}\\Contoso Security\\Contoso Transport\\";

    private const string CONFIG_FILE_NAME = "BESTOfflineSeriesConfiguration.xml";
    public const string DEFAULT_TAG_FILE_NAME = "_BESTTransportSync.dat";
    public const string DEFAULT_DB_FILE_NAME = "BESTOfflineSeries.sdf";
    /// <summary>
    /// These int constants repeat the PrimarySyncOptions values so callers can compare them with
    /// the int that PrimarySyncOption returns.
    /// </summary>
    public const int SYNC_PRIMARY_MOBILE = (int)PrimarySyncOptions.MobileDevice;
    public const int SYNC_PRIMARY_SYNC_FILE = (int)PrimarySyncOptions.DiskFile;
    public const int SYNC_PRIMARY_USER_CHOOSE = (int)PrimarySyncOptions.UserSelect;
    private ConfigurationSettings m_configSettings;
    /// <summary>
    /// Taken by both Load and Save. Load calls Save while holding it, which works because a Monitor
    /// lock can be re-entered on the same thread.
    /// </summary>
    private object m_lock;

    public delegate void ConfigurationErrorEventHandler(Exception ex);

    /// <summary>
    /// Created lazily by GetInstance and then reused for the life of the process.
    /// </summary>
    private static Configuration m_config;

    public event ConfigurationErrorEventHandler ErrorOccurred;

    /// <summary>
    /// Private, so instances come only from GetInstance. Construction reads the file straight away.
    /// </summary>
    private Configuration()
    {
      m_lock = new object();
      Load();
    }

    /// <summary>
    /// Only the first call builds the object and reads the file. Later calls return the same object
    /// without rereading disk, so callers must call Load to pick up outside edits.
    /// </summary>
    public static Configuration GetInstance()
    {
      if (m_config == null)
      {
        m_config = new Configuration();
      }
      return m_config;
    }

    public static string AppDataPath
    {
      get
      {
        return String.Format(CONFIG_PATH,
          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
      }
    }

    public static string DefaultMobileSyncPath
    {
      get
      {
        return Path.Combine(AppDataPath, "MobileSync");
      }
    }

    /// <summary>
    /// Gives the same folder as AppDataPath with the XML file name joined onto it.
    /// </summary>
    public static string ConfigPathAndFile
    {
      get
      {
        string path = String.Format(CONFIG_PATH,
                  Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        return Path.Combine(path, CONFIG_FILE_NAME);
      }
    }

    private bool m_hasChanged;
    /// <summary>
    /// Read-and-reset: a read returns true once after each successful Save and false after that
    /// until the next Save. A first Load that finds no file calls Save, so the first read after
    /// startup can already be true.
    /// </summary>
    public bool HasChanged
    {
      get
      {
        bool hc = m_hasChanged;
        m_hasChanged = false;
        return hc;
      }
    }

    /// <summary>
    /// Stored as an int attribute, where 1 means true. Any other number read from the file reads as
    /// false. This acts on the "sync" element, not the fileSync one used by
    /// FileSyncDetectRemovableMedia.
    /// </summary>
    public bool DetectRemovableMedia
    {
      get
      {
        return m_configSettings.SyncOptions.DetectRemovableMedia == 1;
      }
      set
      {
        m_configSettings.SyncOptions.DetectRemovableMedia = value ? 1 : 0;
      }
    }

    public bool SyncToMobileDevice
    {
      get
      {
        return m_configSettings.AppSettings.isMobileSyncingEnabled;
      }
      set
      {
        m_configSettings.AppSettings.isMobileSyncingEnabled = value;
      }
    }

    public bool SyncToFile
    {
      get
      {
        return m_configSettings.AppSettings.isFileSyncingEnabled;
      }
      set
      {
        m_configSettings.AppSettings.isFileSyncingEnabled = value;
      }
    }

    /// <summary>
    /// The setter casts the int to the enum without checking it, so a number outside
    /// PrimarySyncOptions is stored as it is.
    /// </summary>
    public int PrimarySyncOption
    {
      get
      {
        return (int)m_configSettings.AppSettings.PrimarySyncOption;
      }
      set
      {
        m_configSettings.AppSettings.PrimarySyncOption = (PrimarySyncOptions)value;
      }
    }

    public bool MinimizeOnStartup
    {
      get
      {
        return m_configSettings.AppSettings.MinimizeOnStartup;
      }
      set
      {
        m_configSettings.AppSettings.MinimizeOnStartup = value;
      }
    }

    /// <summary>
    /// SyncDatabaseFilename, SyncPath and SyncTagFilename all act on the "sync" element, which is
    /// kept apart from the mobileSync and fileSync elements below.
    /// </summary>
    public string SyncDatabaseFilename
    {
      get
      {
        return m_configSettings.SyncOptions.DBFilename;
      }
      set
      {
        m_configSettings.SyncOptions.DBFilename = value;
      }
    }

    public string SyncPath
    {
      get
      {
        return m_configSettings.SyncOptions.Path;
      }
      set
      {
        m_configSettings.SyncOptions.Path = value;
      }
    }

    public string MobileSyncPath
    {
      get
      {
        return m_configSettings.MobileSyncOptions.Path;
      }
      set
      {
        m_configSettings.MobileSyncOptions.Path = value;
      }
    }

    public string MobileSyncDatabaseFilename
    {
      get
      {
        return m_configSettings.MobileSyncOptions.DBFilename;
      }
      set
      {
        m_configSettings.MobileSyncOptions.DBFilename = value;
      }
    }

    public string FileSyncPath
    {
      get
      {
        return m_configSettings.FileSyncOptions.Path;
      }
      set
      {
        m_configSettings.FileSyncOptions.Path = value;
      }
    }

    public string FileSyncDatabaseFilename
    {
      get
      {
        return m_configSettings.FileSyncOptions.DBFilename;
      }
      set
      {
        m_configSettings.FileSyncOptions.DBFilename = value;
      }
    }

    public bool FileSyncDetectRemovableMedia
    {
      get
      {
        return m_configSettings.FileSyncOptions.DetectRemovableMedia == 1;
      }
      set
      {
        m_configSettings.FileSyncOptions.DetectRemovableMedia = value ? 1 : 0;
      }
    }

    public string SyncTagFilename
    {
      get
      {
        return m_configSettings.SyncOptions.TagFilename;
      }
      set
      {
        m_configSettings.SyncOptions.TagFilename = value;
      }
    }

    /// <summary>
    /// Every Load first resets to defaults, so unsaved property changes are thrown away. Errors
    /// here go only to the console, not to ErrorOccurred.
    /// </summary>
    public void Load()
    {
      lock (m_lock)
      {
        try
        {
          m_configSettings = new ConfigurationSettings();
          FileInfo fi = new FileInfo(ConfigPathAndFile);
          // With no file present, the defaults just created are written out, which creates the
          // file.
          if (fi.Exists)
          {
            using (StreamReader reader = new StreamReader(ConfigPathAndFile))
            {
              string docText = reader.ReadToEnd();
              DeserializeConfig(docText);
            }
          }
          else
          {
            Save();
          }
        }
        catch (Exception ex)
        {
          System.Console.Out.WriteLine(String.Format("Configuration.Load() error: {0}", ex.Message));
        }
      }
    }

    /// <summary>
    /// XmlSerializer builds ConfigurationSettings with its parameterless constructor and then sets
    /// only the members found in the XML. So any attribute or element missing from the file keeps
    /// its default.
    /// </summary>
    void DeserializeConfig(string xml)
    {
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ConfigurationSettings), "");
      try
      {
        using (StringReader reader = new StringReader(xml))
        {
          System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
          ns.Add("", "");
          // m_configSettings is replaced only if deserializing succeeds; on error the defaults set
          // by Load stay in place.
          m_configSettings = (ConfigurationSettings)serializer.Deserialize(reader);
        }
      }
      catch (Exception)
      {
      }
    }


    /// <summary>
    /// Overwrites the whole file (append is false) with the current settings. On failure, the
    /// exception goes to ErrorOccurred if anyone has subscribed, and otherwise nothing is reported.
    /// </summary>
    public void Save()
    {
      try
      {
        lock (m_lock)
        {
          // Serialized before the file is opened, so a serialization error leaves the file as it
          // was and reaches ErrorOccurred below.
          string xml = Serialize();
          using (StreamWriter sw = new StreamWriter(ConfigPathAndFile, false))
          {
            sw.Write(xml);
            sw.Close();
            // Set only after the write succeeds, so a failed Save leaves HasChanged unchanged.
            m_hasChanged = true;
          }          
        }
      }
      catch(Exception ex)
      {
        if(ErrorOccurred != null)
        {
          ErrorOccurred(ex);
        }
      }      
    }

    /// <summary>
    /// Returns the settings as a root-element XML string. The namespace list holding only an empty
    /// prefix keeps xmlns attributes off the root, and Save writes this string as it stands.
    /// </summary>
    public string Serialize()
    {
      string xml = string.Empty;

      var serializer = new System.Xml.Serialization.XmlSerializer(m_configSettings.GetType(), "");
      try
      {
        using (StringWriter writer = new StringWriter())
        {
          System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
          ns.Add("", "");

          serializer.Serialize(writer, m_configSettings, ns);
          XmlDocument doc = new XmlDocument();
          doc.PreserveWhitespace = false;

          doc.LoadXml(writer.ToString());

          // The root is re-read through XmlDocument and only its OuterXml is kept, so the saved
          // file has no XML declaration. The path must match the XmlRoot name on
          // ConfigurationSettings, or node is null and Serialize throws.
          XmlNode node = doc.SelectSingleNode("/BESTOfflineSeriesConfiguration");

          xml = node.OuterXml;
        }
      }
      catch (Exception) 
      {
        // Passed on to Save, which keeps the old file and raises ErrorOccurred.
        throw;
      }

      return xml;
    }

  }// end class Configuration

  /// <summary>
  /// This name must match the path that Serialize selects.
  /// </summary>
  [System.Xml.Serialization.XmlRoot("BESTOfflineSeriesConfiguration")]
  public class ConfigurationSettings
  {
    /// <summary>
    /// Each settings group becomes a child element of the root, and its members become attributes
    /// on that element.
    /// </summary>
    [System.Xml.Serialization.XmlElement("sync")]
    public SyncOptions SyncOptions;

    [System.Xml.Serialization.XmlElement("mobileSync")]
    public MobileSyncOptions MobileSyncOptions;

    [System.Xml.Serialization.XmlElement("fileSync")]
    public FileSyncOptions FileSyncOptions;

    [System.Xml.Serialization.XmlElement("trayAppSettings")]
    public AppSettings AppSettings;

    [System.Xml.Serialization.XmlElement("logger")]
    public LoggerSettings LogSettings;

    /// <summary>
    /// Creates every group up front, so a new object is fully filled with defaults. Groups missing
    /// from a loaded file keep these defaults.
    /// </summary>
    public ConfigurationSettings()
    {
      SyncOptions = new SyncOptions();
      MobileSyncOptions = new MobileSyncOptions();
      FileSyncOptions = new FileSyncOptions();
      AppSettings = new AppSettings();
      LogSettings = new LoggerSettings();
    }

  }

  /// <summary>
  /// Holds the same four attributes and defaults as FileSyncOptions, but is stored under the "sync"
  /// element.
  /// </summary>
  public class SyncOptions
  {
    [System.Xml.Serialization.XmlAttribute("path")]
    public string Path { get; set; }

    [System.Xml.Serialization.XmlAttribute("databaseFilename")]
    public string DBFilename { get; set; }

    [System.Xml.Serialization.XmlAttribute("detectRemovableMedia")]
    public int DetectRemovableMedia { get; set; }

    [System.Xml.Serialization.XmlAttribute("tagFilename")]
    public string TagFilename { get; set; }

    public SyncOptions()
    {
      Path = Configuration.AppDataPath;
      DBFilename = Configuration.DEFAULT_DB_FILE_NAME;
      // Detection is on by default; 1 means on and 0 means off, as the Configuration properties
      // map it.
      DetectRemovableMedia = 1;
      TagFilename = Configuration.DEFAULT_TAG_FILE_NAME;
    }
  }

  /// <summary>
  /// Defaults to the MobileSync subfolder of the application data folder and the shared database
  /// file name.
  /// </summary>
  public class MobileSyncOptions
  {
    [System.Xml.Serialization.XmlAttribute("path")]
    public string Path { get; set; }

    [System.Xml.Serialization.XmlAttribute("databaseFilename")]
    public string DBFilename { get; set; }

    public MobileSyncOptions()
    {
      Path = Configuration.DefaultMobileSyncPath;
      DBFilename = Configuration.DEFAULT_DB_FILE_NAME;
    }
  }

  public class FileSyncOptions
  {
    [System.Xml.Serialization.XmlAttribute("path")]
    public string Path { get; set; }

    [System.Xml.Serialization.XmlAttribute("databaseFilename")]
    public string DBFilename { get; set; }

    [System.Xml.Serialization.XmlAttribute("detectRemovableMedia")]
    public int DetectRemovableMedia { get; set; }

    [System.Xml.Serialization.XmlAttribute("tagFilename")]
    public string TagFilename { get; set; }

    public FileSyncOptions()
    {
      Path = Configuration.AppDataPath;
      DBFilename = Configuration.DEFAULT_DB_FILE_NAME;
      DetectRemovableMedia = 1;
      TagFilename = Configuration.DEFAULT_TAG_FILE_NAME;
    }
  }

  public class AppSettings
  {
    [System.Xml.Serialization.XmlAttribute("fileSyncEnabled")]
    public bool isFileSyncingEnabled { get; set; }

    [System.Xml.Serialization.XmlAttribute("mobileSyncEnabled")]
    public bool isMobileSyncingEnabled { get; set; }

    /// <summary>
    /// XmlSerializer writes the enum as its member name, so the file holds a name rather than a
    /// number.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("primarySyncOption")]
    public PrimarySyncOptions PrimarySyncOption { get; set; }

    [System.Xml.Serialization.XmlAttribute("minimizeOnStartup")]
    public bool MinimizeOnStartup { get; set; }

    /// <summary>
    /// Defaults are file syncing on, mobile syncing off, the disk file as the primary option, and
    /// no minimizing on startup.
    /// </summary>
    public AppSettings()
    {
      isFileSyncingEnabled = true;
      isMobileSyncingEnabled = false;
      PrimarySyncOption = PrimarySyncOptions.DiskFile;
      MinimizeOnStartup = false;
    }
  }

  public class LoggerSettings
  {
    [System.Xml.Serialization.XmlAttribute("enabled")]
    public int isEnabled { get; set; }

    [System.Xml.Serialization.XmlAttribute("level")]
    public string loggingLevel { get; set; }

    [System.Xml.Serialization.XmlAttribute("path")]
    public string logPath { get; set; }

    [System.Xml.Serialization.XmlAttribute("filename")]
    public string logFilename { get; set; }
        
    [System.Xml.Serialization.XmlAttribute("maxSize")]
    public long logFileMaxSize { get; set; }

    [System.Xml.Serialization.XmlAttribute("maxFiles")]
    public int logMaxFiles { get; set; }

    /// <summary>
    /// Defaults are logging off (0), the level "FATAL", and a "logs" folder under the application
    /// data folder. They also set a size limit of 100000 and at most 10 files.
    /// </summary>
    public LoggerSettings()
    {
      isEnabled = 0;
      loggingLevel = "FATAL";
      logPath = Path.Combine(Configuration.AppDataPath, "logs");
      logFilename = "BESTOfflineSeriesLog.txt";
      logFileMaxSize = 100000;
      logMaxFiles = 10;
    }
  }
}
