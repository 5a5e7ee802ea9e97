using System;
using System.Globalization;
using System.Text;
using System.Windows;
using AbCommons.ViewModels;
using FileFusion.Helper;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.Converter;

namespace FileFusion.ViewModel.ViewModels {
	/// <summary>
	/// Chooses the reminder text from the total bytes earlier cleanups saved.
	/// </summary>
	public class ReminderPopupViewModel : BaseViewModel {
		private long _historySavings;
		private string _infoText;

		public string InfoText {
			get => _infoText;
			set => SetProperty(ref _infoText, value);
		}

		public long HistorySavings
		{
			get => _historySavings;
			set => SetProperty(ref _historySavings, value);
		}

		public ReminderPopupViewModel() {
			HistoryHelper helper = new HistoryHelper();
			HistorySavings = helper.LoadHistorySavings();

			// Only a positive total shows an amount; zero or less falls back to the generic text.
			if (HistorySavings > 0) {
				string historyTmp = Application.Current.TryFindResource("FileFusion.Reminder.SaveHistorySpace") as string;
				ByteConverter converter = new ByteConverter();
				// The byte count is formatted for display and placed into the resource's format
				// string.
				string tmp = (string)converter.Convert(HistorySavings, typeof(string), null, CultureInfo.CurrentCulture);
				InfoText = string.Format(historyTmp, tmp);
			} else {
				InfoText = (string)Application.Current.Resources["FileFusion.Reminder.SaveSpace"];
			}
		}
	}
}
