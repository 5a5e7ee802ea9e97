using AbCommons.Models;
using AbLog.Commons.Interfaces;
using FusionGlobal.Models;
using FusionGlobal.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionGlobal.Helper;

/// <summary>
/// Remembers the files linked on network drives, whose link counts cannot be trusted, so that a
/// later scan leaves them out. They are kept in NetworkData.json, one NetworkContainer per run.
/// </summary>
public class NetworkDriveHelper
{
    private readonly ConfigService<NetworkContainer> _store;

    /// <summary>
    /// A null or empty alternativePath keeps the file in the application's local app data folder.
    /// </summary>
    public delegate NetworkDriveHelper Factory(string alternativePath);

    public NetworkDriveHelper(AppInformation appInformation, IAbLog log, string alternativePath)
    {
        _store = new ConfigService<NetworkContainer>(log, appInformation, StringConstants.NetworkDataFileName,
            string.IsNullOrEmpty(alternativePath) ? null : alternativePath);
    }

    /// <summary>
    /// The remembered files whose path starts with root, compared without regard to case.
    /// </summary>
    public List<string> LoadNetworkFiles(string root)
    {
        return _store.LoadData()
            .SelectMany(container => container.Files ?? new List<string>())
            .Where(file => file.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            .Distinct()
            .ToList();
    }

    public void SaveNetworkFiles(List<string> files)
    {
        if (files.Count == 0)
            return;

        var containers = _store.LoadData().ToList();
        containers.Add(new NetworkContainer { Time = DateTime.Now, Files = new List<string>(files) });
        _store.SaveData(containers);
    }

    /// <summary>
    /// Forgets the files under root (all for "") that no longer exist.
    /// </summary>
    public void CleanDeadReferences(string root)
    {
        var containers = _store.LoadData().ToList();
        if (containers.Count == 0)
            return;

        foreach (var container in containers)
        {
            container.Files = container.Files?
                .Where(file => !file.StartsWith(root, StringComparison.OrdinalIgnoreCase) || File.Exists(file))
                .ToList();
        }

        _store.SaveData(containers.Where(container => container.Files?.Count > 0));
    }
}
