// Stand-in for the company's mail web service Mail_WebServices.asmx: answers its SOAP call MailSend
// on the URL that the setting Url names and, in place of the company's mail server, writes each mail
// as an .eml file into the folder that the setting Outbox names. A failure answers a SOAP Fault.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Xml.Linq;

namespace MailService
{
    static class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";

        static void Main()
        {
            string url = ConfigurationManager.AppSettings["Url"];
            var smtp = new SmtpClient
            {
                DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                PickupDirectoryLocation = Path.GetFullPath(ConfigurationManager.AppSettings["Outbox"])
            };
            Directory.CreateDirectory(smtp.PickupDirectoryLocation);
            var listener = new HttpListener();
            listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                XElement answer;
                try
                {
                    var call = XDocument.Load(context.Request.InputStream).Descendants(Tempuri + "MailSend").Single();
                    Func<string, string> argument = name => (string)call.Element(Tempuri + name) ?? "";
                    var mail = new MailMessage
                    {
                        From = new MailAddress(argument("MailFrom")),
                        Subject = argument("Subject"),
                        Body = argument("Body"),
                        IsBodyHtml = true
                    };
                    AddAll(mail.To, argument("MailTo"));
                    AddAll(mail.CC, argument("MailCC"));
                    AddAll(mail.Bcc, argument("MailBCC"));
                    smtp.Send(mail);
                    answer = new XElement(Tempuri + "MailSendResponse");
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    answer = new XElement(Soap + "Fault",
                        new XElement("faultcode", "soap:Server"),
                        new XElement("faultstring", ex.Message));
                }
                context.Response.ContentType = "text/xml; charset=utf-8";
                var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body", answer));
                using (var writer = new StreamWriter(context.Response.OutputStream, new UTF8Encoding(false)))
                    envelope.Save(writer);
            }
        }

        /// <summary>
        /// Adds each address of a ';'-separated list, skipping empty ones.
        /// </summary>
        static void AddAll(MailAddressCollection addresses, string list)
        {
            foreach (string address in list.Split(';').Where(a => a.Trim() != ""))
                addresses.Add(address.Trim());
        }
    }
}
