using System;
using System.IO;
using System.Xml.Serialization;

namespace Jallevo.HMRC.MTD {
    internal static class Xml {

        /// <summary>
        /// Returns null when the file is missing or does not hold a T.
        /// </summary>
        public static T DeserializeFromFile<T>(string path) where T : class {
            try {
                using (var reader = new StreamReader(path)) {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception) {
                return null;
            }
        }
    }
}
