/*
 * Implements ITelemetryService by passing every argument of both overloads unchanged to the static
 * AbTelemetryFacade. Code can then depend on the interface rather than on the static facade.
 */
using AbTelemetry;
using FusionGlobal.Interfaces;
using System;

namespace FusionGlobal.Services;

public class TelemetryAdapter : ITelemetryService
{
    public void AddLocalEventTelemetry(string eventCategory, string eventAction, string eventLabel = null, double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
    {
        AbTelemetryFacade.AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
    }

    public void AddLocalEventTelemetry(string eventCategory, string eventAction, bool eventNonInteraction)
    {
        AbTelemetryFacade.AddLocalEventTelemetry(eventCategory, eventAction, eventNonInteraction);
    }
}
