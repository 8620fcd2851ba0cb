// Stands in for the alarm message server: answers the SOAP 1.1 operations Register and
// GetMessage that the program's AlarmService client sends.
// Usage: AlarmServer [prefix, default http://localhost:8731/] [message]
using System.Net;
using System.Text;
using System.Xml.Linq;

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
XNamespace tempuri = "http://tempuri.org/";
string prefix = args.Length > 0 ? args[0] : "http://localhost:8731/";
string message = args.Length > 1 ? args[1] : string.Empty;
int lastUserId = 0;
var served = new HashSet<int>();

var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("Alarm message server stand-in on " + prefix);

while (true)
{
    HttpListenerContext context = listener.GetContext();
    XElement operation = XDocument.Load(context.Request.InputStream).Descendants(soap + "Body").Elements().First();
    string name = operation.Name.LocalName;
    string result;
    if (name == "Register")
    {
        result = (++lastUserId).ToString();
    }
    else
    {
        int userId = (int)operation.Element(tempuri + "userId")!;
        // Each user gets the message once, then nothing new.
        result = served.Add(userId) ? message : string.Empty;
    }
    Console.WriteLine($"{name}: {result}");

    var answer = new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
        new XElement(soap + "Body", new XElement(tempuri + (name + "Response"), new XElement(tempuri + (name + "Result"), result)))));
    byte[] body = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
    context.Response.ContentType = "text/xml; charset=utf-8";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}
