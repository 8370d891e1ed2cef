// Starts the stand-ins for the outside servers that the service talks to, on loopback, as the
// command line asks (each part is optional):
//   --sql PORT --data FOLDER [--run DATABASE=SCRIPT ...]   SQL Server (SqlServerStandIn.cs); each
//                                                          script runs into a database that is new
//   --channel PORT --bookings FILE                         the channel manager (ChannelManagerStandIn.cs)
//   --receiver PORT --inbox FOLDER                         the booking receiver (BookingReceiverStandIn.cs)
// It prints "stand-ins ready" once all listen, and runs until Ctrl-C or SIGTERM.
using System.Net;
using System.Text;

var options = new Dictionary<string, List<string>>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (!options.ContainsKey(args[i]))
        options[args[i]] = new List<string>();
    options[args[i]].Add(args[i + 1]);
}
string Option(string name) => options.TryGetValue(name, out var values) ? values[0] : null;

if (Option("--sql") != null)
{
    var sql = new SqlServerStandIn(Option("--data") ?? "data");
    foreach (string run in options.GetValueOrDefault("--run", new List<string>()))
        sql.RunScript(run.Substring(0, run.IndexOf('=')), run.Substring(run.IndexOf('=') + 1));
    sql.Start(int.Parse(Option("--sql")));
}
if (Option("--channel") != null)
    ServeHttp(int.Parse(Option("--channel")), new ChannelManagerStandIn(Option("--bookings")).Answer);
if (Option("--receiver") != null)
    ServeHttp(int.Parse(Option("--receiver")), new BookingReceiverStandIn(Option("--inbox") ?? "inbox").Answer);
Console.WriteLine("stand-ins ready");
Thread.Sleep(Timeout.Infinite);

static void ServeHttp(int port, Func<string, string> answer)
{
    var listener = new HttpListener();
    listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    listener.Start();
    new Thread(() =>
    {
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes(answer(body));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(reply);
            context.Response.Close();
        }
    }) { IsBackground = true }.Start();
}
