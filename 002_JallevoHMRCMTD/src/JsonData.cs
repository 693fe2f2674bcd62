/*
 * Holds one piece of JSON text in its data property.
 */
using System.Web.Script.Serialization;

namespace Jallevo.HMRC.MTD
{
    public class JsonData
    {
        public string data { get; set; }

    }

}
