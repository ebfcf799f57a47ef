// Stand-in for the encryption server's SOAP web service (McAfeeService.asmx), the server that the
// wrapper registers users and PCs with. It answers the proxy's SOAP 1.1 calls on localhost from
// users and machines kept in memory, seeded from a file if one is given, and prints each call with
// its reply. Start: McAfeeService.exe [--seed FILE] [--default-group NAME] [--prefix URL]
// A seed file holds lines "user MAIL PASSWORD [GROUP]" and "machine NAME GROUP OWNER|- active|inactive".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace McAfeeService
{
    internal class User
    {
        public string Password;
        public string Group;
    }

    internal class Machine
    {
        public string Group;
        public string Owner;
        public bool Active;
        public string PolicyGroup;
        public readonly List<string> Users = new List<string>();
    }

    internal static class Program
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Tempuri = "http://tempuri.org/";

        private static readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Machine> machines = new Dictionary<string, Machine>(StringComparer.OrdinalIgnoreCase);
        private static string defaultGroup = "EUS_Deployment";

        // The real server reads who is signed in to Windows; this one keeps the last user named in
        // a SecurityHeader.
        private static string signedInMail;

        private static void Main(string[] args)
        {
            string prefix = "http://localhost:8089/";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--seed": Seed(args[i + 1]); break;
                    case "--default-group": defaultGroup = args[i + 1]; break;
                    case "--prefix": prefix = args[i + 1]; break;
                }
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("McAfeeService stand-in listening on " + prefix);
            while (true)
            {
                Answer(listener.GetContext());
            }
        }

        private static void Seed(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length >= 3 && w[0] == "user")
                {
                    users[w[1]] = new User { Password = w[2], Group = w.Length > 3 ? w[3] : "" };
                }
                else if (w.Length >= 5 && w[0] == "machine")
                {
                    Machine m = new Machine { Group = w[2], Owner = w[3] == "-" ? null : w[3], Active = w[4] == "active" };
                    if (m.Owner != null)
                    {
                        m.Users.Add(m.Owner);
                    }
                    machines[w[1]] = m;
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string method = "?";
            StringBuilder body = new StringBuilder();
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", Soap);
                ns.AddNamespace("t", Tempuri);
                XmlNode header = request.SelectSingleNode("/soap:Envelope/soap:Header/t:SecurityHeader/t:HPMailAddress", ns);
                if (header != null)
                {
                    signedInMail = header.InnerText;
                }
                XmlNode call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                method = call.LocalName;
                Dictionary<string, string> p = new Dictionary<string, string>();
                foreach (XmlNode arg in call.ChildNodes)
                {
                    p[arg.LocalName] = arg.InnerText;
                }

                object result = Call(method, p);
                Console.WriteLine(method + "(" + string.Join(", ", new List<string>(p.Values).ToArray()) + ") = " + (result ?? "null"));

                using (XmlWriter w = XmlWriter.Create(body, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    w.WriteStartElement("soap", "Envelope", Soap);
                    w.WriteStartElement("soap", "Body", Soap);
                    w.WriteStartElement(method + "Response", Tempuri);
                    if (result != null)
                    {
                        w.WriteElementString(method + "Result", Tempuri, result is bool ? ((bool)result ? "true" : "false") : (string)result);
                    }
                    w.WriteEndDocument();
                }
                context.Response.StatusCode = 200;
            }
            catch (Exception e)
            {
                Console.WriteLine(method + " failed: " + e.Message);
                body.Append("<soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>");
                context.Response.StatusCode = 500;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static object Call(string method, Dictionary<string, string> p)
        {
            string mail;
            p.TryGetValue("userMail", out mail);
            string name;
            p.TryGetValue("machineName", out name);
            User user = mail != null && users.ContainsKey(mail) ? users[mail] : null;
            Machine machine = name != null && machines.ContainsKey(name) ? machines[name] : null;

            switch (method)
            {
                case "IsUserExist":
                    return user != null;
                case "CreateUser":
                    if (user != null)
                    {
                        return "The user already exists";
                    }
                    if (Length(p, "password") < 8)
                    {
                        return "The password is too small";
                    }
                    users[mail] = new User { Password = p["password"], Group = p["group"] };
                    return "Success";
                case "ChangePassword":
                    if (user == null)
                    {
                        return "The user does not exist";
                    }
                    if (!p.ContainsKey("oldPassword") || p["oldPassword"] != user.Password)
                    {
                        return "The password is incorrect";
                    }
                    if (Length(p, "newPassword") < 8)
                    {
                        return "The password is too small";
                    }
                    user.Password = p["newPassword"];
                    return "Success";
                case "ResetPassword":
                    if (signedInMail == null || !users.ContainsKey(signedInMail))
                    {
                        return "The user does not exist";
                    }
                    users[signedInMail].Password = "12345";
                    return "Success";
                case "MachineExistSInDB":
                    return machine != null;
                case "CreateMachine":
                    if (machine != null)
                    {
                        return "The machine already exists";
                    }
                    machines[name] = new Machine { Group = defaultGroup };
                    return "Success";
                case "GetMachineOwner":
                    return machine == null ? null : machine.Owner;
                case "MachineIsCurrentlyActive":
                    return machine != null && machine.Active;
                case "IsUserAssigned":
                    return machine != null && machine.Users.Contains(mail);
                case "IsMachineInGroup":
                    return machine != null && machine.Group == p["group"];
            }

            if (machine == null)
            {
                return "The machine does not exist";
            }
            switch (method)
            {
                case "ReprovisionMachine":
                    machine.Active = false;
                    return "Success";
                case "SetUser":
                    if (user == null)
                    {
                        return "The user does not exist";
                    }
                    if (machine.Users.Contains(mail))
                    {
                        return "The user is already assigned";
                    }
                    machine.Users.Add(mail);
                    machine.Owner = machine.Owner ?? mail;
                    return "Success";
                case "MoveMachine":
                    machine.Group = p["group"];
                    return "Success";
                case "SetMachineConfigToGroup":
                    if (machine.Group != p["group"])
                    {
                        return "The machine is not in that group";
                    }
                    machine.PolicyGroup = p["group"];
                    return "Success";
            }
            throw new InvalidOperationException("Unknown method " + method);
        }

        private static int Length(Dictionary<string, string> p, string key)
        {
            return p.ContainsKey(key) ? p[key].Length : 0;
        }
    }
}
