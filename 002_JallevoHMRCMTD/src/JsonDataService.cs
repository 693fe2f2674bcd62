/*
 * Turns a VAT return stored as an XML file into JSON text. The caller sets sourceFile before
 * calling GetData. GetData deserializes the file into RawData and copies its fields into a new
 * vatrawdata. It then serializes that copy with jsonise and keeps the result in Json.data.
 */
using System;
using System.IO;

namespace Jallevo.HMRC.MTD
{
    public class JsonDataService : iJsonString
    {
        public JsonString Json { get; set; }
        public string sourceFile { get; set; }
        public vatrawdata RawData { get; set; }

        public JsonDataService()
        {
            this.Json = new JsonString();
            RawData = null;
        }
        public bool ReadFromFile()
        {
            // A null result from deserialization makes this return false and leaves RawData null.
            RawData = Xml.DeserializeFromFile<vatrawdata>(this.sourceFile);

            if (RawData == null)
            {
                return false;
            }

            return true;
        }

        public string GetData()
        {
            // If the file is missing, Json.data is returned unchanged from the last call or from
            // construction.
            if (File.Exists(this.sourceFile))
            {
                // The result is ignored; if RawData ends up null, _getData yields null and that is
                // what gets serialized.
                this.ReadFromFile();

                jsonise json = new jsonise();

                Json.data = json.Serialize(_getData());
            }

            return Json.data;
        }

        private vatrawdata _getData()
        {
            vatrawdata d = null;

            try
            {

                // Only these eleven fields are copied. A null RawData throws here, the catch
                // swallows it, and d stays null.
                d = new vatrawdata()
                {
                    periodKey = RawData.periodKey,
                    vatDueSales = RawData.vatDueSales,
                    vatDueAcquisitions = RawData.vatDueAcquisitions,
                    totalVatDue = RawData.totalVatDue,
                    vatReclaimedCurrPeriod = RawData.vatReclaimedCurrPeriod,
                    netVatDue = RawData.netVatDue,
                    totalValueSalesExVAT = RawData.totalValueSalesExVAT,
                    totalValuePurchasesExVAT = RawData.totalValuePurchasesExVAT,
                    totalValueGoodsSuppliedExVAT = RawData.totalValueGoodsSuppliedExVAT,
                    totalAcquisitionsExVAT = RawData.totalAcquisitionsExVAT,
                    finalised = RawData.finalised
                };



            }
            catch (Exception)
            {
            }

            return d;
        }
    }
}
