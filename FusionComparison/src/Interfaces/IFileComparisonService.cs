/*
 * Declares the contract for a bulk file comparison service: a settable configuration, a progress
 * event, a logger setter and the comparison call itself.
 */
using AbLog.Commons.Interfaces;
using FusionComparison.Services;
using FusionGlobal.Enums;
using FusionGlobal.Interfaces;
using FusionGlobal.Models;
using System.Collections.Generic;
using System.IO;

namespace FusionComparison.Interfaces
{
    public interface IFileComparisonService
    {
        FusionConfiguration Config { get; set; }
        event FileComparisonService.ProgressUpdateEvent ProgressUpdated;
        /// <summary>
        /// Cancellation state is supplied through a provider object rather than a
        /// CancellationToken.
        /// </summary>
        Dictionary<FileInfo, List<FileInfo>> CompareBulkFiles(FileInfo[] bulk, ComparisonAlgorithm algorithm, ICancellationStatusProvider cancellationStatusProvider);
        void SetLogger(IAbLog customLog);
    }
}
