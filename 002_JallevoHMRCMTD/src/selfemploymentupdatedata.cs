/*
 * Defines the JSON shapes for self-employment period figures. Each expense category holds an
 * amount and a disallowable amount, each income item holds only an amount, and Incomes and
 * Expenses gather them under named properties. Three wrapper types place these two groups in a
 * period body: two add from and to strings, and one carries only the groups. Amounts are double,
 * so values such as 100.25 are stored as binary approximations.
 */
using System;

namespace Jallevo.HMRC.MTD {
    // Json structures




    // Period Update Self-Employment 
    [System.Runtime.Serialization.DataContract]
    public class CostOfGoodsBought {

        /// <summary>
        /// Json.NET treats a DataContract class as opt-in and writes only members marked
        /// JsonProperty or DataMember, so this attribute is what includes the member there.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        /// <summary>
        /// Nothing here ties this value to amount; the depreciation samples set the two equal.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }


    }

    [System.Runtime.Serialization.DataContract]
    public class CisPaymentsToSubcontractors {

        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }


    }
    [System.Runtime.Serialization.DataContract]
    public class StaffCosts {

        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }

    }

    [System.Runtime.Serialization.DataContract]
    public class TravelCosts {

        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }

    }

    [System.Runtime.Serialization.DataContract]
    public class PremisesRunningCosts {

        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }

    }

    [System.Runtime.Serialization.DataContract]
    public class MaintenanceCosts {

        [Newtonsoft.Json.JsonProperty]
        public double amount { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public double disallowableAmount { get; set; }

    }

    [System.Runtime.Serialization.DataContract]
    public class AdminCosts {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class AdvertisingCosts {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class Interest {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class FinancialCharges {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class BadDebt {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class ProfessionalFees {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class Depreciation {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }

    /// <summary>
    /// Expense counterpart of the income Other, with a disallowable part added; Expenses exposes it
    /// through its other property.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Other2 {
        public double amount { get; set; }
        public double disallowableAmount { get; set; }
    }


    /// <summary>
    /// Carries Serializable rather than DataContract, so Json.NET's default contract writes amount
    /// as an ordinary public property.
    /// </summary>
    [Serializable()]
    public class Turnover {
        public double amount { get; set; }
    }

    /// <summary>
    /// The second income item beside turnover, holding a single amount.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Other {
        public double amount { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class Incomes {
        /// <summary>
        /// Carries both attributes so that Json.NET and a DataContract serialiser each write
        /// turnover and other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public Turnover turnover { get; set; }
        [Newtonsoft.Json.JsonProperty]
        [System.Runtime.Serialization.DataMember]
        public Other other { get; set; }
    }

    /// <summary>
    /// Fourteen categories, each a separate object. Nothing sets a default, so any category a
    /// builder leaves unset stays null; both sample builders and DataServices fill all fourteen.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Expenses {

        [Newtonsoft.Json.JsonProperty]
        public CostOfGoodsBought costOfGoodsBought { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public CisPaymentsToSubcontractors cisPaymentsToSubcontractors { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public StaffCosts staffCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public TravelCosts travelCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public PremisesRunningCosts premisesRunningCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public MaintenanceCosts maintenanceCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public AdminCosts adminCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public AdvertisingCosts advertisingCosts { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Interest interest { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public FinancialCharges financialCharges { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public BadDebt badDebt { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public ProfessionalFees professionalFees { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Depreciation depreciation { get; set; }
               public Other2 other { get; set; }
    }

    /// <summary>
    /// Dated period body. from and to are strings passed through unchecked, and DataServices may
    /// leave incomes or expenses null when building them fails.
    /// </summary>
    public class selfEmploymentPeriods {
        public string from { get; set; }
        public string to { get; set; }
        public Incomes incomes { get; set; }
        public Expenses expenses { get; set; }
    }


    /// <summary>
    /// Has the same members as selfEmploymentPeriods; the sample data uses this type for its
    /// updated-period payload.
    /// </summary>
    public class selfEmploymentPeriod {
            public string from { get; set; }
            public string to { get; set; }
            public Incomes incomes { get; set; }
            public Expenses expenses { get; set; }
    }

    /// <summary>
    /// Undated body that DataServices builds and Inspect serialises; it has no from or to.
    /// </summary>
    public class selfEmploymentUpdatedPeriodData {
        public Incomes incomes { get; set; }
        public Expenses expenses { get; set; }
    }
 
  
}
