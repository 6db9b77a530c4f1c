/*
 * Hooks Unity's log callback so every error, assert or exception becomes a LogsReport that is sent
 * to analytics as "type:condition" and, when SaveReports is on, appended to a JSON file in
 * persistent storage. The component survives scene loads and publishes itself through the static
 * Instance; errors logged before its Awake runs are not caught. A single web request started in
 * Start sets HaveInternetConnection, which gates reading the stored reports back on focus changes.
 * CrushReport and LogsReport each own one JSON file: they load the whole container, append
 * themselves and rewrite the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LogsReporter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if more than one instance wakes, the last one wins.
    /// </summary>
    public static LogsReporter Instance;

    /// <summary>
    /// When true, each reported message is also appended to the stored log file, not only sent to
    /// analytics.
    /// </summary>
    public bool SaveReports;

    /// <summary>
    /// Keeps whatever value it already had until the request started in Start completes, and is not
    /// rechecked afterwards.
    /// </summary>
    public bool HaveInternetConnection;

    [Space(10)]
    public ReportsContainer CrushesInfo;
    /// <summary>
    /// Replaced with the file's contents on every focus change while online.
    /// </summary>
    public LogsContainer LogsInfo;

    /// <summary>
    /// Scratch report; each handled message creates a new instance, so saved entries never share
    /// one object.
    /// </summary>
    LogsReport _logsTmpReport;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Registration follows the Instance assignment, so handled messages always find this
        // component published.
        Instance = this;
        RegisterLogEvents();
    }

    void Start()
    {
        StartCoroutine(CheckInternetConnection());
    }

    /// <summary>
    /// Any non-empty error from the request counts as offline. If checkFinish is given, it runs
    /// afterwards in both cases.
    /// </summary>
    IEnumerator CheckInternetConnection(Action checkFinish = null)
    {
        WWW www = new WWW("www.google.com");

        // Wait until download is done
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            HaveInternetConnection = true;
            Debug.Log("INTERNET AVIABLE");
        }
        else
        {
            HaveInternetConnection = false;
            Debug.Log("NO INTERNET!!");
        }

        if (checkFinish != null)
        {
            checkFinish();
        }
    }

    /// <summary>
    /// Unity calls this both when the app gains focus and when it loses it, and status is not
    /// checked, so the file is reread on both.
    /// </summary>
    void OnApplicationFocus(bool status)
    {
        if (!HaveInternetConnection)
        {
            return;
        }
        // A missing file yields an empty container here, so the loop below simply does nothing.
        LogsInfo = new LogsReport().LoadDataFromJson();
        foreach (var report in LogsInfo.Reports)
        {
            Debug.Log("Send Report: " + report.DayTime);
        }
    }

    void RegisterLogEvents()
    {
        Application.logMessageReceived += ApplicationOnLogMessageReceived;
    }
    
    void ApplicationOnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Only Error, Assert and Exception pass this filter. The Debug.Log call below and the
        // Debug.LogWarning calls in SaveDataToJson are filtered out, so reporting never triggers
        // itself again.
        if (type == LogType.Warning || type == LogType.Log)
        {
            return;
        }

        _logsTmpReport = new LogsReport();

        // Local time on a 24-hour clock, so an error at 9:05:03 PM is stored with 21:05:03 after
        // the year/month/day part.
        _logsTmpReport.DayTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        _logsTmpReport.DeviceModel = SystemInfo.deviceModel;
        _logsTmpReport.Condition = condition;
        _logsTmpReport.Type = type.ToString();

        if (SaveReports)
        {
            _logsTmpReport.SaveDataToJson();
        }

        Debug.Log("En" + type + "message:" + JsonUtility.ToJson(_logsTmpReport, true));
        // For example, an Exception whose condition is "X" is sent as "Exception:X".
        SelladorAnalytics.Instance.SendGameError(type + ":" + condition);
    }

    void OnApplicationQuit()
    {
        // Removes the handler that Awake added.
        Application.logMessageReceived -= ApplicationOnLogMessageReceived;
    }
}

/// <summary>
/// Wraps the list in an object because JsonUtility cannot serialize a bare list as the top-level
/// value.
/// </summary>
[Serializable]
public class ReportsContainer
{
    public List<CrushReport> Reports;

    public ReportsContainer()
    {
        this.Reports = new List<CrushReport>();
    }
}

[Serializable]
public class LogsContainer
{
    public List<LogsReport> Reports;

    public LogsContainer()
    {
        this.Reports = new List<LogsReport>();
    }
}

/// <summary>
/// A crash entry stored in its own JSON file; its persistence methods follow the same pattern as
/// LogsReport's.
/// </summary>
[Serializable]
public class CrushReport
{
    public string DayTime;

    public string DeviceModel;
    public string DeviceName;
    public string DeviceType;
    public int MemorySize;

    /// <summary>
    /// Read, append, rewrite: the existing file is loaded, this entry is added, and the whole
    /// container is written back with File.CreateText, which replaces the old contents.
    /// </summary>
    public void SaveDataToJson()
    {
        ReportsContainer data = LoadDataFromJson();
        data.Reports.Add(this);

        var savedData = JsonUtility.ToJson(data, true);
        Debug.LogWarning("savedData:" + savedData);
        if (string.IsNullOrEmpty(savedData))
        {
            Debug.LogWarning("NOT Generate ReportsContainer json ");
            return;
        }
        var saveFilePath = Path.Combine(Application.persistentDataPath, "crushLogs.json");

        using (var writer = File.CreateText(saveFilePath))
        {
            writer.WriteLine(savedData);
            Debug.LogWarning("Save Reports to:" + saveFilePath);
        }
    }

    /// <summary>
    /// A missing file gives a new empty container, but a file that exists and is empty gives null.
    /// </summary>
    public ReportsContainer LoadDataFromJson()
    {
        var loadFilePath = Path.Combine(Application.persistentDataPath, "crushLogs.json");
        if (File.Exists(loadFilePath))
        {
            var loadedFile = File.ReadAllText(loadFilePath);
            if (string.IsNullOrEmpty(loadedFile))
            {
                Debug.LogWarning("REPORTS NOT Loading");
                return null;
            }

            var loadedData = JsonUtility.FromJson<ReportsContainer>(loadedFile);
            Debug.LogWarning("Load Reports from:" + loadFilePath);
            Debug.LogWarning("Reports json:" + loadedFile);
            return loadedData;
        }

        return new ReportsContainer();
    }

    /// <summary>
    /// Checks only that the file exists, not that it holds valid JSON.
    /// </summary>
    public static bool IsExist()
    {
        var filePath = Path.Combine(Application.persistentDataPath, "crushLogs.json");
        var fileExist = File.Exists(filePath);
        return fileExist;
    }
}

[Serializable]
public class LogsReport
{
    public string DayTime;

    public string DeviceModel;
    public string Condition;
    public string Type;

    /// <summary>
    /// Same read, append and rewrite cycle as CrushReport, applied to the log-message file.
    /// </summary>
    public void SaveDataToJson()
    {
        LogsContainer data = LoadDataFromJson();
        data.Reports.Add(this);

        var savedData = JsonUtility.ToJson(data, true);
        Debug.LogWarning("savedData:" + savedData);
        if (string.IsNullOrEmpty(savedData))
        {
            Debug.LogWarning("NOT Generate ReportsContainer json ");
            return;
        }
        var saveFilePath = Path.Combine(Application.persistentDataPath, "logMessages.json");

        using (var writer = File.CreateText(saveFilePath))
        {
            writer.WriteLine(savedData);
            Debug.LogWarning("Save Reports to:" + saveFilePath);
        }
    }

    /// <summary>
    /// A missing file and an existing empty file both give an empty container.
    /// </summary>
    public LogsContainer LoadDataFromJson()
    {
        var loadFilePath = Path.Combine(Application.persistentDataPath, "logMessages.json");
        if (File.Exists(loadFilePath))
        {
            var loadedFile = File.ReadAllText(loadFilePath);
            if (string.IsNullOrEmpty(loadedFile))
            {
                Debug.LogWarning("logMessages NOT Loading");
                return new LogsContainer();
            }

            var loadedData = JsonUtility.FromJson<LogsContainer>(loadedFile);
            Debug.Log("Load logMessages from:" + loadFilePath);
            Debug.Log("logMessages json:" + loadedFile);
            return loadedData;
        }

        return new LogsContainer();
    }

    public static bool IsExist()
    {
        var filePath = Path.Combine(Application.persistentDataPath, "logMessages.json");
        var fileExist = File.Exists(filePath);
        return fileExist;
    }
}
