using System;
using System.IO;

namespace Jallevo.ZenlaNia.SoftwareUpdates
{

    // Used to validate the destination path

    static class PathValidator
    {
        /// <summary>
        /// Returns true only for an existing directory; a file path or a missing path gives false.
        /// </summary>
        public static bool IsValid(string path)
        {
            try
            {
                return Directory.Exists(path);
            }
            catch (Exception exc)
            {
                // Every exception yields false, whether or not it is one of the listed types.
                if (exc is ArgumentException || // invalid character
                    exc is ArgumentNullException || // path is null
                    exc is NotSupportedException || // : in middle of path
                    exc is PathTooLongException)
                {
                    // suppress these exceptions but return false
                    // indicating that the path was not valid
                }
              
                return false;
            }
        }
    }
}
