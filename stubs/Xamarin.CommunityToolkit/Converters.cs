// Stand-in for Xamarin.CommunityToolkit's converters (not served here): the ones the PriroNia XAML and C# use,
// converting as their names say. Each is also a markup extension, so "{cv:IsNotNullConverter}" works inline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>Lets a converter be written inline as a markup extension; it provides itself.</summary>
    public abstract class ValueConverterExtension : IMarkupExtension<IValueConverter>
    {
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => (IValueConverter)this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>true gives TrueObject, false gives FalseObject; back: TrueObject gives true.</summary>
    public class BoolToObjectConverter : ValueConverterExtension, IValueConverter
    {
        public object TrueObject { get; set; }

        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return b ? TrueObject : FalseObject;
            throw new ArgumentException("Value is not a valid boolean", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value, TrueObject))
                return true;
            if (Equals(value, FalseObject))
                return false;
            throw new ArgumentException("Value is neither TrueObject nor FalseObject", nameof(value));
        }
    }

    /// <summary>byte[] to an ImageSource reading those bytes; null stays null.</summary>
    public class ByteArrayToImageSourceConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            if (value is byte[] bytes)
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            throw new ArgumentException("Expected value to be of type byte[]", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>int to bool: 0 is false, anything else true.</summary>
    public class IntToBoolConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int i ? i != 0 : throw new ArgumentException("Value is not a valid integer", nameof(value));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b ? (b ? 1 : 0) : throw new ArgumentException("Value is not a valid boolean", nameof(value));
    }

    /// <summary>bool to its negation, both ways.</summary>
    public class InvertedBoolConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b ? !b : throw new ArgumentException("Value is not a valid boolean", nameof(value));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value, targetType, parameter, culture);
    }

    /// <summary>true when the value is not null and, if a string, not empty.</summary>
    public class IsNotNullOrEmptyConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string s ? !string.IsNullOrEmpty(s) : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>true when the value is not null.</summary>
    public class IsNotNullConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>The items of a list, empty ones left out, joined with Separator; null gives "".</summary>
    public class ListToStringConverter : ValueConverterExtension, IValueConverter
    {
        public string Separator { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            if (value is string s)
                return s;
            if (value is IEnumerable items)
            {
                var texts = items.Cast<object>()
                    .Select(item => item?.ToString())
                    .Where(text => !string.IsNullOrEmpty(text));
                return string.Join(Separator ?? string.Empty, texts);
            }
            throw new ArgumentException("Value cannot be casted to IEnumerable", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>Runs the value through each converter in turn; back, in reverse order.</summary>
    public class MultiConverter : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var converter in this)
                value = converter.Convert(value, targetType, parameter, culture);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            for (var i = Count - 1; i >= 0; i--)
                value = this[i].ConvertBack(value, targetType, parameter, culture);
            return value;
        }
    }
}
