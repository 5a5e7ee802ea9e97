using System.Collections.Generic;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using Easy.MessageHub;
using FileFusion.Model.Messages;
using FusionGlobal.Models;
using FusionReversion;
using FusionReversion.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     UndoDetailsViewModel: the files of one recorded replace run, each kept file with the files
    ///     that were linked to it.
    /// </summary>
    public class UndoDetailsViewModel : BaseViewModel
    {
        public ReversionContainer Container { get; }

        public List<ReversionEntry> Entries { get; }

        public ICommand BackCommand { get; }

        public UndoDetailsViewModel(IMessageHub messageHub, ReversionManager reversionManager, ReversionContainer container)
        {
            Container = container;
            // An unreadable entries file lists nothing.
            Entries = reversionManager.LoadEntries(container) ?? new List<ReversionEntry>();
            BackCommand = new RelayCommand(_ => messageHub.Publish(new GoToView(View.Undo)));
        }
    }
}
