/*
 * Builds one fixed list of dynamic setting descriptors in the constructor and returns that same
 * list from every GetAttributes call. Each entry pairs a FeatureFlags key with a boolean, long or
 * double attribute type, and the double entries also receive a number.
 */
using System.Collections.Generic;
using PriroNia.Constants;
using PriroNia.Helpers;
using PriroNia.Interfaces;

namespace PriroNia.Services
{
    public class DynamicSettingAttributesProvider : IDynamicSettingAttributesProvider
    {
        private readonly IList<DynamicSettingAttribute> attributes;

        public DynamicSettingAttributesProvider()
        {
            // Entries keep the order written here; StartupText sits in its own boolean region
            // after the long settings rather than with the other boolean flags.
            attributes = new List<DynamicSettingAttribute>
            {
                #region Boolean Dynamic Setting
                new DynamicSettingAttributeBoolean(FeatureFlags.SelveLixBranding),
                new DynamicSettingAttributeBoolean(FeatureFlags.BetaSellerFunctionality),
                new DynamicSettingAttributeBoolean(FeatureFlags.ForceAppUpdate),
                new DynamicSettingAttributeBoolean(FeatureFlags.MenuOptions),
                #endregion

                #region Long Dynamic Setting
                new DynamicSettingAttributeLong(FeatureFlags.MinimumStorageBytes),
                new DynamicSettingAttributeLong(FeatureFlags.LowStorageBytes),
                #endregion

                #region Boolean Dynamic Setting
                new DynamicSettingAttributeBoolean(FeatureFlags.StartupText),
                #endregion

                #region Double Dynamic Setting
                new DynamicSettingAttributeDouble(FeatureFlags.PhotoHeightPixelsForWeb, 256),
                new DynamicSettingAttributeDouble(FeatureFlags.PhotoWidthPixelsForWeb, 192),
                #endregion
            };
        }

        public IList<DynamicSettingAttribute> GetAttributes()
        {
            // The same mutable list instance is returned each time, so a caller that adds or
            // removes items changes what every later caller gets.
            return attributes;
        }
    }
}
