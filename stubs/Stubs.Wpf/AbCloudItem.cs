// Stand-in for AbCloud: CloudProviderItem, one detected cloud folder that can be left out of scans.
using AbCloud.Models.Enums;
using AbCommons.ViewModels;

namespace AbCloud
{
    public class CloudProviderItem : BaseViewModel
    {
        private bool _isBlacklisted;

        public CloudProvider Provider { get; set; }

        public CloudType Type { get; set; }

        public string Path { get; set; }

        public bool IsBlacklisted
        {
            get => _isBlacklisted;
            set => SetProperty(ref _isBlacklisted, value);
        }
    }
}
