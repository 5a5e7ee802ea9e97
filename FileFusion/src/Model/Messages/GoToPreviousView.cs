/*
 * Navigation message with no data; its type alone asks for the previous view.
 */
namespace FileFusion.Model.Messages;

public class GoToPreviousView
{
    public GoToPreviousView() { }
}
