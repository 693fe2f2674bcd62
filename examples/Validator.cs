using System;

static partial class Program
{
    // Examples.exe validator <file.xml> <schema.xsd> [targetNamespace]
    static void Validator(string[] args)
    {
        dynamic validator = Create("Jallevo.XML.Utilities");
        validator.Init(args[0], args[1]);
        validator.AddTargetNamespaces(args.Length > 2 ? args[2] : null);
        validator.Validate();
        Console.WriteLine("XMLFileIsValid: " + validator.XMLFileIsValid);
        Console.WriteLine("Error: " + validator.Error);
        Console.WriteLine("FailureMessage: " + validator.FailureMessage);
    }
}
