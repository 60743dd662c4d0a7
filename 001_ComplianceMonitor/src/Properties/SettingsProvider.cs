using System.Configuration;

namespace ComplianceMonitor.Properties
{
    [SettingsProvider(typeof(ExeConfigSettingsProvider))]
    internal sealed partial class Settings
    {
    }

    /// <summary>
    /// Reads the settings from the userSettings of ComplianceMonitor.exe.config. Mono's own provider
    /// drops a value that stands only there and gives the default instead.
    /// </summary>
    internal class ExeConfigSettingsProvider : LocalFileSettingsProvider
    {
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var values = base.GetPropertyValues(context, collection);
            var section = ConfigurationManager.GetSection("userSettings/" + context["GroupName"]) as ClientSettingsSection;
            foreach (SettingsPropertyValue value in values)
            {
                var element = section?.Settings.Get(value.Name);
                if (element?.Value.ValueXml != null)
                {
                    value.SerializedValue = element.Value.ValueXml.InnerText;
                    value.Deserialized = false;
                }
            }
            return values;
        }
    }
}
