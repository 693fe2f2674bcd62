namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// Wraps a raw string so that it serializes as an object with one "data" field.
    /// </summary>
    public class JsonString {
        public string data { get; set; }
    }



    /// <summary>
    /// Service name list serialized as "serviceNames", used when creating an agent test user.
    /// </summary>
    public class agent {
        public string[] serviceNames = new string[] { "agent-services" };

    }

    /// <summary>
    /// Service names requested when creating an organisation test user.
    /// </summary>
    public class organisation {
        public string[] serviceNames = new string[] { "corporation-tax", "paye-for-employers", "submit-vat-returns", "mtd-vat" };
    }

    /// <summary>
    /// Test user JSON that a caller may supply; when empty Hello sends the default service names.
    /// </summary>
    public class TestUser {
        public string Agent { get; set; }
        public string Organisation { get; set; }
    }
}
