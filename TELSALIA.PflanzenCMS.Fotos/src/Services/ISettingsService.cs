/*
 * Read-write session settings: credentials and endpoint, member, logo and user data, an identifier
 * and a downloaded flag.
 */
namespace TELSALIA.PflanzenCMS.Fotos.Services
{
    public interface ISettingsService
    {
        string UserName { get; set; }
        string Token { get; set; }
        string EndPoint { get; set; }
        /// <summary>
        /// This property has only a getter, so implementers decide its value themselves.
        /// </summary>
        bool LoggedIn { get; }

        /// <summary>
        /// These IDs are nullable, so an unset value can be stored as null.
        /// </summary>
        long? MemberID { get; set; }
        long? LogoID { get; set; }
        string LogoUrl { get; set; }

        long? UserID { get; set; }

        string Member { get; set; }
        string User { get; set; }

        string Identifier { get; set; }

        bool Downloaded { get; set; }

    }
}
