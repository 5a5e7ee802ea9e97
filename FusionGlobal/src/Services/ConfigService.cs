/*
 * Saves and loads a list of T as JSON in one file, whose path is fixed at construction. The folder
 * is alternativePath if given, or else the application's local data folder. Errors never reach the
 * caller: saving logs and returns, and loading logs and returns an empty sequence. Loading also
 * returns an empty sequence when the file is missing.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace FusionGlobal.Services;

public class ConfigService<T>
{
    private readonly string _filePath;
    private readonly IAbLog? _log;

    public delegate ConfigService<T> Factory(string fileName, string alternativePath = null);

    public ConfigService(IAbLog? log, AppInformation appInformation, string fileName, string alternativePath = null)
    {
        _log = log;
        var localFolder = alternativePath ?? ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
        // If fileName is itself a rooted path, Path.Combine returns it unchanged and the folder is
        // ignored.
        _filePath = Path.Combine(localFolder, fileName);
    }

    public void SaveData(IEnumerable<T> data)
    {
        try
        {
            // serialize data to a JSON string
            var dataAsJson = JsonSerializer.Serialize(data);
            // write data to a file
            File.WriteAllText(_filePath, dataAsJson);
            _log?.Info($"Config data saved to {_filePath}");
        }
        catch (Exception ex)
        {
            _log?.Error($"An error occurred while saving data: {ex.Message}");
        }
    }

    public IEnumerable<T> LoadData()
    {
        try
        {
            if (File.Exists(_filePath))
            {
                // read data from a file
                var dataFromFile = File.ReadAllText(_filePath);
                // deserialize data to a List
                var data = JsonSerializer.Deserialize<List<T>>(dataFromFile);
                // Deserialize returns null when the file holds the JSON literal null, so this
                // keeps the result non-null.
                return data ?? Enumerable.Empty<T>();
            }
            else
            {
                _log?.Warn($"{_filePath} does not exist. Returning an empty list.");
                return Enumerable.Empty<T>();
            }
        }
        catch (Exception ex)
        {
            _log?.Error($"An error occurred while reading data: {ex.Message}");
            return Enumerable.Empty<T>();
        }
    }
}
