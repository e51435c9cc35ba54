/*
 * Holds a user's profile fields and derives display strings from the name parts. FullName and
 * UserInitials skip null or blank names, and equality compares all six stored fields.
 */
using System;
using System.Text;

namespace PriroNia.Common.Models
{
    public class User
    {
        public string AppUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsAnonymous { get; set; }
        public bool AutoLogin { get; set; }

        public string FullName
        {
            get
            {
                // Joins the non-blank names with one space: "Ann" and "Lee" give "Ann Lee", only
                // LastName "Lee" gives "Lee", and both blank give an empty string.
                var fullName = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(FirstName))
                {
                    fullName.Append(FirstName);
                }

                if (!string.IsNullOrWhiteSpace(LastName))
                {
                    if (fullName.Length > 0)
                    {
                        fullName.Append(' ');
                    }

                    fullName.Append(LastName);
                }

                return fullName.ToString();
            }
        }

        public string UserInitials
        {
            get
            {
                // Takes the first character of each non-blank name, lowercased: "Ann" and "Lee"
                // give "al"; a name starting with a space yields that space, since only blank
                // names are skipped.
                var intials = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(FirstName))
                {
                    intials.Append(FirstName.Substring(0, 1).ToLower());
                }

                if (!string.IsNullOrWhiteSpace(LastName))
                {
                    intials.Append(LastName.Substring(0, 1).ToLower());
                }

                return intials.ToString();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var user = obj as User;
            if (user == null)
            {
                return false;
            }

            // Strings compare ordinally and null equals null, so two users whose Email is null in
            // both still match.
            return string.Equals(user.AppUserId, this.AppUserId)
                   && string.Equals(user.FirstName, this.FirstName)
                   && string.Equals(user.LastName, this.LastName)
                   && string.Equals(user.Email, this.Email)
                   && user.IsAnonymous.Equals(this.IsAnonymous)
                   && user.AutoLogin.Equals(this.AutoLogin);
        }

        public override int GetHashCode()
        {
            // Any null among the four strings gives hash 0; otherwise only Email and the two flags
            // feed the hash, which stays consistent with Equals because equal users share all of
            // these values.
            if (this.AppUserId == null) return 0;
            if (this.FirstName == null) return 0;
            if (this.LastName == null) return 0;
            if (this.Email == null) return 0;

            return this.Email.GetHashCode() + this.IsAnonymous.GetHashCode() + this.AutoLogin.GetHashCode();
        }

        public override string ToString()
        {
            return $"{AppUserId} {FullName} ({Email}) IsAnonymous: {IsAnonymous}";
        }

    }
}
