/*
 * Filters console logging by owner and appends timestamped lines to text files under
 * Application.persistentDataPath. Awake stores the static instance, maps the file key "default" to
 * a file name, and activates the built-in Default owner plus one owner taken from the inspector
 * list availableOwners. Info, Warning and Error print only for owners in activeOwners, wrapping
 * the prefix and the message in rich-text color tags. Every logging method carries Conditional
 * attributes, so calls to it are compiled out unless UNITY_EDITOR or MIT_DEBUG is defined.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class Loggy : MonoBehaviour
{
	/// <summary>
	/// Serializable so that entries of availableOwners can be set in the Inspector; prefixColor
	/// becomes an RGB hex code inside the color tag.
	/// </summary>
	[Serializable]
	public class LogOwner
	{
		public Owners owner;
		public string prefix;
		public Color prefixColor;
	}

	public enum Owners
	{
		Default,
		Brivalor,
		Eltaza,
		Zalletia,
		Jaldetec,
		Dalmenex,
		Lorledor,
		Renvedex,
		Bradelin,
		Alrirel,
	}

	private const string infoColor = "grey";
	private const string warningColor = "yellow";
	private const string errorColor = "red";

	public List<LogOwner> availableOwners;
	/// <summary>
	/// Owners whose messages are printed. Lookups take the first match, so registering an owner
	/// twice changes nothing visible.
	/// </summary>
	private List<LogOwner> activeOwners;

	private Dictionary<string, string> filesDict;
	/// <summary>
	/// Set in Awake, so Instance is null until a Loggy has awoken, and a later Loggy replaces it.
	/// </summary>
	protected static Loggy instance = null;

	#region Properties
	public static Loggy Instance { get { return instance; } }
	#endregion

	private void Awake()
	{
		instance = this;

		filesDict = new Dictionary<string, string>();
		filesDict.Add("default", "LoggyFile");

		activeOwners = new List<LogOwner>();
		RegisterDefaultOwner();
		// Jaldetec must be defined in availableOwners on the component, or only an error is logged
		// and its messages are dropped.
		RegisterOwner(Owners.Jaldetec);
	}

	public void RegisterDefaultOwner()
	{
		LogOwner logOwner = new LogOwner();
		logOwner.owner = Owners.Default;
		logOwner.prefix = "Loggy default:";
		logOwner.prefixColor = Color.white;

		activeOwners.Add(logOwner);
	}

	public void RegisterOwner(Owners name)
	{
		// Find returns the first entry for this owner, so later duplicates in the inspector list
		// are never used.
		LogOwner owner = availableOwners.Find(logOwner => logOwner.owner == name);

		if (owner != null)
		{
			activeOwners.Add(owner);
		}
		else
		{
			UnityEngine.Debug.LogError("Loggy - owner " + name + " is not defined in Loggy component");
		}


	}

	public void AddFileToLog(string key, string fileName)
	{
		// Dictionary.Add throws on a key already present, including "default", which Awake adds.
		filesDict.Add(key, fileName);
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void LogToFile(string message)
	{
		string date = System.DateTime.Now.ToShortDateString();
		string time = System.DateTime.Now.ToShortTimeString();

		// With "default" mapped to "LoggyFile", the path is persistentDataPath + "/LoggyFile.txt",
		// and each call appends one line "date time - message" in local short formats.
		string path = Application.persistentDataPath + "/" + filesDict["default"] + ".txt";
		System.IO.File.AppendAllText(path, date + " " + time + " - " + message + "\n");
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void LogToFile(string fileName, string message)
	{
		// fileName is a key into filesDict, not a file name; an unknown key logs an error and
		// writes nothing.
		if (filesDict.ContainsKey(fileName))
		{
			string date = System.DateTime.Now.ToShortDateString();
			string time = System.DateTime.Now.ToShortTimeString();

			string path = Application.persistentDataPath + "/" + filesDict[fileName] + ".txt";
			System.IO.File.AppendAllText(path, date + " " + time + " - " + message + "\n");

		}
		else
		{
			UnityEngine.Debug.LogError("Loggy - file " + fileName + " doesn't exists");
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Info(Owners msgOwner, object message)
	{
		// Messages for owners that were never registered are dropped without any output.
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);		

		if(owner != null)
		{
			UnityEngine.Debug.Log("<color=" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + ">" + owner.prefix + " </color><color=" + infoColor + ">" + message + "</color>");
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Info(Owners msgOwner, object message, UnityEngine.Object context)
	{
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);

		if (owner != null)
		{
			UnityEngine.Debug.Log("<color=" + warningColor + ">" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + "</color><color=" + infoColor + ">" + message + "</color>", context);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Warning(Owners msgOwner, object message)
	{
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);

		if (owner != null)
		{
			// Differs from the matching Info overload only in the message color tag.
			UnityEngine.Debug.Log("<color=" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + ">" + owner.prefix + " </color><color=" + warningColor + ">" + message + "</color>");
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Warning(Owners msgOwner, object message, UnityEngine.Object context)
	{
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);

		if (owner != null)
		{
			UnityEngine.Debug.Log("<color=" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + ">" + owner.prefix + " </color><color=" + warningColor + ">" + message + "</color>", context);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Error(Owners msgOwner, object message)
	{
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);

		if (owner != null)
		{
			UnityEngine.Debug.Log("<color=" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + ">" + owner.prefix + " </color><color=" + errorColor + ">" + message + "</color>");
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
	public void Error(Owners msgOwner, object message, UnityEngine.Object context)
	{
		LogOwner owner = activeOwners.Find(logOwner => logOwner.owner == msgOwner);

		if (owner != null)
		{
			UnityEngine.Debug.Log("<color=" + "#" + ColorUtility.ToHtmlStringRGB(owner.prefixColor) + ">" + owner.prefix + " </color><color=" + errorColor + ">" + message + "</color>", context);
		}
	}
}
