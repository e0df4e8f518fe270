/*
 * Checks e-mail syntax with a regex: alphanumeric local parts joined by single +, -, _ or .
 * characters, then dotted domain labels ending in a 2–17 character alphanumeric label.
 */
using System.Text.RegularExpressions;

namespace GarraVio.Helpers
{
    public static class ValidationHelper
    {
        const string pattern = @"^([0-9a-zA-Z]+([\+\-_\.][0-9a-zA-Z]+)*)@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$";

        public static bool IsValidEmail(string emailaddress)
        {
            return Regex.IsMatch(emailaddress, pattern);
        }
    }
}
