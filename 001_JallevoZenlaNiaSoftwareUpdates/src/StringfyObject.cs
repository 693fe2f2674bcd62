/*
 * Serializes a service response to XML text using its runtime type, returning an empty string for
 * null.
 */
using System;
using Jallevo.ZenlaNia.SoftwareUpdates.uk.co.jallevo.softwareupdates;

namespace Jallevo.ZenlaNia.SoftwareUpdates { 
    
    // incoming class library which Stringfy's the object

    class StringfyObject
    {
        internal string Stringfy(object response)
        {
            string strXml = "";
            if (response != null) {
                System.Xml.Serialization.XmlSerializer xmlser;
                xmlser = new System.Xml.Serialization.XmlSerializer(response.GetType());
                System.IO.StringWriter wrt = new System.IO.StringWriter();
                xmlser.Serialize(wrt, response);
                // The &amp; escape is turned back into a bare ampersand, so values containing '&'
                // read as typed.
                strXml = wrt.ToString().Replace("&amp;", "&");
               
            }
            return strXml;
        }
    }
}
