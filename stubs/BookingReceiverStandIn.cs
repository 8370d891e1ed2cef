// STAND-IN for the booking receiver at POSTURL (wins.xml), which can't be had here. It keeps every
// body posted to it as a file of its own, post-1.xml, post-2.xml and so on, in the inbox folder,
// and answers with a short acknowledgement.
sealed class BookingReceiverStandIn
{
    readonly string inbox;
    int received;

    public BookingReceiverStandIn(string inbox)
    {
        this.inbox = inbox;
        Directory.CreateDirectory(inbox);
        received = Directory.GetFiles(inbox, "post-*.xml").Length;
    }

    public string Answer(string body)
    {
        string file = Path.Combine(inbox, "post-" + Interlocked.Increment(ref received) + ".xml");
        File.WriteAllText(file, body);
        return "<Received File=\"" + Path.GetFileName(file) + "\"/>";
    }
}
