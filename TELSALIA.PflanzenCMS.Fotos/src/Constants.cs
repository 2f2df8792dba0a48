/*
 * Compile-time constants: per-platform app secrets and a comma-separated connection string of
 * key=value fields.
 */
namespace TELSALIA.PflanzenCMS.Fotos
{
    public static class Constants
    {
        public const string MobileCenterAppSecretIOs = "YOUR_IOS_APP_SECRET";
        public const string MobileCenterAppSecretDroid = "YOUR_ANDROID_APP_SECRET";

        public const string ConnectionString = "token=YOUR_API_TOKEN,endpoint=";
    }
}
