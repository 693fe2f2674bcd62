namespace Jallevo.HMRC.MTD {
    // No caller reaches these classes through their interfaces, so the interfaces hold no members.
    public interface iDataServices { }

    public interface iJsonString { }

    interface ihttpbase { }
}
