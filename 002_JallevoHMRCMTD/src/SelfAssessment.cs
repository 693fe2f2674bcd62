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


}
