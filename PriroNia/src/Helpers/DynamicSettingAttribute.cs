/*
 * Marks properties as backed by a LaunchDarkly feature flag and turns the flag's raw LdValue into
 * a typed value. A caller passes the provider value to GetValue on the base class. GetValue
 * returns the stored default when the value is JSON null and otherwise hands off to the subclass's
 * GetActualValue. Each of the six subclasses fixes the CLR type of both its default and its
 * converted value: bool, long, int, float, double or string.
 */
using System;
using LaunchDarkly.Client;

namespace PriroNia.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class DynamicSettingAttribute : Attribute
    {
        /// <summary>
        /// Each subclass implements this to read the LdValue as one CLR type. GetValue calls it
        /// only for non-null values.
        /// </summary>
        protected abstract object GetActualValue(LdValue ldValue);
        public string FeatureFlagName { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Protected, so only the typed subclasses below can build it. This keeps DefaultValue
        /// boxed as the same type that GetActualValue returns.
        /// </summary>
        protected DynamicSettingAttribute(string featureFlagName, object defaultValue)
        {
            FeatureFlagName = featureFlagName;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// The argument is typed object but must be a boxed LdValue; any other type makes the cast
        /// throw InvalidCastException. A null LdValue yields DefaultValue instead of a conversion.
        /// For example, DynamicSettingAttributeInt("x", 5) returns 5 for a null value, not 0.
        /// </summary>
        public object GetValue(object providerSpecificValue)
        {
            var ldValue = (LdValue)providerSpecificValue;
            if (ldValue.Equals(LdValue.Null))
            {
                return DefaultValue;
            }

            return GetActualValue(ldValue);
        }
    }

    public class DynamicSettingAttributeBoolean : DynamicSettingAttribute
    {
        /// <summary>
        /// With this form, a null flag value yields false.
        /// </summary>
        public DynamicSettingAttributeBoolean(string featureFlagName) : this(featureFlagName, false)
        {
        }

        public DynamicSettingAttributeBoolean(string featureFlagName, bool defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsBool;
        }
    }

    public class DynamicSettingAttributeLong : DynamicSettingAttribute
    {
        /// <summary>
        /// The literal 0 binds to the long overload, so DefaultValue is boxed as long and not as
        /// int.
        /// </summary>
        public DynamicSettingAttributeLong(string featureFlagName) : this(featureFlagName, 0)
        {
        }

        public DynamicSettingAttributeLong(string featureFlagName, long defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsLong;
        }
    }

    public class DynamicSettingAttributeInt : DynamicSettingAttribute
    {
        public DynamicSettingAttributeInt(string featureFlagName) : this(featureFlagName, 0)
        {
        }

        public DynamicSettingAttributeInt(string featureFlagName, int defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsInt;
        }
    }

    public class DynamicSettingAttributeFloat : DynamicSettingAttribute
    {
        /// <summary>
        /// Here 0 converts to float, so the boxed default matches what AsFloat returns.
        /// </summary>
        public DynamicSettingAttributeFloat(string featureFlagName) : this(featureFlagName, 0)
        {
        }

        public DynamicSettingAttributeFloat(string featureFlagName, float defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsFloat;
        }
    }

    public class DynamicSettingAttributeDouble : DynamicSettingAttribute
    {
        /// <summary>
        /// Here 0 converts to double, so the boxed default matches what AsDouble returns.
        /// </summary>
        public DynamicSettingAttributeDouble(string featureFlagName) : this(featureFlagName, 0)
        {
        }

        public DynamicSettingAttributeDouble(string featureFlagName, double defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsDouble;
        }
    }

    public class DynamicSettingAttributeString : DynamicSettingAttribute
    {
        /// <summary>
        /// With this form, a null flag value yields an empty string rather than null.
        /// </summary>
        public DynamicSettingAttributeString(string featureFlagName) : this(featureFlagName, "")
        {
        }

        public DynamicSettingAttributeString(string featureFlagName, string defaultValue)
            : base(featureFlagName, defaultValue)
        {
        }

        protected override object GetActualValue(LdValue ldValue)
        {
            return ldValue.AsString;
        }
    }
}
