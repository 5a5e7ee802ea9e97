// Stand-in for the AbTelemetry library, which sends usage events to the maker's analytics service.
// That service is not rebuilt: events are accepted and dropped, nothing is collected or sent.
using System;

namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        public static void AddLocalEventTelemetry(string eventCategory, string eventAction, string eventLabel = null, double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
        {
        }

        public static void AddLocalEventTelemetry(string eventCategory, string eventAction, bool eventNonInteraction)
        {
        }
    }
}
