/*
 * Gathers independent JSON helpers that hold no state. System.Json checks and re-formats JSON
 * text. Newtonsoft.Json converts between XML and JSON, and JavaScriptSerializer turns objects into
 * JSON.
 */
using Newtonsoft.Json;
using System;
using System.Json;
using System.Web.Script.Serialization;
using System.Xml;

namespace Jallevo.HMRC.MTD
{
    class jsonise
    {
        public bool isJson(string jsonString)
        {
            bool _isJson = false;

            try
            {
                // Null, empty or whitespace input returns false without parsing.
                if (!string.IsNullOrWhiteSpace(jsonString))
                {

                    // Malformed text throws here, and the catch turns that into false.
                    JsonValue.Parse(jsonString);

                    _isJson = true;
                }


            }
            catch (Exception)
            {
            }



            return _isJson;

        }
        public string isvalid(string jsonString)
        {
            string _out = jsonString;

            try
            {

                // On success this returns the re-serialized JSON. On any failure it returns the
                // exception text instead, so the result is a string either way.
                _out = JsonValue.Parse(jsonString).ToString();


            }
            catch (FormatException f)
            {

                _out = f.ToString();

            }
            catch (Exception e)
            {
                _out = e.ToString();

            }



            return _out;

        }

        public string SerializeXmlNode(string xml)
        {
            XmlDocument doc = new XmlDocument();

            // Malformed XML throws here and is not caught in this method.
            doc.LoadXml(xml);

            string file = JsonConvert.SerializeXmlNode(doc);



            return file;

        }

        public XmlDocument JsonToXml(string json)
        {
            // Does the same as DeserializeXmlNode below.
            XmlDocument doc = JsonConvert.DeserializeXmlNode(json);

            return doc;
        }
        public XmlDocument DeserializeXmlNode(string json)
        {
            XmlDocument doc = JsonConvert.DeserializeXmlNode(json);

            return doc;
        }

        public string Serialize(object obj)
        {
            // Each call creates a new serializer.
            JavaScriptSerializer jsl = new JavaScriptSerializer();

            return jsl.Serialize(obj);
        }

    }
}
