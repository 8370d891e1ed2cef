// STAND-IN for the channel manager at the fetch URL (I_URL of method RS), which can't be had here.
// It holds the bookings of a data file (see sample-bookings.xml: each Location with its
// LocationId, Username and Password, and its Booking elements in the order they came in) and
// answers OTA_FetchBookingsRQ: the bookings after LastBookingReceived's UniqueId, or the latest
// booking for FetchLastBooking. Wrong credentials or an unknown location get an Error reply. The
// reply is a small XML document of its own form; the service forwards it without reading it.
using System.Xml.Linq;

sealed class ChannelManagerStandIn
{
    readonly XElement held;

    public ChannelManagerStandIn(string bookingsFile)
    {
        held = XElement.Load(bookingsFile);
    }

    public string Answer(string body)
    {
        XElement request;
        try { request = XElement.Parse(body); }
        catch (System.Xml.XmlException ex) { return Error("Not an XML request: " + ex.Message); }
        XElement authentication = request.Element("Authentication");
        XElement location = request.Element("Location");
        string locationId = (string)location?.Attribute("LocationId");
        XElement account = held.Elements("Location").FirstOrDefault(l => (string)l.Attribute("LocationId") == locationId);
        if (account == null)
            return Error("Unknown location " + locationId);
        if ((string)account.Attribute("Username") != (string)authentication?.Element("Username")
            || (string)account.Attribute("Password") != (string)authentication?.Element("Password"))
            return Error("Invalid credentials for location " + locationId);
        List<XElement> bookings = account.Elements("Booking").ToList();
        XElement last = location.Element("LastBookingReceived");
        IEnumerable<XElement> reply = last != null
            ? bookings.Skip(bookings.FindIndex(b => (string)b.Attribute("UniqueId") == (string)last.Attribute("UniqueId")) + 1)
            : bookings.Skip(Math.Max(0, bookings.Count - 1));
        return new XElement("OTA_FetchBookingsRS", new XAttribute("LocationId", locationId),
            new XElement("Success"), new XElement("Bookings", reply)).ToString();
    }

    static string Error(string message) =>
        new XElement("OTA_FetchBookingsRS", new XElement("Error", message)).ToString();
}
