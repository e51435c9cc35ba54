/*
 * Represents a photo cell that is either an empty placeholder or a normal image with bytes, size
 * and info, and raises change notifications when Notes changes. Both typed constructors chain to
 * the PhotoType one, which sets the type, an empty identifier, an empty byte array and a UTC
 * timestamp before the caller's values are applied. Equality and hashing use only the type for
 * empty photos and Identifier for the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PriroNia.Common.Extensions;
using Xamarin.Forms;

namespace PriroNia.Common.Models
{
    public class Photo : GridItem, INotifyPropertyChanged
    {
        const string FORMAT_STRING = "[{0} Col:{1} Row:{2} Type:{3} Identifier:{4} ImageSize:{5} #Bytes:{6} Info:{7}]";

        string? notes;

        public string Identifier { get; protected set; }

        public byte[] ImageBytes { get; }

        public PhotoType Type { get; }

        public string Id { get; set; }

        public DateTimeOffset Timestamp { get; private set; }

        public IDictionary<string, string>? Info { get; private set; }

        public Size? ImageSize { get; private set; }

        public string? Notes
        {
            get => notes;
            set
            {
                // Also raises a notification for HasNotes, because it is computed from Notes and
                // has no setter of its own to signal it.
                notes = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasNotes));
            }
        }

        public bool HasNotes => !string.IsNullOrWhiteSpace(Notes);

        /// <summary>
        /// Builds an empty placeholder at a given column; Row stays 0 and ImageBytes stays empty.
        /// </summary>
        public Photo(string identifier, int column)
            : this(PhotoType.Empty)
        {
            Identifier = identifier;
            Column = column;
        }

        public Photo(string identifier, byte[] imageBytes, Size? imageSize,
            IDictionary<string, string> info)
            : this(PhotoType.Normal)
        {
            Identifier = identifier;
            ImageBytes = imageBytes;
            ImageSize = imageSize;
            Info = info;
        }

        public Photo(PhotoType photoType)
        {
            Type = photoType;
            Identifier = string.Empty;
            ImageBytes = new byte[0];
            Timestamp = DateTimeOffset.UtcNow;
        }

        public override string ToString()
        {
            return string.Format(FORMAT_STRING, nameof(Photo),
                Column, Row, Type, Identifier, ImageSize, ImageBytes.Length,
                this.Info?.ToDebugString());
        }


        public override bool Equals(object? obj)
        {    
            var other = obj as Photo;
            if (other == null)
            {
                return false;
            }
            if(other.Type != this.Type)
            {
                return false;
            }
            // All empty photos equal each other whatever their identifiers, so placeholders in
            // different columns compare equal.
            if(other.Type == PhotoType.Empty)
            {
                return true;
            }

            // Normal photos match on Identifier with an ordinal, case-sensitive comparison; Id,
            // bytes and timestamp are ignored.
            return other.Identifier.Equals(Identifier);
        }


        public override int GetHashCode()
        {
            if (this.Type == PhotoType.Empty)
            {
                // Every empty photo gets the same hash, matching Equals.
                return this.Type.GetHashCode();
            }

            return Identifier.GetHashCode();    // derived class must implement GetHashCode() if it compares on some other field
        }

        #region Private Methods

        public event PropertyChangedEventHandler? PropertyChanged;

        void OnPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
