/*
 * Navigation message that names a target view, the FusionConfiguration to show there and the
 * SettingItem to focus. All three are set only in the constructor.
 */
using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class GoToSettingsViewItem
{
    public Enum.View View { get; }

    public FusionConfiguration FusionConfiguration { get; }

    public SettingItem SettingItem { get; }

    public GoToSettingsViewItem(Enum.View view, FusionConfiguration fusionConfiguration, SettingItem settingItem)
    {
        View = view;
        FusionConfiguration = fusionConfiguration;
        SettingItem = settingItem;
    }
}
