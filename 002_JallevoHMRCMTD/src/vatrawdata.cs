namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// A VAT return: the period key, the nine figures and the finalised declaration.
    /// </summary>
    public class vatrawdata {
        public string periodKey { get; set; }
        public double vatDueSales { get; set; }
        public double vatDueAcquisitions { get; set; }
        public double totalVatDue { get; set; }
        public double vatReclaimedCurrPeriod { get; set; }
        public double netVatDue { get; set; }
        public double totalValueSalesExVAT { get; set; }
        public double totalValuePurchasesExVAT { get; set; }
        public double totalValueGoodsSuppliedExVAT { get; set; }
        public double totalAcquisitionsExVAT { get; set; }
        public bool finalised { get; set; }
    }
}
