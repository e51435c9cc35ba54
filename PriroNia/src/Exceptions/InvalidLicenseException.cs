using System;

namespace PriroNia.Exceptions
{
    /// <summary>
    /// The exception that is thrown when an invalid license is found.
    /// </summary>
    [Serializable]
    public class InvalidLicenseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidLicenseException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public InvalidLicenseException(String message)
        : base(message)
        { }
    }
}
