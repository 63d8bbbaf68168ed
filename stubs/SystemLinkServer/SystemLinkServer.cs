// STAND-IN for XA's SystemLink servlet (/SystemLink/servlet/SystemLinkServlet), which can't be had
// here. It answers the System-Link XML that the program posts: Login, Logout and a Request holding
// one Create, Update or Delete of a domain class, keeping the objects in memory by their Key
// properties. Started as: SystemLinkServer PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SystemLinkServer
{
    public class SystemLinkServer
    {
        private HttpListener listener = new HttpListener();
        private string strUser, strPassword;
        private List<string> lstSessions = new List<string>();
        //--domain class and key, then the object's properties
        private Dictionary<string, Dictionary<string, string>> OBJECTS = new Dictionary<string, Dictionary<string, string>>();
        public List<string> LINES = new List<string>();

        public static void Main(string[] args)
        {
            new SystemLinkServer(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("SystemLink stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
        public SystemLinkServer(int iPort, string strUser, string strPassword)
        {
            this.strUser = strUser; this.strPassword = strPassword;
            listener.Prefixes.Add("http://*:" + iPort + "/");
            listener.Start();
            new Thread(() => { while (listener.IsListening) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }
        public void Stop() { listener.Close(); }
        //--
        private void Answer(HttpListenerContext context)
        {
            string strRequest = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            XElement xeResponse;
            lock (OBJECTS)
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(strRequest), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                    xeResponse = Respond(XDocument.Load(reader).Root.Elements().First());
            }
            byte[] byResponse = Encoding.UTF8.GetBytes(new XElement("System-Link", xeResponse).ToString());
            context.Response.ContentType = "text/xml";
            context.Response.OutputStream.Write(byResponse, 0, byResponse.Length);
            context.Response.Close();
        }
        private XElement Respond(XElement xeCall)
        {
            if (xeCall.Name == "Login")
            {
                bool bLogin = (string)xeCall.Attribute("userId") == strUser && (string)xeCall.Attribute("password") == strPassword;
                string strSession = Guid.NewGuid().ToString("N");
                if (bLogin) lstSessions.Add(strSession);
                Print("Login " + (string)xeCall.Attribute("userId") + " " + Result(bLogin));
                return new XElement("LoginResponse", new XAttribute("actionSucceeded", bLogin ? "true" : "false"),
                    bLogin ? new XElement("SessionHandle", new XAttribute("value", strSession)) : null);
            }
            bool bSession = lstSessions.Contains((string)xeCall.Attribute("sessionHandle"));
            if (xeCall.Name == "Logout")
            {
                lstSessions.Remove((string)xeCall.Attribute("sessionHandle"));
                Print("Logout " + Result(bSession));
                return new XElement("LogoutResponse", new XAttribute("actionSucceeded", bSession ? "true" : "false"));
            }
            //--a Request: one Create, Update or Delete
            XElement xeAction = xeCall.Elements().First();
            string strAction = xeAction.Name.LocalName, strDomain = (string)xeAction.Attribute("domainClass");
            XElement xeEntity = xeAction.Element("DomainEntity") ?? new XElement("DomainEntity");
            Dictionary<string, string> dicKey = Properties(xeEntity.Element("Key")), dicProperties = Properties(xeEntity);
            string strKey = String.Join(", ", dicKey.Select(x => x.Key + "=" + x.Value));
            string strObject = strDomain + " [" + strKey + "]", strError = null;
            //--
            if (!bSession) strError = "Session is not valid";
            else if (strAction == "Create" && OBJECTS.ContainsKey(strObject)) strError = strObject + " already exists";
            else if (strAction != "Create" && !OBJECTS.ContainsKey(strObject)) strError = strObject + " does not exist";
            else if (strAction == "Delete") OBJECTS.Remove(strObject);
            else
            {
                if (strAction == "Create") OBJECTS[strObject] = new Dictionary<string, string>(dicKey);
                foreach (KeyValuePair<string, string> property in dicProperties) OBJECTS[strObject][property.Key] = property.Value;
            }
            Print(strAction + " " + strDomain + " [" + strKey + "] {" + String.Join(", ", dicProperties.Select(x => x.Key + "=" + x.Value)) + "} " +
                Result(strError == null) + (strError == null ? "" : ": " + strError));
            return new XElement(strAction + "Response", new XAttribute("name", (string)xeAction.Attribute("name") ?? ""),
                new XAttribute("actionSucceeded", strError == null ? "true" : "false"),
                strError == null ? null : new XElement("Exception", new XElement("Message", new XCData("(E) " + strError))));
        }
        private static Dictionary<string, string> Properties(XElement xeParent)
        {
            Dictionary<string, string> dicProperties = new Dictionary<string, string>();
            if (xeParent != null)
                foreach (XElement xeProperty in xeParent.Elements("Property"))
                    dicProperties[(string)xeProperty.Attribute("path")] = (string)xeProperty.Element("Value");
            return dicProperties;
        }
        private static string Result(bool bSucceeded) { return bSucceeded ? "Succeeded" : "Failed"; }
        private void Print(string strLine)
        {
            LINES.Add(strLine);
            Console.WriteLine(strLine);
        }
    }
}
