/*
 * Writes a one-element schema and an XML file into a fresh temp folder, then runs SchemaValidator
 * through Init, AddTargetNamespaces and Validate in that order. The tests check how
 * XMLFileIsValid, Error and FailureMessage tell valid, schema-breaking, malformed and missing
 * input apart.
 */
using System.IO;
using Jallevo.XML.Utilities;
using Xunit;

public class SchemaValidatorTests
{
    /// <summary>
    /// The schema allows a root in namespace urn:t holding one int element n, so text that is not
    /// an integer breaks it.
    /// </summary>
    const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' elementFormDefault='qualified'>"
        + "<xs:element name='root'><xs:complexType><xs:sequence><xs:element name='n' type='xs:int'/></xs:sequence></xs:complexType></xs:element></xs:schema>";

    static SchemaValidator Validate(string xml)
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "s.xsd"), Schema);
        string file = Path.Combine(folder, "d.xml");
        // A null xml leaves d.xml unwritten, which is how the missing-file case is made.
        if (xml != null) File.WriteAllText(file, xml);
        var validator = new SchemaValidator();
        validator.Init(file, Path.Combine(folder, "s.xsd"));
        validator.AddTargetNamespaces("urn:t");
        validator.Validate();
        return validator;
    }

    [Fact]
    public void ValidFileIsValid()
    {
        var validator = Validate("<root xmlns='urn:t'><n>5</n></root>");
        Assert.True(validator.XMLFileIsValid);
        Assert.False(validator.Error);
    }

    [Fact]
    public void SchemaBreakIsInvalidWithTheValidatorsMessage()
    {
        var validator = Validate("<root xmlns='urn:t'><n>five</n></root>");
        Assert.False(validator.XMLFileIsValid);
        Assert.False(validator.Error);
        Assert.Contains("five", validator.FailureMessage);
    }

    [Fact]
    public void MalformedFileIsInvalidNotAnError()
    {
        // The n element is never closed, so the file is not well-formed; this is expected to count
        // as invalid with a message, not as an Error.
        var validator = Validate("<root xmlns='urn:t'><n>5</root>");
        Assert.False(validator.XMLFileIsValid);
        Assert.False(validator.Error);
        Assert.False(string.IsNullOrEmpty(validator.FailureMessage));
    }

    [Fact]
    public void MissingFileSetsErrorAndLaterCallsDoNothing()
    {
        var validator = Validate(null);
        Assert.True(validator.Error);
        Assert.False(validator.XMLFileIsValid);
        Assert.Contains("d.xml", validator.FailureMessage);
    }
}
