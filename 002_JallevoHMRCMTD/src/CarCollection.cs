/*
 * XmlSerializer shape for car stock records: a VFPData root holds a Cars list, and each Car
 * element maps stock number, make and model as plain strings.
 */
using System;

namespace Jallevo.HMRC.MTD {

    [Serializable()]
    public class Car {

        [System.Xml.Serialization.XmlElement("StockNumber")]
        public string StockNumber { get; set; }

        [System.Xml.Serialization.XmlElement("Make")]
        public string Make { get; set; }

        [System.Xml.Serialization.XmlElement("Model")]
        public string Model { get; set; }
    }

    [Serializable()]
    [System.Xml.Serialization.XmlRoot("VFPData")]
    public class CarCollection {

        [System.Xml.Serialization.XmlArray("Cars")]
        [System.Xml.Serialization.XmlArrayItem("Car", typeof(Car))]
        public Car[] Car { get; set; }
    }
}
