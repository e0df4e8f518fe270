/*
 * Shared error texts for alerts, plus the API and host base addresses; ScannerPage builds its
 * expected QR prefix from RootHostUrl.
 */
namespace GarraVio.Constants
{
    public static class StringConstants
    {
        public static readonly string ConnectionErrorMessage = "Пожалуйста, проверьте интернет соединение";
        public static readonly string UnknownErrorMessage = "Неизвестная ошибка";
        public static readonly string ErrorCancelMessage = "ОК";
        public static readonly string ErrorTitle = "Ошибка";
        
        public static readonly string RootApiUrl = "http://mobile.api.shop.example/";
        /// <summary>
        /// It has no trailing slash, so callers append paths that begin with one.
        /// </summary>
        public static readonly string RootHostUrl = "http://shop.example";
    }
}
