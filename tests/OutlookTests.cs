/*
 * Checks how OfficeOutlook's recipient setters filter and rejoin addresses, how
 * emailAddresssValidator judges one address, and that the static send call answers false when run
 * here.
 */
using Jallevo.Outlook64;
using Xunit;

public class OutlookTests
{
    [Fact]
    public void RecipientSettersKeepValidAddressesInOrder()
    {
        var outlook = new OfficeOutlook();
        // Entries may be split by commas or semicolons, with stray spaces and empty entries. The
        // getter is expected to drop invalid entries and rejoin the rest with semicolons, keeping
        // input order.
        outlook.addressTo = " b@example.com, not an address ;a@example.org;; ";
        outlook.addressCC = "c@example.com,nobody@nowhere";
        outlook.addressBCC = "  ";
        Assert.Equal("b@example.com;a@example.org", outlook.addressTo);
        Assert.Equal("c@example.com", outlook.addressCC);
        Assert.Equal("", outlook.addressBCC);
    }

    [Theory]
    [InlineData("first.last@mail.example.com", true)]
    [InlineData("plainaddress", false)]
    [InlineData("a@b@example.com", false)]
    [InlineData("a b@example.com", false)]
    [InlineData("a@localhost", false)]
    public void IsValidEmailChecksOneAddress(string address, bool valid)
    {
        Assert.Equal(valid, emailAddresssValidator.IsValidEmail(address));
    }

    [Fact]
    public void SendViaOutlookAnswersFalseWithoutOutlook()
    {
        Assert.False(OfficeOutlook.sendEmailViaOutlook("me@example.com", "you@example.com", null, "s", "b", OfficeOutlook.BodyType.PlainText));
    }
}
