// Stand-in for DeviceDriverLib, the analysers' driver library (a device, not available here): a device model
// knows its channels by designation and makes the view model of its calculation settings.
using System.Collections.Generic;

namespace DeviceDriverLib
{
    public interface ICalculationSettings
    {
        string SettingsString { get; set; }
    }

    public class DeviceModel
    {
        private readonly IDictionary<string, string> channelNames;

        public DeviceModel(IDictionary<string, string> channelNames)
        {
            this.channelNames = channelNames;
        }

        public string GetChannelNameByDesignation(string designation)
        {
            string name;
            return channelNames.TryGetValue(designation, out name) ? name : designation;
        }

        public ICalculationSettings CreateSettingsViewModel()
        {
            return new CalculationSettings();
        }

        private class CalculationSettings : ICalculationSettings
        {
            public string SettingsString { get; set; }
        }
    }
}
