/*
 * Fixed list of the service names requested for an individual.
 */
using System;

namespace Jallevo.HMRC.MTD {
    [Serializable()]
    public class individual {
        public string[] serviceNames = new string[] { "national-insurance", "self-assessment", "mtd-income-tax" };
    }
}
