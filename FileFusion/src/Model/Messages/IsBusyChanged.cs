/*
 * Busy-state message. IsCancelling defaults to false, so callers set it only when they pass it
 * explicitly.
 */
namespace FileFusion.Model.Messages;

public class IsBusyChanged
{
    public bool IsBusy { get; }

    public bool IsCancelling { get; }

    public IsBusyChanged(bool isBusy, bool isCancelling = false)
    {
        IsBusy = isBusy;
        IsCancelling = isCancelling;
    }
}
