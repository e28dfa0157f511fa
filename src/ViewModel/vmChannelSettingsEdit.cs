/*
 * Wraps one channel's settings description for editing. The constructor resolves a display name
 * for the channel from the device model. It then asks the device for a calculation-settings view
 * model and loads the stored settings string into it. CalculationSettings and ChannelName raise
 * change notifications when assigned, while ChannelSettings replaces the description without
 * notifying.
 */
using Microsoft.Windows.Controls.Ribbon;
using Utilities.MVVM;
using CommonLib;
using System.Windows;
using ControlLibrary;
using DeviceDriverLib;

namespace MethodicCreationLib.ViewModel
{
    public class vmChannelSettingsEdit : ViewModelBase
    {
        #region Properties

        private MethodicDescriptionLib.ChannelSettingsDescription channelSettings;
        private ICalculationSettings calculationSettings;
        private string channelName;


        public ICalculationSettings CalculationSettings
        {
            get
            {
                return calculationSettings;
            }
            set
            {
                calculationSettings = value;
                OnPropertyChanged<vmChannelSettingsEdit>(o => o.CalculationSettings);
            }
        }

        public string ChannelName
        {
            get
            {
                return channelName;
            }
            set
            {
                channelName = value;
                OnPropertyChanged<vmChannelSettingsEdit>(o => o.ChannelName);
            }
        }

        public MethodicDescriptionLib.ChannelSettingsDescription ChannelSettings
        {
            get
            {
                return channelSettings;
            }
            set
            {
                channelSettings = value;
            }
        }

        #endregion

        #region Constructors

        public vmChannelSettingsEdit(MethodicDescriptionLib.ChannelSettingsDescription channelSettings, DeviceModel deviceInfo)
        {
            // Must be stored before updateCalculationSettings runs, because that method reads the
            // stored calculation settings string from this field.
            this.channelSettings = channelSettings;
            channelName = deviceInfo.GetChannelNameByDesignation(channelSettings.ChannelName);
            updateCalculationSettings(deviceInfo);
        }

        #endregion

        #region Methods

        /// <summary>
        ///  Загружаем способ расчёта
        /// </summary>
        protected void updateCalculationSettings(DeviceModel deviceInfo)
        {
            if (deviceInfo != null)
            {
                // Assigned through the property so bindings are notified. The settings string is
                // copied in afterwards, and only when the device supplied a view model.
                CalculationSettings = deviceInfo.CreateSettingsViewModel();
                if (CalculationSettings != null)
                    CalculationSettings.SettingsString = channelSettings.CalculationSettings;
            }
            else
            {
                // Without a device model there is nothing to build settings from, so any previous
                // settings view model is dropped.
                CalculationSettings = null;
            }
        }

        #endregion
    }
}
