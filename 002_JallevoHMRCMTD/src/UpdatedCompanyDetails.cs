/*
 * Returns fixed sample business details as a new comp object on each call. It fills only the base
 * fields and has no accounting type or period.
 */
using System.Security.Cryptography;

namespace Jallevo.HMRC.MTD {
    //Test Data
    internal class UpdatedCompanyDetails {

        public comp get() {
            comp acompany = new comp() {
                commencementDate = "2016-01-01",
                tradingName = "Jallevo Ltd.",
                businessDescription = "Software services",
                businessAddressLineOne = "1 Sample Way",
                businessAddressLineTwo = "Sampletown",
                businessAddressLineThree = "Greater Sampletown",
                businessAddressLineFour = "United Kingdom",
                businessPostcode = "ZZ99 9ZZ"
            };

            return acompany;
        }
    }
}
