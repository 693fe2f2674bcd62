using System.Text.RegularExpressions;

namespace Jallevo.Outlook64
{
    public static class emailAddresssValidator
    {
        /// <summary>
        /// One address, well formed: a local part, one '@' and a dotted domain, with no spaces.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
