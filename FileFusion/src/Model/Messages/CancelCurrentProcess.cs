/*
 * Message with no data; its type alone signals that the current process should be cancelled.
 */
namespace FileFusion.Model.Messages;

public class CancelCurrentProcess
{
    public CancelCurrentProcess() { }
}
