/*
 * Message with no data that signals a statistics change through its type alone.
 */
namespace FileFusion.Model.Messages;

public class StatisticsChanged
{
    public StatisticsChanged() { }
}
