/*
 * Supplies fixed sample data in place of figures read from a file: a company record and two
 * self-employment period payloads. Each public method only forwards to a private builder, and each
 * builder constructs a fresh object graph on every call, so a caller can change one result without
 * affecting later calls. The two period payloads share the same date range and most expense
 * figures, and differ only in the incomes and in depreciation.
 */
namespace Jallevo.HMRC.MTD {
    internal static class DummyDataServices {


       

        /// <summary>
        /// Returns the sample business record, which adds an accounting type and an accounting
        /// period to the base comp fields.
        /// </summary>
        public static Company SAEmploymentCompanyData() {

            return _selfAssessmentEmpployentCompany();
        }

        /// <summary>
        /// Returns a selfEmploymentPeriod. Unlike the DataServices method of the same name, which
        /// returns an undated body, this one carries from and to.
        /// </summary>
        public static selfEmploymentPeriod getSEUpdatedData() {


            return _getSEUpdatedData();
        }

        /// <summary>
        /// Returns the selfEmploymentPeriods type. It has the same members as selfEmploymentPeriod
        /// but is a distinct class.
        /// </summary>
        public static selfEmploymentPeriods getSEUpdateData() {

            return _getSEUpdateData();

        }

        /// <summary>
        /// Uses cash accounting. All dates are year-month-day strings passed through exactly as
        /// written, with nothing parsing or checking them.
        /// </summary>
        static Company _selfAssessmentEmpployentCompany() {
            Company acompany = new Company() {
                accountingType = "CASH",
                commencementDate = "2016-01-01",
                tradingName = "Example Unlimited.",
                businessDescription = "Accountancy services",
                businessAddressLineOne = "1 Sample Road",
                businessAddressLineTwo = "Sampletown",
                businessAddressLineThree = "Greater Sampletown",
                businessAddressLineFour = "United Kingdom",
                businessPostcode = "ZZ99 9ZZ",
                accountingPeriod = new AccountingPeriod() {
                    start = "2017-04-06",
                    end = "2018-04-05"
                }
            };

            return acompany;
        }




        /// <summary>
        /// Figures: both incomes are 1000.25. Most expense categories are 100.25 with 50.25
        /// disallowable. Advertising is 250.50 with 100.50 disallowable, and depreciation's
        /// disallowable part equals its whole amount of 300.25.
        /// </summary>
        static selfEmploymentPeriod _getSEUpdatedData() {


            var  output = new selfEmploymentPeriod() {
                from = "2017-04-06",
                to = "2017-07-04",
                incomes = new Incomes() {
                    turnover = new Turnover() { amount = 1000.25 },
                    other = new Other() { amount = 1000.25 }
                },
                expenses = new Expenses() {
                    costOfGoodsBought = new CostOfGoodsBought() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    cisPaymentsToSubcontractors = new CisPaymentsToSubcontractors() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    staffCosts = new StaffCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    travelCosts = new TravelCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    premisesRunningCosts = new PremisesRunningCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    maintenanceCosts = new MaintenanceCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    adminCosts = new AdminCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    advertisingCosts = new AdvertisingCosts() {
                        amount = 250.50,
                        disallowableAmount = 100.50
                    },
                    interest = new Interest() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    financialCharges = new FinancialCharges() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    badDebt = new BadDebt() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },

                    professionalFees = new ProfessionalFees() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },

                    depreciation = new Depreciation() {
                        amount = 300.25,
                        disallowableAmount = 300.25
                    },

                    other = new Other2() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    }

                }
            };


            return output;
        }

        /// <summary>
        /// Builds a single Turnover of 100.25, the same turnover figure the multi-period sample
        /// uses.
        /// </summary>
        static Turnover GetTurnOver() {
            var RTurnOver = new Turnover() { amount = 100.25 };


            return RTurnOver;
        }





        /// <summary>
        /// Same layout and dates as the builder above. The differences are that both incomes are
        /// 100.25, and depreciation is 100.25 with the full 100.25 disallowable; every other
        /// expense figure matches.
        /// </summary>
        static selfEmploymentPeriods _getSEUpdateData() {

            var output = new selfEmploymentPeriods() {
                from = "2017-04-06",
                to = "2017-07-04",
                incomes = new Incomes() {
                    turnover = new Turnover() { amount = 100.25 },
                    other = new Other() { amount = 100.25 }
                },
                expenses = new Expenses() {
                    costOfGoodsBought = new CostOfGoodsBought() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    cisPaymentsToSubcontractors = new CisPaymentsToSubcontractors() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    staffCosts = new StaffCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    travelCosts = new TravelCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    premisesRunningCosts = new PremisesRunningCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    maintenanceCosts = new MaintenanceCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    adminCosts = new AdminCosts() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    advertisingCosts = new AdvertisingCosts() {
                        amount = 250.50,
                        disallowableAmount = 100.50
                    },
                    interest = new Interest() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    financialCharges = new FinancialCharges() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },
                    badDebt = new BadDebt() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },

                    professionalFees = new ProfessionalFees() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    },

                    depreciation = new Depreciation() {
                        amount = 100.25,
                        disallowableAmount = 100.25
                    },

                    other = new Other2() {
                        amount = 100.25,
                        disallowableAmount = 50.25
                    }

                }
            };

            return output;
        }

    }
}
