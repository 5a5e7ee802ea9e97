/*
 * Navigation message pairing a target view with the ReversionContainer whose details it shows;
 * both are fixed at construction.
 */
using FileFusion.Model.Enum;
using FusionReversion.Models;

namespace FileFusion.Model.Messages;

public class GoToUndoDetails
{
    public Enum.View View { get; }

    public ReversionContainer ReversionContainer { get; }

    public GoToUndoDetails(Enum.View view, ReversionContainer reversionContainer)
    {
        View = view;
        ReversionContainer = reversionContainer;
    }
}
