/*
 * Describes a setting change: the constructor sets the name plus old and new values, which may be
 * null, and private setters keep them fixed afterwards. It doesn't derive from EventArgs.
 */
namespace PriroNia.Common.Models
{
    public class SettingChangedEventArgs
    {
        public string Name { get; private set; }
        
        public object? OldProviderSpecificValue { get; private set; }

        public object? NewProviderSpecificValue { get; private set; }

        public SettingChangedEventArgs(string name, object? oldProviderSpecificValue, object? newProviderSpecificValue)
        {
            this.Name = name;
            this.OldProviderSpecificValue = oldProviderSpecificValue;
            this.NewProviderSpecificValue = newProviderSpecificValue;
        }
    }
}
