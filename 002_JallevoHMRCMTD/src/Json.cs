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
}
