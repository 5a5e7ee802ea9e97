/*
 * The parameterless constructor chains to the three-argument one using the application-wide log,
 * language and app information, then loads the freed space from the history. If the history shows
 * savings above zero, the info text becomes a resource format string filled with that size in the
 * current culture; otherwise it becomes the plain save-space text.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using AbCommons.ViewModels;
using AbDefault;
using FileFusion.Helpers;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.Converter;

namespace FileFusion.ViewModel.ViewModels {
	public partial class ReminderPopupViewModel : BaseViewModel {
		private long _historySavings;
		public long HistorySavings
		{
			get => _historySavings;
			set => SetProperty(ref _historySavings, value);
		}

		public ReminderPopupViewModel() : this(AbstractApplication.Log, AbstractApplication.Language, AbstractApplication.AppInformation) {
			HistorySavings = HistoryHelper.LoadHistorySavings().FreedSpace;

			if (HistorySavings > 0) {
				// TryFindResource returns null for a missing key, and the as cast also yields null
				// if the resource is not a string.
				string historyText = Application.Current.TryFindResource("FileFusion.Reminder.SaveHistorySpace") as string;
				string savedSpace = DataSizeStringHelper.GetStringForDataSize(HistorySavings, culture: CultureInfo.CurrentCulture);
				InfoText = string.Format(historyText, savedSpace);
			} else {
				// The resource indexer is used here, unlike the lookup above, and the value is
				// cast directly to string.
				InfoText = (string)Application.Current.Resources["FileFusion.Reminder.SaveSpace"];
			}
		}
	}
}
