/*
 * Holds what the client knows about the touch server and builds the XML messages sent to it.
 * ParserXml2ServerInfor reads the version message received first, and InitVersion stores it and
 * picks protocolFormat. That format then decides what GetRequestString and GetProtocolString
 * produce, while GetMoveThresholdString does not depend on it. Every outgoing message ends in a
 * NUL, the same terminator the client splits incoming text on. All state is static and shared with
 * MTSocketClient, which reads isOldVersion to decide whether to keep reading.
 */
using System.Windows;

using System.Xml;
using System.IO;

namespace RALNOLIO.Multitouch.Client
{
    class MTSocketServer
    {
        static private int _major = 0;
        static private int _minor = 0;
        static private int _release = 0;
        static private int _build = 0;
        static private string _buildDate = "";
        
        /// <summary>
        /// Built as major.minor.build.release, with build before release, and used only in the
        /// old-version message.
        /// </summary>
        static private string fullVersion = "";
      
        /// <summary>
        /// Read by MTSocketClient after the first chunk: true means no further reads are issued.
        /// </summary>
        internal static bool isOldVersion = false;

        internal static SocketProtocolFormat protocolFormat;
        
        /// <summary>
        /// Sets the static format only when an instance is created; InitVersion and the parser
        /// overwrite it afterwards.
        /// </summary>
        public MTSocketServer()    
        {           
            protocolFormat = SocketProtocolFormat.Format1;
        }

        /// <summary>
        /// Stores the reported version and picks the protocol. A version above 1.8 selects
        /// Format0x0102; anything else sets isOldVersion and shows a blocking message box.
        /// </summary>
        internal static void InitVersion(int major, int minor, int release, int build,string buildDate)
        {
            _major = major;
            _minor = minor;
            _release = release;
            _build = build;
            _buildDate = buildDate;
            fullVersion = _major + "." + _minor + "." + _build + "." + _release;
            
            isOldVersion = false;
            
            // The minor counts only under major 1, so 2.0 is new.
            if (_major > 1 || (_major == 1 && _minor > 8))
            {
                // For example, 1.9 and 2.0 reach here, while 1.8 and 0.9 take the else branch.
                MTSocketServer.protocolFormat = SocketProtocolFormat.Format0x0102;
            }
            else
            {
                isOldVersion = true;
                // The message box runs on whichever thread called InitVersion, which from the
                // client is a socket callback thread, and protocolFormat keeps its earlier value.
                System.Windows.MessageBox.Show("Error, old version of RALNOLIO MultiTouch Server: " + fullVersion + " ! Please update to the latest server!");
                return;
            }


        }

        /// <summary>
        /// Looks for a root element named version whose arguments children are major, minor,
        /// release, build and build date, in that order, and passes them to InitVersion. A message
        /// with any other name changes nothing.
        /// </summary>
        internal static void ParserXml2ServerInfor(XmlDocument xml)
        {
            XmlNodeList clist = xml.ChildNodes;
            for (int i = 0; i < clist.Count; i++)
            {
                XmlNode cNode = clist.Item(i);
                // A declaration or comment node has no attributes and is passed over.
                if ((cNode.Attributes != null) && (cNode.Attributes["name"] != null) && (cNode.Attributes["name"].Value == "version"))
                {
                    try
                    {
                        XmlNodeList arglist = cNode.SelectNodes("arguments")[0].ChildNodes;
                        int nMajor = int.Parse(arglist[0].InnerText);
                        int nMinor = int.Parse(arglist[1].InnerText);
                        int nRelease = int.Parse(arglist[2].InnerText);
                        int nBuild = int.Parse(arglist[3].InnerText);
                        string buildDate = arglist[4].InnerText;
                        InitVersion(nMajor, nMinor, nRelease, nBuild, buildDate);
                    }
                    catch
                    {
                        // A missing arguments element or a missing or non-numeric field falls back
                        // to Format0 and leaves isOldVersion unchanged.
                        MTSocketServer.protocolFormat = SocketProtocolFormat.Format0;
                    }
                }
            }
        }

        /// <summary>
        /// For Format0x0102, writes an invoke named send_request whose object holds version, type,
        /// app_name and process_id properties. For example, the version property is a property
        /// element with id version around a number element with text 258. Any other format returns
        /// an empty string.
        /// </summary>
        internal static string GetRequestString()
        {
            string sendString = "";
            switch (MTSocketServer.protocolFormat)
            {
                case SocketProtocolFormat.Format0x0102:
                    using (StringWriter sw = new StringWriter())
                    {
                        XmlTextWriter xtw = new XmlTextWriter(sw);
                        xtw.Formatting = System.Xml.Formatting.None;
                        xtw.WriteStartElement("invoke");
                        xtw.WriteStartAttribute("name");
                        xtw.WriteString("send_request");
                        xtw.WriteEndAttribute();
                        xtw.WriteStartAttribute("returntype");
                        xtw.WriteString("xml");
                        xtw.WriteEndAttribute();
                        xtw.WriteStartElement("arguments");
                        xtw.WriteStartElement("object");
                        WriteSendRequestProperty(xtw, "id", "version", "number", GetProtocolString());
                        WriteSendRequestProperty(xtw, "id", "type", "number", TouchOptions.Request.ToString());
                        // A null appExePath gives an empty app_name element, since XmlTextWriter
                        // writes no text for null.
                        WriteSendRequestProperty(xtw, "id", "app_name", "string", MTSocketClient.appExePath);
                        WriteSendRequestProperty(xtw, "id", "process_id", "number", MTSocketClient.appProcessId.ToString());                        
                        xtw.WriteEndElement();//end of object
                        xtw.WriteEndElement();//end of arguments
                        xtw.WriteEndElement();//endof invoke

                        // Appends the NUL terminator; formatting None keeps the whole message on
                        // one line.
                        sendString = sw.ToString() + '\0';
                    }
                    break;
                
                case SocketProtocolFormat.Format1:
                default:
                    sendString = "";
                    break;

            }
         
            return sendString;
        }

        /// <summary>
        /// Builds a send_threshold invoke with a single move_threshold property set to 0. The
        /// client sends it first after connecting.
        /// </summary>
        internal static string GetMoveThresholdString()        {
            string sendString = "";
            
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.Formatting = System.Xml.Formatting.None;
                xtw.WriteStartElement("invoke");
                xtw.WriteStartAttribute("name");
                xtw.WriteString("send_threshold");
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("returntype");
                xtw.WriteString("xml");
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("arguments");
                xtw.WriteStartElement("object");
                WriteSendRequestProperty(xtw, "id", "move_threshold", "number", "0");
                xtw.WriteEndElement();//end of object
                xtw.WriteEndElement();//end of arguments

                xtw.WriteEndElement();//endof invoke

                sendString = sw.ToString() + '\0';
            }

            return sendString;
        }



        /// <summary>
        /// Writes one property element carrying a single attribute, plus one child element holding
        /// the value text, such as id=type around a number element.
        /// </summary>
        private static void WriteSendRequestProperty(XmlTextWriter xtw,                                                                                          
                                                                                         string attributeName, string attributeString,
                                                                                         string elementName, string elementString)
        {
            xtw.WriteStartElement("property");
            xtw.WriteStartAttribute(attributeName);
            xtw.WriteString(attributeString);
            xtw.WriteEndAttribute();
            xtw.WriteStartElement(elementName);
            xtw.WriteString(elementString);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
        }

        /// <summary>
        /// 258 is 0x0102, the value matching Format0x0102; other formats give an empty string.
        /// </summary>
        private static string GetProtocolString()
        {
            string  protocolVersion = "";
            switch (MTSocketServer.protocolFormat)
            {
                case SocketProtocolFormat.Format0x0102:
                    protocolVersion = "258";
                    break;
                case SocketProtocolFormat.Format1:
                default:
                    break;
                    
            }
            return protocolVersion;

        }




    }
}
