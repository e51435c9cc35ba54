/*
 * Produces the status text shown during app startup from two multi-binding values: a
 * CompatibilityCheckState and a StartupResult. Each in-progress state maps to its own
 * StartupConstants message. For Complete, the StartupResult is inspected to pick an outcome
 * message, and any other state gets the unexpected-state message. If the first value is not a
 * CompatibilityCheckState, the result stays an empty string.
 */
using System;
using System.Globalization;
using PriroNia.Constants;
using PriroNia.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class StartupResultToTextOneWayMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var message = string.Empty;
            // The as casts turn null or wrongly typed values into null, so a missing value does
            // not throw. The array itself must still hold two entries.
            var compatibilityState = values[0] as CompatibilityCheckState?;
            var startupResult = values[1] as StartupResult;

            if (compatibilityState.HasValue)
            {
                switch (compatibilityState.Value)
                {
                    case CompatibilityCheckState.Initializing:
                        message = StartupConstants.StartupTextInitializing;
                        break;
                    case CompatibilityCheckState.CheckingForDiskSpace:
                        message = StartupConstants.StartupTextCheckingForDiskSpace;
                        break;
                    case CompatibilityCheckState.WaitingForInternetAccess:
                        message = StartupConstants.StartupTextWaitingForInternetAccess;
                        break;
                    case CompatibilityCheckState.CheckingForAppUpdates:
                        message = StartupConstants.StartupTextCheckingForAppUpdates;
                        break;
                    case CompatibilityCheckState.Complete:
                        // A Complete state with no StartupResult yet leaves the message empty.
                        if (startupResult != null)
                        {
                            // The checks run in priority order, and the first failure wins. An
                            // exception outranks missing internet access, which outranks an
                            // incompatible app version, which outranks having no signed-in user.
                            // Only when all of these pass is the without-synchronization message
                            // used.
                            if (startupResult.Exception != null)
                            {
                                message = StartupConstants.StartupTextCompletedWithException;
                            }
                            else if (!startupResult.IsInternetAccessAvailable)
                            {
                                message = StartupConstants.StartupTextCompletedWithoutInternetAccess;
                            }
                            else if (!startupResult.IsAppCompatible)
                            {
                                // MinimumRequiredVersion is passed as format argument 0 to the
                                // constant.
                                message = string.Format(StartupConstants.StartupTextCompletedWithAppIncompatible,
                                    startupResult.MinimumRequiredVersion);
                            }
                            else if (startupResult.AuthenticatedUser == null)
                            {
                                message = StartupConstants.StartupTextCompletedWithoutLoggedInUser;
                            }
                            else
                            {
                                message = StartupConstants.StartupTextCompletedWithoutSynchronization;
                            }
                        }

                        break;
                    default:
                        message = StartupConstants.StartupTextCompletedWithUnexpectedState;
                        break;
                }
            }


            return message;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
