/*
 * Formats a ContactInfo value as a multi-line postal address for display. When the value is not a
 * ContactInfo, it returns the binding parameter instead. Convert checks only the type and hands
 * off to ConstructAddress. ConstructAddress joins the non-empty street lines, a combined
 * city/state/postal line and the country with Environment.NewLine, then pads the text to at least
 * four lines. ConvertBack is not implemented.
 */
using System;
using System.Globalization;
using System.Text;
using EvsaVia.OblaDor.Realm;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class AddressOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var contactInfo = value as ContactInfo;
            var emptyValue = parameter as string;

            if (contactInfo != null)
            {
                return ConstructAddress(contactInfo, emptyValue);
            }

            // A null or non-ContactInfo value returns the parameter itself, with no padding, and
            // that may be null.
            return parameter;
        }

        /// <summary>
        /// Each part is added only when non-empty, and a newline goes in only if text already
        /// exists, so missing parts leave no blank lines between the others.
        /// </summary>
        private object ConstructAddress(ContactInfo contactInfo, string emptyValue)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(contactInfo.StreetAddress1))
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(contactInfo.StreetAddress1.Trim());
            }

            if (!string.IsNullOrEmpty(contactInfo.StreetAddress2))
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(contactInfo.StreetAddress2.Trim());
            }

            // City, state/province and postal code share one line, separated by single spaces.
            // Unlike the street lines, these values are not trimmed.
            var secondLineSb = new StringBuilder();
            if (!string.IsNullOrEmpty(contactInfo.City))
            {
                if (secondLineSb.Length > 0)
                {
                    secondLineSb.Append(" ");
                }
                secondLineSb.Append(contactInfo.City);
            }

            if (!string.IsNullOrEmpty(contactInfo.StateProvince))
            {
                if (secondLineSb.Length > 0)
                {
                    secondLineSb.Append(" ");
                }
                secondLineSb.Append(contactInfo.StateProvince);
            }

            if (!string.IsNullOrEmpty(contactInfo.PostalCode))
            {
                if (secondLineSb.Length > 0)
                {
                    secondLineSb.Append(" ");
                }
                secondLineSb.Append(contactInfo.PostalCode);
            }

            if (secondLineSb.Length > 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(secondLineSb.ToString());
            }

            if (!string.IsNullOrEmpty(contactInfo.Country))
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(contactInfo.Country);
            }

            // The parameter text is used only when every part was empty. A null parameter leaves
            // the builder empty.
            if (sb.Length == 0)
            {
                sb.Append(emptyValue);
            }

            // Appends newlines until splitting on Environment.NewLine yields four pieces, so the
            // text always spans at least four lines. Example: a street line plus a city line gives
            // 2 pieces, and two AppendLine calls raise that to 3, then 4. Text that already has
            // four or more lines is left unchanged.
            while (sb.ToString().Split(new [] {Environment.NewLine}, StringSplitOptions.None).Length < 4)
            {
                sb.AppendLine(string.Empty);
            }

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
