namespace Jallevo.HMRC.MTD {
    public class AccountingPeriod {
        public string start { get; set; }
        public string end { get; set; }
    }


    /// <summary>
    /// Adds the accounting period and type to the base company details for a self-employment
    /// business.
    /// </summary>
    internal class Company : comp {

        public AccountingPeriod accountingPeriod { get; set; }
        public string accountingType { get; set; }
        
    }


    /// <summary>
    /// The details of a self-employment business, as HMRC takes them.
    /// </summary>
    public class comp {
        public string commencementDate { get; set; }
        public string tradingName { get; set; }
        public string businessDescription { get; set; }
        public string businessAddressLineOne { get; set; }
        public string businessAddressLineTwo { get; set; }
        public string businessAddressLineThree { get; set; }
        public string businessAddressLineFour { get; set; }
        public string businessPostcode { get; set; }
    }

    /// <summary>
    /// Period JSON that a caller may supply; when empty Hello sends the figures of DataServices.
    /// </summary>
    public class SelfAssessment {
        public string SelfEmployment { get; set; }
    }
}
