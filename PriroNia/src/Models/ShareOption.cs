/*
 * One sharing choice: a ShareDescription, a URL string, and an icon derived from the description.
 * Logo has no backing field and is recomputed from SharingType on each read. The SharingType
 * setter therefore announces Logo as well as itself, so a bound image follows a type change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using Xamarin.Forms;

namespace PriroNia.Models
{
    public class ShareOption : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ShareOption(ShareDescription sharingType, string urlStr)
        {
            // This goes through the setter, so construction already raises events, though no
            // handler can be attached yet.
            SharingType = sharingType;
            this.urlStr = urlStr;
        }

        ShareDescription sharingType;

        public ShareDescription SharingType { 
            get { return sharingType; }
            set
            {
                // An unchanged type returns early and neither event fires.
                if (sharingType == value) return;

                this.sharingType = value;
                // Logo is announced first, then SharingType through CallerMemberName.
                OnPropertyChanged(nameof(Logo));

                OnPropertyChanged();
            }
        }

        public FontImageSource Logo { 
            get {
                // A new black FontImageSource in the icon font is built on every read. A binding
                // that re-reads Logo gets a fresh object each time.
                var fontIcon = new FontImageSource() { Color = Color.Black, FontFamily = "VelvizaIcons" };

                // A ShareDescription value not listed below leaves Glyph unset, so the icon shows
                // no glyph.
                switch (SharingType)
                {
                    case ShareDescription.twitter:
                        fontIcon.Glyph = "\ue961";
                        break;

                    case ShareDescription.facebook:
                        fontIcon.Glyph = "\ue95e";
                        break;

                    case ShareDescription.pintrest:
                        fontIcon.Glyph = "\ue95c";
                        break;

                    case ShareDescription.youtube:
                        fontIcon.Glyph = "\ue962";
                        break;

                    case ShareDescription.instagram:
                        fontIcon.Glyph = "\ue95f";
                        break;

                    case ShareDescription.snapchat:
                        fontIcon.Glyph = "\ue99d";
                        break;
                }

                return fontIcon;
            } 
        }

        /// <summary>
        /// A plain public field, so changes to it raise no PropertyChanged and bindings to it won't
        /// refresh.
        /// </summary>
        public string urlStr;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
