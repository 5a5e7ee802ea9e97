/*
 * Minimal navigation message that carries only the target view.
 */
using FileFusion.Model.Enum;

namespace FileFusion.Model.Messages;

public class GoToView
{
    public Enum.View View { get; }

    public GoToView(Enum.View view)
    {
        View = view;
    }
}
