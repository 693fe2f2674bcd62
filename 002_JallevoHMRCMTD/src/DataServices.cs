/*
 * Loads self-employment figures from an XML file and reshapes them into the period objects that
 * are sent as JSON. ReadFromFile must run first, because it fills the shared IncomesExpenses field
 * from sourceFile and every period builder reads that field. _getIncomes and _getExpenses catch
 * their own failures into the error text and return null, so the combined period objects can carry
 * null parts instead of throwing. Inspect turns the undated period shape into JSON for viewing,
 * and getIncomes2 reads a fixed car XML file and returns JSON or error text. The other members are
 * created on first read.
 */
using System;

namespace Jallevo.HMRC.MTD {
    public class DataServices : iDataServices {

        // future use to allow build an object to extract source date from file or external source
        public string sourceFile { get; set; }

        /// <summary>
        /// Created in the constructor. The getter rebuilds it if a caller has set it to null, so a
        /// read never returns null.
        /// </summary>
        JsonDataService _vatdataservice = null;

        public JsonDataService VatDataService {
            get {
                if (_vatdataservice == null) {
                    _vatdataservice = new JsonDataService();
                }
                return _vatdataservice;
            }
            set {
                _vatdataservice = value;

            }
        }

        /// <summary>
        /// Stays null until the TestUser getter first reads it and creates a new one.
        /// </summary>
        TestUser _testuser = null;

        SelfAssessment _selfassessment = null;

        /// <summary>
        /// Holds the latest error text. _getIncomes writes this field directly and _getExpenses
        /// writes it through Error; each replaces earlier text. It starts empty, not null.
        /// </summary>
        string _error = "";


        /// <summary>
        /// Filled only by ReadFromFile. It is null until then, and null again whenever the
        /// deserialiser returns nothing.
        /// </summary>
        SelfEmployment IncomesExpenses = null;



        /// <summary>
        /// Creates the VAT JSON service at once, unlike the other members, which wait for their
        /// first read.
        /// </summary>
        public DataServices() {

            _vatdataservice = new JsonDataService();

        }


        public TestUser TestUser {
            get {
                if (_testuser == null) {
                    _testuser = new TestUser();
                }
                return _testuser;
            }
            set {
                _testuser = value;
            }
        }

        public string Error {
            get {
                return _error;
            }
            set {
                _error = value;
            }
        }



        public SelfAssessment SelfAssessment {
            get {
                if (_selfassessment == null) {
                    _selfassessment = new SelfAssessment();
                }
                return _selfassessment;
            }
            set {
                _selfassessment = value;
            }
        }







        //Create an object populatesd from data from a file source
        public bool ReadFromFile() {

            // Load Data from xml file
            // A null result means nothing usable was read, and the method reports false.
            IncomesExpenses = Xml.DeserializeFromFile<SelfEmployment>(sourceFile);

            if (IncomesExpenses == null) {

                return false;

            }

            return true;

        }






        /// <summary>
        /// Maps the record's turnover and other income onto an Incomes object. If no record is
        /// loaded, the null access is caught, its base exception text goes to _error, and the
        /// method returns null.
        /// </summary>
        private Incomes _getIncomes() {

            Incomes income = null;

            try
            {

                income = new Incomes() {
                    turnover = new Turnover() { amount = IncomesExpenses.incomessturnover },
                    other = new Other() { amount = IncomesExpenses.incomesother}
                };

            }
            catch (Exception e) {
                _error = e.GetBaseException().ToString();
            }

            return income;

        }


        /// <summary>
        /// Copies each expense amount and its disallowable part from the loaded record into the
        /// matching category, fourteen in all. Any exception, such as no record being loaded, is
        /// stored through Error, and the method returns null.
        /// </summary>
        private Expenses _getExpenses() {

            Expenses ex = null;
            try
            {
                ex = new Expenses() {
                    costOfGoodsBought = new CostOfGoodsBought() {
                        amount= IncomesExpenses.expcostofgoodsbought,
                        disallowableAmount= IncomesExpenses.expcostofgoodsboughtdisallow
                    },
                    cisPaymentsToSubcontractors = new CisPaymentsToSubcontractors() {
                        amount= IncomesExpenses.expcispaymentstosubcontractors,
                        disallowableAmount= IncomesExpenses.expcispaymentstosubcontractorsdisallow
                    },
                    staffCosts = new StaffCosts() {
                        amount = IncomesExpenses.expstaffcosts,
                        disallowableAmount= IncomesExpenses.expstaffcostsdisallow
                    },
                    travelCosts = new TravelCosts() {
                        amount= IncomesExpenses.exptravelCosts,
                        disallowableAmount= IncomesExpenses.exptravelCostsdisallow
                    },
                    premisesRunningCosts = new PremisesRunningCosts() {
                        amount= IncomesExpenses.exppremisesrunningcosts,
                        disallowableAmount= IncomesExpenses.exppremisesrunningcostsdisallow
                    },
                    maintenanceCosts = new MaintenanceCosts() {
                        amount= IncomesExpenses.expmaintenancecosts,
                        disallowableAmount= IncomesExpenses.expmaintenancecostsdisallow
                    },
                    adminCosts = new AdminCosts() {
                        amount= IncomesExpenses.expadmincosts,
                        disallowableAmount= IncomesExpenses.expadmincostsdisallow
                    },
                    advertisingCosts = new AdvertisingCosts() {
                        amount= IncomesExpenses.expadvertisingcosts,
                        disallowableAmount= IncomesExpenses.expadvertisingcostsdisallow
                    },
                    interest = new Interest() {
                        amount= IncomesExpenses.expinterest,
                        disallowableAmount= IncomesExpenses.expinterestdisallow
                    },
                    financialCharges = new FinancialCharges() {
                        amount= IncomesExpenses.expfinancialcharges,
                        disallowableAmount= IncomesExpenses.expfinancialchargesdisallow
                    },
                    badDebt = new BadDebt() {
                        amount= IncomesExpenses.expbaddebt,
                        disallowableAmount= IncomesExpenses.expbaddebtdisallow
                    },

                    professionalFees = new ProfessionalFees() {
                        amount= IncomesExpenses.expprofessionalfees,
                        disallowableAmount= IncomesExpenses.expprofessionalfeesdisallow
                    },

                    depreciation = new Depreciation() {
                        amount= IncomesExpenses.expdepreciation,
                        disallowableAmount= IncomesExpenses.expdepreciationdisallow
                    },

                    other = new Other2() {
                        amount= IncomesExpenses.expother,
                        disallowableAmount= IncomesExpenses.expotherdisallow
                    }

                };
            }
            catch (Exception e) {
                Error = e.GetBaseException().ToString();
            }

            return ex;

        }






        /// <summary>
        /// from and to are read straight from the record, outside any try, so this builder throws
        /// if ReadFromFile has loaded nothing. Incomes and expenses fall back to null on their own
        /// failures.
        /// </summary>
        private selfEmploymentPeriods _getSEUpdateData() {

            var seup = new selfEmploymentPeriods() {
                from = IncomesExpenses.from,
                to = IncomesExpenses.to,
                incomes = _getIncomes(),
                expenses = _getExpenses()
            };

            return seup;
        }

        /// <summary>
        /// Same as the dated builder but without from and to, so it never reads the record
        /// directly. With no record loaded it returns an object whose parts are null instead of
        /// throwing.
        /// </summary>
        private selfEmploymentUpdatedPeriodData _getSEUpdatedData() {

            var seup = new selfEmploymentUpdatedPeriodData() {
                incomes = _getIncomes(),
                expenses = _getExpenses()
            };

            return seup;
        }

        public selfEmploymentUpdatedPeriodData getSEUpdatedData() {

            return _getSEUpdatedData();

        }


        /// <summary>
        /// The builders swallow their own errors, so this catch sees only failures in creating the
        /// serialiser or serialising. The starting text is always replaced, either by JSON or by
        /// the base exception text.
        /// </summary>
        public string Inspect() {

            string output = "working";

            selfEmploymentUpdatedPeriodData seupdatedperiod = null;

            try {

                 seupdatedperiod = _getSEUpdatedData();

                jsonise json = new jsonise();

                output = json.Serialize(seupdatedperiod);


            }

            catch (Exception e) {

                output = e.GetBaseException().ToString();

            }

            return output;


        }

        /// <summary>
        /// Reads a CarCollection from a fixed local path and returns it as JSON. A missing file or
        /// bad XML returns the base exception text instead, so both outcomes arrive as the same
        /// string type.
        /// </summary>
        public string getIncomes2() {

            string output = "";

            try {


                CarCollection data = null;

                string filepath = @"C:\Temp\myXMLFile2.xml";

                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(CarCollection));
                // The using block closes the file before serialisation starts, and also when
                // Deserialize throws.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filepath)) {

                    data = (CarCollection)xs.Deserialize(sr);
                }

                jsonise json = new jsonise();

                output = json.Serialize(data);

            }
            catch (Exception e) {

                output=e.GetBaseException().ToString();
            }

            return output;


        }



    }
}
