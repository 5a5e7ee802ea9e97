/*
 * Adapts a BackgroundWorker to ICancellationStatusProvider, and the extension method wraps a
 * worker in one call. CancellationPending reads the worker on every access rather than copying the
 * flag once. Because the constructor does not check for null, a null worker fails only when the
 * flag is first read.
 */
using FusionGlobal.Interfaces;
using System.ComponentModel;

namespace FusionGlobal.Services;

public class BackgroundWorkerCancellationStatusProvider : ICancellationStatusProvider
{
    private readonly BackgroundWorker _backgroundWorker;

    public bool CancellationPending => _backgroundWorker.CancellationPending;

    public BackgroundWorkerCancellationStatusProvider(BackgroundWorker backgroundWorker)
    {
        _backgroundWorker = backgroundWorker;
    }
}

public static class BackgroundWorkerExtensions
{
    public static ICancellationStatusProvider AsCancellationStatusProvider(this BackgroundWorker backgroundWorker)
    {
        return new BackgroundWorkerCancellationStatusProvider(backgroundWorker);
    }
}
