/*
 * Carries one self-employment period as plain settable properties with no logic of its own: two
 * income figures, then fourteen expense figures, each followed by the part of it that is
 * disallowed.
 */
namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// Self-employment figures as DataServices reads them from an XML file: the period, the two
    /// incomes, and each expense with its disallowable part.
    /// </summary>
    public class SelfEmployment {
        /// <summary>
        /// The period bounds are kept as the strings read in; nothing here parses them as dates or
        /// checks that from comes before to.
        /// </summary>
        public string from { get; set; }
        public string to { get; set; }
        /// <summary>
        /// Amounts are doubles, so any figure never set stays 0 and no rounding to pence is done
        /// here.
        /// </summary>
        public double incomessturnover { get; set; }
        public double incomesother { get; set; }
        public double expcostofgoodsbought { get; set; }
        /// <summary>
        /// Each disallow value sits beside the expense it belongs to; nothing here keeps it at or
        /// below that expense.
        /// </summary>
        public double expcostofgoodsboughtdisallow { get; set; }
        public double expcispaymentstosubcontractors { get; set; }
        public double expcispaymentstosubcontractorsdisallow { get; set; }
        public double expstaffcosts { get; set; }
        public double expstaffcostsdisallow { get; set; }
        public double exptravelCosts { get; set; }
        public double exptravelCostsdisallow { get; set; }
        public double exppremisesrunningcosts { get; set; }
        public double exppremisesrunningcostsdisallow { get; set; }
        public double expmaintenancecosts { get; set; }
        public double expmaintenancecostsdisallow { get; set; }
        public double expadmincosts { get; set; }
        public double expadmincostsdisallow { get; set; }
        public double expadvertisingcosts { get; set; }
        public double expadvertisingcostsdisallow { get; set; }
        public double expinterest { get; set; }
        public double expinterestdisallow { get; set; }
        public double expfinancialcharges { get; set; }
        public double expfinancialchargesdisallow { get; set; }
        public double expbaddebt { get; set; }
        public double expbaddebtdisallow { get; set; }
        public double expprofessionalfees { get; set; }
        public double expprofessionalfeesdisallow { get; set; }
        public double expdepreciation { get; set; }
        public double expdepreciationdisallow { get; set; }
        public double expother { get; set; }
        public double expotherdisallow { get; set; }
    }
}
