/*
 * Exposes a single read-only flag that callers poll for pending cancellation.
 */
namespace FusionGlobal.Interfaces
{
    public interface ICancellationStatusProvider
    {
        bool CancellationPending { get; }
    }
}
