/*
 * Downloads a zip archive with WWW, extracts it into a destination folder on a worker thread using
 * DotNetZip, and reports success or failure through callbacks. Only one download runs per
 * destination folder at a time. ongoingUnzipRequests holds the busy folders, and further requests
 * for a busy folder wait in pendingUnzipRequests. CheckForPendingRequests runs after each request
 * ends, either way, and starts the next waiting request or frees the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ionic.Zip;
using UnityEngine;

public class CompressedFileDownloader : MonoBehaviour
{
	/// <summary>
	/// Full paths of folders with a request in flight. A folder stays listed while its waiting
	/// requests are worked through.
	/// </summary>
	private List<string> ongoingUnzipRequests;

	private Dictionary<string, List<DownloadZipFileRequest>> pendingUnzipRequests;
	private class DownloadZipFileRequest
	{
		public readonly string fullNetworkPath;
		public readonly string destinationFolderPath;
		public readonly Action successCallback;
		public readonly Action<string> failureCallback;
		public DownloadZipFileRequest(string fullNetworkPath, string destinationFolderPath, Action successCallback, Action<string> failureCallback)
		{
			this.fullNetworkPath = fullNetworkPath;
			this.destinationFolderPath = destinationFolderPath;
			this.successCallback = successCallback;
			this.failureCallback = failureCallback;
		}
	}

	public void DownloadZippedFiles(string fullNetworkPath, string destinationFolderPath, Action successCallback = null, Action<string> failureCallback = null)
	{
        // Folders are keyed by DirectoryInfo.FullName. Relative and absolute spellings of one
        // folder, such as "a/../b" and "b" from the same working directory, therefore share one
        // slot.
        DirectoryInfo info = new DirectoryInfo(destinationFolderPath);
		
		if (ongoingUnzipRequests == null || !ongoingUnzipRequests.Contains(info.FullName))
		{
			if (ongoingUnzipRequests == null)
				ongoingUnzipRequests = new List<string>();

			ongoingUnzipRequests.Add(info.FullName);

			StartCoroutine(DownloadAndUnzipCoroutine(fullNetworkPath, info.FullName, successCallback, failureCallback));
		}
		else
		{
			if (pendingUnzipRequests == null)
				pendingUnzipRequests = new Dictionary<string, List<DownloadZipFileRequest>>();

			pendingUnzipRequests.AddElement(info.FullName, new DownloadZipFileRequest(fullNetworkPath, info.FullName, successCallback, failureCallback), false);
		}
	}

	private void CheckForPendingRequests(string destinationFolderPath)
	{
		if (pendingUnzipRequests != null && pendingUnzipRequests.ContainsKey(destinationFolderPath))
		{
			// Takes one waiting request for this folder and starts it. The folder stays in
			// ongoingUnzipRequests, so new calls keep waiting.
			var pendingRequest = pendingUnzipRequests.DequeueElement(destinationFolderPath);

			StartCoroutine(DownloadAndUnzipCoroutine(pendingRequest.fullNetworkPath, pendingRequest.destinationFolderPath, pendingRequest.successCallback, pendingRequest.failureCallback));
		}
		else
		{
			if (ongoingUnzipRequests != null)
				ongoingUnzipRequests.Remove(destinationFolderPath);
		}
	}

	private IEnumerator DownloadAndUnzipCoroutine(string fullNetworkPath, string destinationFolderPath, Action successCallback, Action<string> failureCallback)
	{
		var downloadRequest = new WWW(fullNetworkPath);
		yield return downloadRequest;

		// On a download failure, the folder is released or handed on before the failure callback
		// runs.
		if (downloadRequest.isDone && string.IsNullOrEmpty(downloadRequest.error))
		{
			ExtractZippedFiles(downloadRequest.bytes, destinationFolderPath, successCallback, failureCallback);
		}
		else
		{
			CheckForPendingRequests(destinationFolderPath);

			if (failureCallback != null)
				failureCallback(downloadRequest.error);
		}
	}

	private void ExtractZippedFiles(byte[] zipBytes, string rootDirectoryPath, Action successCallback, Action<string> failureCallback)
	{
		// Extraction runs off the main thread. The coroutine ends here, and the worker thread
		// reports back.
		Thread t = new Thread(() => WorkerThread_Unzip(zipBytes, rootDirectoryPath, successCallback, failureCallback));
		t.Start();
	}

	private void WorkerThread_Unzip(byte[] zipBytes, string rootDirectoryPath, Action successCallback, Action<string> failureCallback)
	{
		try
		{
			Stream stream = new MemoryStream(zipBytes);
			using (ZipFile zip = ZipFile.Read(stream))
			{
				// Every entry is checked before anything is written. An archive with even one
				// entry outside the folder therefore extracts nothing and takes the failure path.
				foreach (ZipEntry e in zip)
				{
					if (!IsInsideFolder(rootDirectoryPath, e.FileName))
						throw new IOException("Zip entry path is outside the destination folder: " + e.FileName);
				}
				foreach (ZipEntry e in zip)
				{
					// Existing files with the same names are overwritten without prompting.
					e.Extract(rootDirectoryPath, ExtractExistingFileAction.OverwriteSilently);	
				}
			}
			// Follow-up work is scheduled through TaskExecutorScript rather than run on this
			// worker thread. It may call StartCoroutine through CheckForPendingRequests, and it
			// invokes the caller's callback.
			Manager<TaskExecutorScript>.Get().ScheduleTask(new Task(() =>
			{
				CheckForPendingRequests(rootDirectoryPath);
				
				if (successCallback != null)
					successCallback();
			}));
		}
		catch (Exception ex)
		{
			// Any exception, from reading, validation or extraction, reports its message through
			// the failure callback after the folder is handed on.
			Manager<TaskExecutorScript>.Get().ScheduleTask(new Task(() =>
			{
				CheckForPendingRequests(rootDirectoryPath);
				
				if (failureCallback != null)
					failureCallback(ex.Message);
			}));
		}
	}

	/// <summary>
	/// Resolves the entry against the root and requires the result to start with the root plus a
	/// trailing separator. The separator stops a root of /data from accepting /data2/x, and an
	/// entry such as ../x.txt resolves outside and returns false. The comparison is ordinal, so
	/// letter case must match.
	/// </summary>
	private static bool IsInsideFolder(string rootDirectoryPath, string entryName)
	{
		string root = Path.GetFullPath(rootDirectoryPath);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			root += Path.DirectorySeparatorChar;
		string target = Path.GetFullPath(Path.Combine(root, entryName));
		return target.StartsWith(root, StringComparison.Ordinal);
	}
}
