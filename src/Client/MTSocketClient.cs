/*
 * Connects over TCP to a touch server, negotiates with it and turns its stream of NUL-terminated
 * XML messages into per-touch updates delivered on the main window's dispatcher thread. Init
 * starts a thread that begins the connect. ConnectCallback then sends the move-threshold message,
 * runs ConnectedCallBack and issues a first receive whose chunk is read as server version
 * information. After that, ReceiveDataCallback reads touch frames for as long as reads return
 * data. All state is static: dataStr buffers unparsed text, xml is reused for each message, and
 * rawTouchBlobs keeps the last accepted state of touch ids 0 to 31 between frames.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Threading;

namespace RALNOLIO.Multitouch.Client
{
    static class MTSocketClient
    {
        /// <summary>
        /// Assigned on the connect thread; Init treats a non-null value as already started, and
        /// Close sets it back to null.
        /// </summary>
        private static Socket sock;
        /// <summary>
        /// Sent to the server inside the identification request built by
        /// MTSocketServer.GetRequestString.
        /// </summary>
        public static string appExePath;
        /// <summary>
        /// -1 means no process id; with it and an empty appExePath, ReceiveServerInforCallback
        /// sends no identification request.
        /// </summary>
        public static int appProcessId = -1;

        /// <summary>
        /// Received text not yet split into messages; a partial message stays here until the rest
        /// of it arrives. Close sets it to null, which ParseDataCallback treats like empty.
        /// </summary>
        internal static string dataStr = "";
        /// <summary>
        /// One document reused for every message: each message is loaded, handed to the parse
        /// callback, then cleared, so a callback must read it before returning.
        /// </summary>
        internal static XmlDocument xml;
        /// <summary>
        /// Indexed by touch id; the static constructor fills 32 entries whose id equals their
        /// index.
        /// </summary>
        internal static RawBlob[] rawTouchBlobs;

        /// <summary>
        /// Called on the socket callback thread after the move-threshold message is sent and before
        /// receiving begins.
        /// </summary>
        internal static ZeroParamHandler ConnectedCallBack;
        internal static ZeroParamHandler ConnectFailCallBack;

        /// <summary>
        /// Set by SendCallback when a send completes; ConnectCallback blocks on it so the threshold
        /// message goes out before the connected callback runs.
        /// </summary>
        static ManualResetEvent sendDone = new ManualResetEvent(false);

        /// <summary>
        /// Set by ParseDataCallback from TouchUtil.GetTimer whenever buffered text is present, so
        /// it holds the time in milliseconds at which data was last handled.
        /// </summary>
        internal static double LastDataTimeStamp = 0;

        /// <summary>
        /// Raw blobs marked new and not yet sent, counted across a malformed frame until the next
        /// good frame sends them.
        /// </summary>
        static int touchDataCount = 0;
       
        /// <summary>
        /// Creates every blob up front so ParseTouchData can index by id without null checks.
        /// </summary>
        static MTSocketClient()
        {
            rawTouchBlobs = new RawBlob[32];
            for (int i = 0; i < rawTouchBlobs.Length; i++)
            {
                rawTouchBlobs[i] = new RawBlob();
                rawTouchBlobs[i].id = i;
            }
            LastDataTimeStamp = 0.0;
            xml = new XmlDocument();
        }

        /// <summary>
        /// Returns at once when sock is already set; otherwise the connect runs on a new thread
        /// named SocketThread so the caller is not blocked.
        /// </summary>
        public static void Init()
        {
            if (sock != null)
                return;
            try
            {
                Thread connectThread = new Thread(new ThreadStart(BeginConnect));
                connectThread.Name = "SocketThread";
                connectThread.Start();


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses TouchOptions.IP_Address as a literal address, with no host name lookup, and
        /// starts an asynchronous IPv4 TCP connect. A parse failure or socket error goes to
        /// ConnectFailCallBack.
        /// </summary>
        private static void BeginConnect()
        {

            try
            {
                IPAddress ipAddress = IPAddress.Parse(TouchOptions.IP_Address);
                IPEndPoint endPoint = new IPEndPoint(ipAddress, TouchOptions.Port);
                sock = new Socket(AddressFamily.InterNetwork,
                              SocketType.Stream,
                              ProtocolType.Tcp);

                // Connect to the remote endpoint.
                sock.BeginConnect(endPoint,
                                         new AsyncCallback(ConnectCallback),
                                         sock);
            }
            catch (Exception)
            {
                //not connectable, notify the owner.
                if (null != ConnectFailCallBack)
                {
                    ConnectFailCallBack();
                }
            }

        }

        /// <summary>
        /// Completes the connect, then sends the move-threshold request and waits on sendDone
        /// before notifying the owner and starting the first receive. EndConnect throws on a
        /// refused or timed-out connect, which lands in the catch and calls ConnectFailCallBack.
        /// </summary>
        private static void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);

                // Send a move_threshold request.
                string sendString = MTSocketServer.GetMoveThresholdString();
                // ASCII encoding turns any non-ASCII character into a question mark.
                byte[] byteData = Encoding.ASCII.GetBytes(sendString);
                client.BeginSend(byteData, 0, byteData.Length,
                                         0, new AsyncCallback(SendCallback), client);
                sendDone.WaitOne();

                //the callback to the sub-class
                if (null != ConnectedCallBack)
                {
                    ConnectedCallBack();
                }

                //begin receiving data in a callback loop.
                ReceiveSocketData();
            }
            catch (Exception)
            {
                //not connectable, notify the owner.
                if (null != ConnectFailCallBack)
                {
                    ConnectFailCallBack();
                }
            }
        }

        /// <summary>
        /// Starts the first read with a fresh StateObject. Its completion goes to
        /// ReceiveServerInforCallback, not the frame handler, so this first chunk is read as server
        /// information. An error here is swallowed, so no read starts and no failure callback runs.
        /// </summary>
        private static void ReceiveSocketData()
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = sock;

                sock.BeginReceive(state.buffer, 0, 1024, 0,
                                                new AsyncCallback(ReceiveServerInforCallback), state);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Handles the first chunk. Its messages go to ParserServerInfor, which acts only on a
        /// version message, so touch frames arriving in the same read are dropped. A trailing
        /// partial message stays in dataStr for the frame handler. Unless the server was found old,
        /// it sends the identification request when there is something to identify and switches the
        /// read loop to ReceiveDataCallback. For an old server no further read is issued, and input
        /// stops.
        /// </summary>
        private static void ReceiveServerInforCallback(IAsyncResult ar)
        {

            ReceiveSocketString(ar);
            //parse the server infor. provided by the startup string. 
            ParseDataCallback(ParserServerInfor);
            try
            {
                if (!MTSocketServer.isOldVersion)
                {

                    StateObject state = (StateObject)ar.AsyncState;
                    Socket client = state.workSocket;
                    //Sending identification string
                    if (appProcessId > 0 || !string.IsNullOrEmpty(appExePath))
                    {
                        // For any protocol format other than Format0x0102 this string is empty,
                        // and a zero-length send is made.
                        string sendString = MTSocketServer.GetRequestString();
                        byte[] byteData = Encoding.ASCII.GetBytes(sendString);
                        client.BeginSend(byteData, 0, byteData.Length,
                                         0, new AsyncCallback(SendCallback), client);
                    }
                    //waiting send thread finished, then continue the loop
                    sendDone.WaitOne();
               

                    //begin a new loop
                    client.BeginReceive(state.buffer, 0, 1024, 0,
                                        new AsyncCallback(ReceiveDataCallback), state);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Signals sendDone so the thread waiting in ConnectCallback can go on.
        /// </summary>
        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Signal that the request is complete.
                sendDone.Set();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Returns the number of bytes read: zero when the peer has closed or the read failed.
        /// </summary>
        private static int ReceiveSocketString(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;
            int dataReadLen = 0;
            try
            {
                // EndReceive throws once the socket has been closed or reset; the catch leaves
                // dataReadLen at zero so the caller stops reading.
                dataReadLen = client.EndReceive(ar);

                if (dataReadLen > 0)
                {
                    // Appends rather than replaces, so a message split across reads is joined
                    // before ParseDataCallback looks for its NUL terminator.
                    dataStr += Encoding.ASCII.GetString(state.buffer, 0, dataReadLen);
                }
            }
            catch (Exception)
            {
            }
            return dataReadLen;
        }

        /// <summary>
        /// Parses whatever frames are complete after each read before asking for the next one, so
        /// only one read is outstanding and it reuses the same buffer.
        /// </summary>
        private static void ReceiveDataCallback(IAsyncResult ar)
        {
            int dataReadLen = ReceiveSocketString(ar);
            ParseDataCallback(ParseTouchData);
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;
                // A zero-byte read or an error ends the reading, since the server has gone; the
                // frame loop then clears the touches left down.
                if (dataReadLen > 0)
                    client.BeginReceive(state.buffer, 0, 1024, 0,
                                                new AsyncCallback(ReceiveDataCallback), state);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits dataStr at each NUL, loads each complete message into xml and runs parseCallBack
        /// on it, keeping the text after the last NUL. For example, with "&lt;a/&gt;\0&lt;b"
        /// buffered, "&lt;a/&gt;" is parsed and "&lt;b" waits for the rest of its message. A
        /// message that fails to load is skipped without calling the callback.
        /// </summary>
        internal static void ParseDataCallback(ZeroParamHandler parseCallBack)
        {
            if (!string.IsNullOrEmpty(dataStr))
            {
                LastDataTimeStamp = TouchUtil.GetTimer();

                int msgEnd = dataStr.IndexOf('\0');

                // An empty message, a NUL at index 0, fails to load and is dropped like a bad one.
                while (msgEnd >= 0)
                {
                    string xmlMsg = dataStr.Substring(0, msgEnd);
                    bool xmlMsgLoaded = true;
                    try
                    {
                        xml.LoadXml(xmlMsg);
                    }
                    catch
                    {
                        xmlMsgLoaded = false;
                        //read the next xml string.
                    }
                    if (xmlMsgLoaded) 
                    {
                        parseCallBack();
                    }

                    // Cleared after every message, loaded or not, before the next one is read.
                    xml.RemoveAll();

                    try
                    {
                        if ((msgEnd + 1) <= dataStr.Length)
                        {
                            // Removes the message together with its NUL terminator.
                            dataStr = dataStr.Remove(0, (msgEnd + 1));
                        }
                        else
                        {
                            dataStr = "";
                        }
                    }
                    catch
                    {
                        dataStr = "";
                    }

                    //judge the rest strings
                    msgEnd = dataStr.IndexOf('\0');
                }
            }
        }

        /// <summary>
        /// Hands the shared document to MTSocketServer, which records the version and picks the
        /// protocol format.
        /// </summary>
        private static void ParserServerInfor()
        {
            MTSocketServer.ParserXml2ServerInfor(xml);
        }

        /// <summary>
        /// Reads a frame message. For the root element named frame, the third child of its
        /// arguments element holds property elements, each with an array whose children are id,
        /// action, x, y, w and h in that order. A property is applied only when the id is 0 to 31
        /// and CheckAction allows the step from the blob's last action. For example, an array 3,
        /// action, 120, 80, 10, 12 updates blob 3 and marks it new. Afterwards the marked blobs go
        /// to TouchEntry on the UI thread, and a frame is closed.
        /// </summary>
        internal static void ParseTouchData()
        {
            XmlNodeList clist = xml.ChildNodes;
            for (int i = 0; i < clist.Count; i++)
            {
                XmlNode cNode = clist.Item(i);
                // A declaration or comment node has no attributes and is passed over.
                if ((cNode.Attributes != null) && (cNode.Attributes["name"] != null) && (cNode.Attributes["name"].Value == "frame"))
                {
                    try
                    {
                        XmlNodeList arglist = cNode.SelectNodes("arguments")[0].ChildNodes;
                        XmlNode objnode = arglist.Item(2);
                        XmlNodeList propList = objnode.SelectNodes("property");
                        for (int j = 0; j < propList.Count; j++)
                        {
                            XmlNode pNode = propList.Item(j);
                            XmlNodeList argList = pNode.SelectNodes("array")[0].ChildNodes;
                            int setid = int.Parse(argList[0].InnerText);

                            // Ids outside the 32 blobs are skipped quietly.
                            if (setid < rawTouchBlobs.Length && setid >= 0)
                            {
                                // An action not allowed after the stored one leaves the whole blob
                                // unchanged, its position included.
                                int blobAction = int.Parse(argList[1].InnerText);
                                if (CheckAction(blobAction, rawTouchBlobs[setid].action))
                                {
                                    rawTouchBlobs[setid].action = blobAction;
                                    rawTouchBlobs[setid].x = int.Parse(argList[2].InnerText);
                                    rawTouchBlobs[setid].y = int.Parse(argList[3].InnerText);
                                    rawTouchBlobs[setid].w = int.Parse(argList[4].InnerText);
                                    rawTouchBlobs[setid].h = int.Parse(argList[5].InnerText);

                                    rawTouchBlobs[setid].isNewAction = true;

                                    touchDataCount++;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A malformed frame, or one without arguments, skips dispatch entirely, so
                        // blobs already marked new wait for the next good frame.
                        continue;
                    }
                    // Invoke is synchronous. The socket thread waits while the UI thread sends
                    // each blob marked new to TouchEntry.UpdateTouchEntry and then calls
                    // OnTouchEnterFrame, so the next read is not issued until the frame has been
                    // handled.
                    MultiTouch.mainWinRef.Dispatcher.Invoke(DispatcherPriority.Input,
                                       new Action(delegate
                                       {
                                           int count = 0;
                                           for (int ib = 0; ib < rawTouchBlobs.Length; ib++)
                                           {
                                               if (rawTouchBlobs[ib].isNewAction == true)
                                               {
                                                   rawTouchBlobs[ib].isNewAction = false;
                                                   TouchEntry.UpdateTouchEntry(rawTouchBlobs[ib].id,
                                                       (TouchAction)rawTouchBlobs[ib].action,
                                                       rawTouchBlobs[ib].x,
                                                       rawTouchBlobs[ib].y,
                                                       rawTouchBlobs[ib].w,
                                                       rawTouchBlobs[ib].h
                                                       );
                                                   // Stops scanning once every blob marked new has
                                                   // been sent.
                                                   if (++count == touchDataCount)
                                                       break;
                                               }
                                           }

                                           // Reset on the UI thread after sending, so counting
                                           // starts over for the next frame.
                                           touchDataCount = 0;
                                           // Called even when no blob changed, so each good frame
                                           // message closes one frame.
                                           TouchEntry.OnTouchEnterFrame();
                                       }));
                }
            }

        }
        //为确保最后的数据更新，事实上只需要在最后OnTouchEnter执行一次
        internal static void ClearAllBlobs()
        {
            // Sends TouchUp for every blob not already up, keeping its last position and size,
            // then closes a frame, all on the UI thread. Once action is TouchUp, CheckAction
            // accepts only a TouchDown for that id.
            MultiTouch.mainWinRef.Dispatcher.Invoke(DispatcherPriority.Input,
                             new Action(delegate()
                             {
                                 for (int ib = 0; ib < rawTouchBlobs.Length; ib++)
                                 {
                                     if (rawTouchBlobs[ib].action != (int)TouchAction.TouchUp)
                                     {
                                         rawTouchBlobs[ib].isNewAction = false;
                                         rawTouchBlobs[ib].action = (int)TouchAction.TouchUp;
                                         TouchEntry.UpdateTouchEntry(rawTouchBlobs[ib].id,
                                             (TouchAction)rawTouchBlobs[ib].action,
                                             rawTouchBlobs[ib].x,
                                             rawTouchBlobs[ib].y,
                                             rawTouchBlobs[ib].w,
                                             rawTouchBlobs[ib].h
                                             );
                                     }
                                 }
                                 TouchEntry.OnTouchEnterFrame();

                             }));
        }
        /// <summary>
        /// Allows down to become move or up, move to become move or up, and up to become down. A
        /// repeated down, an up after up and a move after up are refused. Any other stored value
        /// refuses every action.
        /// </summary>
        private static bool CheckAction(int action, int lastAction)
        {
            switch (lastAction)
            {
                case (int)TouchAction.TouchDown:
                    return action == (int)TouchAction.TouchMove || action == (int)TouchAction.TouchUp;         //down: move or up
                case (int)TouchAction.TouchMove:
                    return action == (int)TouchAction.TouchMove || action == (int)TouchAction.TouchUp;
                case (int)TouchAction.TouchUp:
                    return action == (int)TouchAction.TouchDown;
                default:
                    return false;//error
            }
        }

        /// <summary>
        /// Closes and drops the socket so Init can connect again; with no socket, the resulting
        /// exception is caught. A read still pending then fails, ReceiveSocketString returns zero
        /// and the read loop ends. Clearing dataStr discards any partial message.
        /// </summary>
        public static void Close()
        {
            try
            {
                sock.Close();
                sock = null;
            }
            catch (Exception)
            { 
            }

            dataStr = null;


        }
    }
}
