/*
 * Keeps each setting in Xamarin.Essentials Preferences as text under the property's own name, so
 * values outlive the app's process. Numeric ids are written as digits and parsed back, and the
 * flag is written as bool text. LoggedIn is derived from Token rather than stored.
 */
using Xamarin.Essentials;

namespace TELSALIA.PflanzenCMS.Fotos.Services
{
    /// <summary>
    /// Settings kept in the device's preferences.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Gives null for a missing key or for text that is not a whole number: "42" gives 42, and
        /// "4x" gives null.
        /// </summary>
        private static long? getLong(string key) => long.TryParse(Preferences.Get(key, null), out var value) ? value : (long?)null;

        public string UserName { get => Preferences.Get(nameof(UserName), null); set => Preferences.Set(nameof(UserName), value); }
        public string Token { get => Preferences.Get(nameof(Token), null); set => Preferences.Set(nameof(Token), value); }
        public string EndPoint { get => Preferences.Get(nameof(EndPoint), null); set => Preferences.Set(nameof(EndPoint), value); }
        /// <summary>
        /// Any non-empty token counts as logged in, and setting Token to null or empty logs out.
        /// </summary>
        public bool LoggedIn => !string.IsNullOrEmpty(Token);

        public long? MemberID { get => getLong(nameof(MemberID)); set => Preferences.Set(nameof(MemberID), value?.ToString()); }
        public long? LogoID { get => getLong(nameof(LogoID)); set => Preferences.Set(nameof(LogoID), value?.ToString()); }
        public string LogoUrl { get => Preferences.Get(nameof(LogoUrl), null); set => Preferences.Set(nameof(LogoUrl), value); }
        public long? UserID { get => getLong(nameof(UserID)); set => Preferences.Set(nameof(UserID), value?.ToString()); }
        public string Member { get => Preferences.Get(nameof(Member), null); set => Preferences.Set(nameof(Member), value); }
        public string User { get => Preferences.Get(nameof(User), null); set => Preferences.Set(nameof(User), value); }
        public string Identifier { get => Preferences.Get(nameof(Identifier), null); set => Preferences.Set(nameof(Identifier), value); }
        /// <summary>
        /// Only the exact text True reads as true, so a missing key reads as false.
        /// </summary>
        public bool Downloaded { get => Preferences.Get(nameof(Downloaded), null) == bool.TrueString; set => Preferences.Set(nameof(Downloaded), value.ToString()); }
    }
}
