using System;

namespace FusionGlobal.Interfaces;

/// <summary>
/// For shared code between MFTScanner and other dlls using telemetry (sadly basically using singletons).
/// </summary>
public interface ITelemetryService
{
    /// <summary>
    /// An optional eventLabel defaults to null and eventValue to 0.
    /// </summary>
    void AddLocalEventTelemetry(string eventCategory, string eventAction, string eventLabel = null, double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false);

    void AddLocalEventTelemetry(string eventCategory, string eventAction, bool eventNonInteraction);
}
