/*
 * Downloads a zipped configuration bundle for a requested version through
 * CompressedFileDownloader, retrying until maxAttemptCount attempts have failed. After a
 * successful download, a worker thread moves the unpacked files from the temporary folder into
 * persistentDataPath, skips names matched by the blacklist rules, and then deletes the temporary
 * folder. The operationOngoing flag blocks overlapping downloads and is cleared only when the
 * whole operation ends. The class also reads JSON or text files from persistentDataPath on worker
 * threads. Every worker-thread outcome reaches the listeners through a task handed to
 * TaskExecutorScript rather than through an event raised on the worker itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using DALTETEC.JSON;
using UnityEngine;

public class ConfigurationDownloader : Manager<ConfigurationDownloader>
{
    //Events
    public class OnJsonFileLoadedEventArgs : EventArgs
    {
        public string id;
        public string fileName;
        public bool success;

        public Dictionary<string, object> fileContent;

        /// <summary>
        /// success is true only when fileContent is non-null, so a file whose JSON does not
        /// deserialize to a dictionary reports failure.
        /// </summary>
        public OnJsonFileLoadedEventArgs(string id, string fileName, Dictionary<string, object> fileContent)
        {
            this.id = id;
            this.fileName = fileName;
            this.success = fileContent != null;
            this.fileContent = fileContent;
        }
    }

    public class OnTextFileLoadedEventArgs : EventArgs
    {
        public string id;
        public string fileName;
        public bool success;

        public string fileContent;

        /// <summary>
        /// An empty string counts as failure, just like null, so an empty file reports success
        /// false.
        /// </summary>
        public OnTextFileLoadedEventArgs(string id, string fileName, string fileContent)
        {
            this.id = id;
            this.fileName = fileName;
            this.success = !String.IsNullOrEmpty(fileContent);
            this.fileContent = fileContent;
        }
    }

    //Members
    [SerializeField] private CompressedFileDownloader compressedFileDownloader;
    /// <summary>
    /// Counts total attempts, including the first. With 3, attemptCount goes 1, 2, 3, and the third
    /// failure gives up because 3 &lt; 3 is false. A value of 0 or 1 still makes exactly one
    /// attempt.
    /// </summary>
    [SerializeField] private int maxAttemptCount;
    [SerializeField] private string zipFileName;
    [SerializeField] private string tempUnzipFolderName;
    /// <summary>
    /// Each rule is either "REGEX " followed by a pattern, "CNT " followed by a substring, or a
    /// bare exact name. They are parsed on first use into the three lists below.
    /// </summary>
    [SerializeField] private string[] blackListRules;

    private int configVersion;
    private bool operationOngoing;

    private int attemptCount;

    private string networkPath;
    private string localTempPath;

    private List<Regex> blackListRegexes;
    private List<string> blackListContainedStrings;
    private List<string> blackListEqualsStrings;

    //Events
    public event EventHandler OnUpdateSuccess;
    public event EventHandler OnUpdateFailed;

    public event EventHandler<OnJsonFileLoadedEventArgs> OnJsonFileLoaded;
    public event EventHandler<OnTextFileLoadedEventArgs> OnTextFileLoaded;

    //Unity Methods
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    //Public Methods
    public void DownloadNewConfiguration(int latestConfigVersion)
    {
        // A call made while a download or file move is still running is dropped, including its
        // version number.
        if (operationOngoing)
        {
            return;
        }

        configVersion = latestConfigVersion;

        operationOngoing = true;
        attemptCount = 0;
        // The bundle path is the build's configuration base, the version and the zip name, e.g.
        // "<base>/12/<zip>" for version 12.
        networkPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + configVersion + "/" + zipFileName;
        // The temporary folder lies inside persistentDataPath, which is also where its contents
        // are moved.
        localTempPath = Path.Combine(Application.persistentDataPath, tempUnzipFolderName);

        StartAttempt();
    }

    private void StartAttempt()
    {
        // The counter is incremented before each download, so OnAttemptFailed compares the number
        // of attempts already made.
        attemptCount++;
        compressedFileDownloader.DownloadZippedFiles(networkPath, localTempPath, OnAttemptSuccess, OnAttemptFailed);
    }

    private void OnAttemptSuccess()
    {
        // The Unity path is read on the calling thread and handed to the worker as a plain string.
        string toFolder = Application.persistentDataPath;

        Thread workerThread = new Thread(() => WorkerThread_MoveFiles(localTempPath, toFolder));
        workerThread.Start();
    }

    private void OnAttemptFailed(string reason)
    {
        // Each failure retries immediately until the attempt limit is reached; only the last
        // failure clears the flag and raises OnUpdateFailed.
        if (attemptCount < maxAttemptCount)
        {
            StartAttempt();
        }
        else
        {
            operationOngoing = false;

            if (OnUpdateFailed != null)
            {
                OnUpdateFailed.Invoke(this, null);
            }
        }
    }

    private void WorkerThread_MoveFiles(string fromFolder, string toFolder)
    {
        DirectoryInfo source = new DirectoryInfo(fromFolder);
        DirectoryInfo destination = new DirectoryInfo(toFolder);

        // A missing temporary folder or any failed move reports failure. Files moved before the
        // failure stay where they are.
        if (!source.Exists || !MoveFolder(source, destination))
        {
            // Clearing the flag and raising the event both happen inside the scheduled task, not
            // on this worker thread.
            TaskExecutorScript.Get().ScheduleTask(new Task(() =>
            {
                operationOngoing = false;

                if (OnUpdateFailed != null)
                {
                    OnUpdateFailed.Invoke(this, null);
                }
            }));
            return;
        }

        TaskExecutorScript.Get().ScheduleTask(new Task(() =>
        {
            operationOngoing = false;

            if (OnUpdateSuccess != null)
            {
                OnUpdateSuccess.Invoke(this, null);
            }
        }));
    }

    private bool MoveFolder(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder)
    {
        // Files at this level go first, then non-blacklisted subfolders are moved into matching
        // destination subfolders, and finally the source folder is deleted.
        if (!MoveFolderFiles(sourceFolder, destinationFolder))
        {
            return false;
        }

        DirectoryInfo[] subDirectories = sourceFolder.GetDirectories();

        for (int i = 0; i < subDirectories.Length; i++)
        {
            // A blacklisted subfolder is not moved. It is removed later along with the source
            // folder by DeleteRecursively.
            if (!PassesBlacklistControl(subDirectories[i].Name))
            {
                continue;
            }

            if (!MoveFolder(subDirectories[i], new DirectoryInfo(Path.Combine(destinationFolder.FullName, subDirectories[i].Name))))
            {
                return false;
            }
        }

        // Cleanup errors are ignored, so the move still counts as a success even if parts of the
        // temporary folder remain.
        try
        {
            DeleteRecursively(sourceFolder);
        }
        catch
        {
            //Silent
        }

        return true;
    }

    private bool MoveFolderFiles(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder)
    {
        // The destination subfolder is created on demand. A creation error fails the whole move.
        if (!destinationFolder.Exists)
        {
            try
            {
                destinationFolder.Create();
            }
            catch (Exception)
            {
                return false;
            }
        }

        FileInfo[] files = sourceFolder.GetFiles();

        // Existing targets are deleted first for every file that is not blacklisted, because
        // MoveTo throws when the target already exists. A blacklisted name keeps its existing
        // file in the destination.
        for (int i = 0; i < files.Length; i++)
        {
            if (PassesBlacklistControl(files[i].Name) && File.Exists(Path.Combine(destinationFolder.FullName, files[i].Name)))
            {
                try
                {
                    File.Delete(Path.Combine(destinationFolder.FullName, files[i].Name));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        // The second pass moves only non-blacklisted files. Blacklisted files stay in the source
        // and are deleted along with it.
        for (int i = 0; i < files.Length; i++)
        {
            if (!PassesBlacklistControl(files[i].Name))
            {
                continue;
            }

            try
            {
                files[i].MoveTo(Path.Combine(destinationFolder.FullName, files[i].Name));
            }
            catch (Exception)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Children are deleted before their parent, because DirectoryInfo.Delete() without the
    /// recursive flag fails on a non-empty folder. Every error is swallowed, so one undeletable
    /// file leaves its folder and all of its ancestors in place.
    /// </summary>
    private void DeleteRecursively(DirectoryInfo directory)
    {
        DirectoryInfo[] subFolders = directory.GetDirectories();

        for (int i = 0; i < subFolders.Length; i++)
        {
            DeleteRecursively(subFolders[i]);
        }

        FileInfo[] files = directory.GetFiles();

        for (int i = 0; i < files.Length; i++)
        {
            try
            {
                files[i].Delete();
            }
            catch
            {
                //Silent
            }
        }

        try
        {
            directory.Delete();
        }
        catch
        {
            //Silent
        }
    }

    /// <summary>
    /// For example, "REGEX ^tmp" becomes the pattern "^tmp", "CNT .bak" matches any name containing
    /// ".bak", and "settings.json" matches only that exact name. The prefixes must match exactly,
    /// including case and the trailing space.
    /// </summary>
    private void GenerateBlacklistItems()
    {
        blackListRegexes = new List<Regex>();
        blackListContainedStrings = new List<string>();
        blackListEqualsStrings = new List<string>();

        for (int i = 0; i < blackListRules.Length; i++)
        {
            if (blackListRules[i].StartsWith("REGEX "))
            {
                blackListRegexes.Add(new Regex(blackListRules[i].Substring(6)));
            }
            else if (blackListRules[i].StartsWith("CNT "))
            {
                blackListContainedStrings.Add(blackListRules[i].Substring(4));
            }
            else
            {
                blackListEqualsStrings.Add(blackListRules[i]);
            }
        }
    }

    /// <summary>
    /// Returns false when the name is null or matches any rule, and true when no rules are
    /// configured. The first match of any kind rejects the name.
    /// </summary>
    private bool PassesBlacklistControl(string filename)
    {
        if (filename == null)
        {
            return false;
        }

        if (blackListRules == null || blackListRules.Length == 0)
        {
            return true;
        }

        // The rule lists are built once on first use. Changing blackListRules later has no effect
        // while the lists exist.
        if (blackListRegexes == null || blackListContainedStrings == null || blackListEqualsStrings == null)
        {
            GenerateBlacklistItems();
        }

        //Check regex rules
        for (int i = 0; i < blackListRegexes.Count; i++)
        {
            if (blackListRegexes[i].IsMatch(filename))
            {
                return false;
            }
        }

        //Check Contains rules
        for (int i = 0; i < blackListContainedStrings.Count; i++)
        {
            if (filename.Contains(blackListContainedStrings[i]))
            {
                return false;
            }
        }

        //Check Equals rules
        for (int i = 0; i < blackListEqualsStrings.Count; i++)
        {
            // The comparison is ordinal and case-sensitive, so "Settings.json" does not match the
            // rule "settings.json".
            if (filename.Equals(blackListEqualsStrings[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A missing file raises OnJsonFileLoaded synchronously with the fileName exactly as given. An
    /// existing file is read on a worker thread and reported with only its name part, e.g.
    /// "cfg/a.json" arrives as "a.json".
    /// </summary>
    public void LoadJsonConfigurationFile(string id, string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);

        if (!File.Exists(path))
        {
            if (OnJsonFileLoaded != null)
            {
                OnJsonFileLoaded.Invoke(this, new OnJsonFileLoadedEventArgs(id, fileName, null));
            }

            return;
        }

        Thread workerThread = new Thread(() => WorkerThread_LoadJsonFile(id, path));
        workerThread.Start();
    }

    public void LoadTextConfigurationFile(string id, string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);

        if (!File.Exists(path))
        {
            if (OnTextFileLoaded != null)
            {
                OnTextFileLoaded.Invoke(this, new OnTextFileLoadedEventArgs(id, fileName, null));
            }

            return;
        }

        Thread workerThread = new Thread(() => WorkerThread_LoadTextFile(id, path));
        workerThread.Start();
    }

    //Worker Thread Methods
    private void WorkerThread_LoadJsonFile(string id, string path)
    {
        FileInfo file = new FileInfo(path);

        string ramDataString = null;

        try
        {
            using (StreamReader sr = File.OpenText(path))
            {
                ramDataString = sr.ReadToEnd();
            }
        }
        catch (Exception)
        {
            //Silent
        }

        // A read error and an empty file both report null content, i.e. failure.
        if (String.IsNullOrEmpty(ramDataString))
        {
            TaskExecutorScript.Get().ScheduleTask(new Task(() =>
            {
                if (OnJsonFileLoaded != null)
                {
                    OnJsonFileLoaded.Invoke(this, new OnJsonFileLoadedEventArgs(id, file.Name, null));
                }
            }));
            return;
        }

        // If the top-level value is not a Dictionary<string, object>, the "as" cast yields null,
        // and the event reports failure.
        Dictionary<string, object> responseDict = Json.Deserialize(ramDataString) as Dictionary<string, object>;

        TaskExecutorScript.Get().ScheduleTask(new Task(() =>
        {
            if (OnJsonFileLoaded != null)
            {
                OnJsonFileLoaded.Invoke(this, new OnJsonFileLoadedEventArgs(id, file.Name, responseDict));
            }
        }));
    }

    private void WorkerThread_LoadTextFile(string id, string path)
    {
        FileInfo file = new FileInfo(path);

        string ramDataString = null;

        try
        {
            using (StreamReader sr = File.OpenText(path))
            {
                ramDataString = sr.ReadToEnd();
            }
        }
        catch (Exception)
        {
            //Silent
        }

        // The text is passed on exactly as read. A read error gives null, and an empty file gives
        // "", and both report success false.
        TaskExecutorScript.Get().ScheduleTask(new Task(() =>
        {
            if (OnTextFileLoaded != null)
            {
                OnTextFileLoaded.Invoke(this, new OnTextFileLoadedEventArgs(id, file.Name, ramDataString));
            }
        }));
    }
}
