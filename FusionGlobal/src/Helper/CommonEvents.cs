/*
 * Declares three delegate signatures for scan progress, failure and cancellation callbacks. The
 * failure message is optional and defaults to null.
 */
using FusionGlobal.Models;
using System;

namespace FusionGlobal.Helper;

public static class CommonEvents
{
    public delegate void ScanProgressEvent(int progress, ScanAnalytics analytics);

    public delegate void OperationFailedEvent(Exception error, object? message = null);

    public delegate void ScanCancelledEvent(ScanAnalytics analytics);
}
