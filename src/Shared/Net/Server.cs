/*
 * Runs a LAN game server on the machine's IPv4 address. Start binds a TCP listener and a UDP
 * socket, then starts two threads: one accepts TCP clients and one answers discovery datagrams.
 * Each accepted client gets its own reader thread, which splits the incoming bytes into messages
 * at zero bytes and raises DataReceived for each one. SendData writes the same zero terminator.
 * The accept thread, the reader threads and Stop all share allClients under lockObject. Stop
 * clears isUp and closes the sockets so the loops end, then aborts any threads still running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalreLor.Shared.Net {
    internal class Server {
        public delegate void OnClientConnected (ClientData cData);
        public delegate void OnClientDisconnected (ClientData cData);
        public delegate void OnDataReceived (string data, ClientData cData);
        public delegate void OnServerStarted ();
        public delegate void OnServerStopped ();
        public event OnDataReceived DataReceived;
        public event OnServerStarted ServerStarted;
        public event OnServerStopped ServerStopped;
        public event OnClientConnected ClientConnected;
        public event OnClientDisconnected ClientDisconnected;

        /// <summary>
        /// Connected clients. It is written by the accept thread, by reader threads through
        /// CloseSession, and by Stop, so every change happens under lockObject.
        /// </summary>
        public List<ClientData> allClients = new List<ClientData>();
        public TcpListener tcpListener;
        public bool isUp;
        /// <summary>
        /// Sets both the receive and send buffer sizes of each client socket; it does not limit
        /// message length.
        /// </summary>
        public int buffer = 8192;
        private InterfaceInfo interfaceConnected;
        public UdpClient udpServer;
        public int port = 43495;
        public int udpPort = 43496;
        /// <summary>
        /// Discovery handshake strings. A datagram whose text exactly equals udpClientMessage is
        /// answered with udpServerMessage.
        /// </summary>
        public string udpServerMessage = "MyCiv Server";
        public string udpClientMessage = "MyCiv Client";
        private Thread waitingOnClientThread;
        private Thread waitingOnUdpClientThread;
        /// <summary>
        /// Guards allClients only.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Returns at once if the server is already running. Otherwise it binds TCP on port and UDP
        /// on udpPort at the same address.
        /// </summary>
        public bool Start () {
            if (isUp)
                return true;

            string[] ipParts = Network.player.ipAddress.Split(new char[] {'.'});
            interfaceConnected = new InterfaceInfo();

            interfaceConnected.ipAddress = new IPAddress(new byte[] {
                    Convert.ToByte(ipParts[0]),
                    Convert.ToByte(ipParts[1]),
                    Convert.ToByte(ipParts[2]),
                    Convert.ToByte(ipParts[3])
            });

            Debug.Log("TCP Server : " + ipParts[0] + "." + ipParts[1] + "." + ipParts[2] + "." + ipParts[3]);
            tcpListener = new TcpListener(interfaceConnected.ipAddress, port);
            tcpListener.Start();

            // If the UDP bind fails, the already started TCP listener is stopped and the exception
            // is rethrown, so isUp stays false.
            try {
                udpServer = new UdpClient(new IPEndPoint(interfaceConnected.ipAddress, udpPort));
            } catch {
                tcpListener.Stop();
                throw;
            }

            // isUp must be true before the threads start, because both thread loops exit as soon
            // as they see it false.
            isUp = true;

            waitingOnClientThread = new Thread(new ThreadStart(WaitingOnClients));
            waitingOnClientThread.Start();
            waitingOnUdpClientThread =  new Thread(new ThreadStart(WaitingOnUdpClients));
            waitingOnUdpClientThread.Start();
            return true;
        }

        /// <summary>
        /// Runs until isUp is false. Receive errors, including the one raised when Stop closes
        /// udpServer, are logged and the loop checks isUp again.
        /// </summary>
        private void WaitingOnUdpClients() {
            Byte[] sendBytes = Encoding.UTF8.GetBytes(udpServerMessage);
            Byte[] recvBytes = null;
            string message;
            IPEndPoint clientEndpoint = new IPEndPoint(IPAddress.Any, 0);
            while(isUp) {
                // Resets the endpoint to "any" before each Receive, which then fills in the
                // sender's address so the reply goes back to that sender.
                clientEndpoint.Address = IPAddress.Any;
                clientEndpoint.Port = 0;
                recvBytes = new byte[2048];
                try {
                    recvBytes = udpServer.Receive(ref clientEndpoint);
                    message = Encoding.UTF8.GetString(recvBytes);
                    // The match is on the whole datagram, so any extra bytes, such as a trailing
                    // terminator, get no reply.
                    if (message == udpClientMessage) {
                        Debug.Log("UDP Server Received : " + message);
                        udpServer.Send(sendBytes, sendBytes.Length, clientEndpoint);
                    }
                } catch (Exception exc) {
                    Debug.Log("UpdServer Error : " + exc.Message);
                    continue;
                }
            }
        }

        /// <summary>
        /// Raises ServerStarted and ServerStopped on this background thread, not on the thread that
        /// called Start.
        /// </summary>
        private void WaitingOnClients() {
            if (ServerStarted != null)
                ServerStarted();

            while (isUp) {
                ClientData cData = new ClientData();
                try {
                    // AcceptSocket throws once the listener is stopped, which is how Stop ends
                    // this loop.
                    cData.socket = tcpListener.AcceptSocket();
                } catch (Exception exc) {
                    Debug.Log ("Error : " + exc.Message);
                    break;
                }
                lock (lockObject) {
                    allClients.Add (cData);
                }
                // Each client is added to allClients before its reader thread starts, so
                // CloseSession can always find it to remove.
                cData.thread = new Thread(new ParameterizedThreadStart(ReadSocketFromClient));
                cData.thread.Start (cData);
            }
            // Stop() may have stopped and dropped the listener already.
            TcpListener listener = tcpListener;
            if (listener != null)
                listener.Stop ();
            isUp = false;
            if (ServerStopped != null)
                ServerStopped();
        }

        /// <summary>
        /// Each outer round receives chunks until one ends exactly on a zero byte, then raises
        /// DataReceived for every message gathered in that round. A chunk that ends mid-message
        /// leaves its tail as a partial entry. The next chunk's first segment is appended to it.
        /// Example: "ab\0cd" gives "ab" and the partial "cd", and a following "e\0" completes
        /// "cde", so two events fire.
        /// </summary>
        private void ReadSocketFromClient(object clientObj) {
            ClientData cData = (ClientData)clientObj;
            Socket cSocket = cData.socket;

            if (ClientConnected != null)
                ClientConnected(cData);

            cSocket.ReceiveBufferSize = buffer;
            cSocket.SendBufferSize = buffer;

            int byteCount = 0;
            bool isEnd = false;
            string message = null;

            bool isMessageIncomplete = true;
            int numMsg = 0;
            bool isGrow = true;

            int lMsgIndex = 0;
            int lmSize = 0;

            List<byte[]> allFullMessages = new List<byte[]>();
            List<string> allCompletedMessages = new List<string>();

            Byte[] msg;
            while (!isEnd) {

                isMessageIncomplete = true;
                numMsg = 0;
                lMsgIndex = 0;
                lmSize = 0;
                allFullMessages.Clear();
                allCompletedMessages.Clear();
                isGrow = true;

                byteCount = 0;
                // A socket that is no longer connected ends the session without receiving.
                if (cSocket.Connected) {
                    while (isMessageIncomplete) {
                        try {
                            msg = new byte[17000];
                            byteCount = cSocket.Receive (msg);
                            Debug.Log("Server received");
                        } catch( Exception exc) {
                            isEnd = true;
                            Debug.Log ("Error : " + exc.Message);
                            break;
                        }
                        // Zero bytes read means the peer closed the connection.
                        if (byteCount==0) {
                            isEnd = true;
                            break;
                        }

                        Byte[] truncMsg = new Byte[byteCount];
                        Buffer.BlockCopy(msg, 0, truncMsg, 0, byteCount);
                        int lastIndex = 0;
                        int mIndex = 0;
                        int lastCharIndex = byteCount-1;
                        int numCharFromMsgBorder = 0;
                        // Scans the chunk for every zero byte. Each delimiter closes one segment.
                        // Consecutive zeros yield an empty message, which reaches DataReceived as
                        // "".
                        while (mIndex != -1) {
                            mIndex = Array.IndexOf( truncMsg, (byte)0, lastIndex);
                            if (mIndex != -1) {
                                numMsg = mIndex-lastIndex;
                                numCharFromMsgBorder = lastCharIndex - mIndex;
                                // The terminator is the chunk's last byte, so this round is
                                // complete and the scan stops.
                                if (numCharFromMsgBorder == 0) {
                                    if (isGrow) {
                                        Byte[] mBytes = new Byte[numMsg];
                                        Buffer.BlockCopy(msg, lastIndex, mBytes, 0, numMsg);
                                        allFullMessages.Add (mBytes);
                                        mIndex = -1;
                                        isMessageIncomplete = false;
                                    } else {
                                        // Joins a partial message carried from an earlier chunk
                                        // (lmSize bytes at lMsgIndex) with this chunk's first
                                        // segment. The partial entry is then replaced by the
                                        // joined one.
                                        Byte[] mBytes = new Byte[numMsg+lmSize];
                                        Buffer.BlockCopy(allFullMessages[lMsgIndex], 0, mBytes, 0, lmSize);
                                        Buffer.BlockCopy(msg, lastIndex, mBytes, lmSize, numMsg);
                                        allFullMessages.RemoveAt(lMsgIndex);
                                        allFullMessages.Add (mBytes);
                                        mIndex = -1;
                                        isMessageIncomplete = false;
                                        isGrow = true;
                                    }
                                } else {
                                    if (isGrow) {
                                        Byte[] mBytes = new Byte[numMsg];
                                        Buffer.BlockCopy(msg, lastIndex, mBytes, 0, numMsg);
                                        allFullMessages.Add (mBytes);
                                    } else {
                                        Byte[] mBytes = new Byte[numMsg+lmSize];
                                        Buffer.BlockCopy(allFullMessages[lMsgIndex], 0, mBytes, 0, lmSize);
                                        Buffer.BlockCopy(msg, lastIndex, mBytes, lmSize, numMsg);
                                        allFullMessages.RemoveAt(lMsgIndex);
                                        allFullMessages.Add (mBytes);
                                        isGrow = true;
                                    }
                                }
                                lastIndex = mIndex+1;
                            } else {
                                // No terminator remains, so the rest of the chunk is an unfinished
                                // message. isGrow false marks that the next segment must be
                                // appended to it.
                                numMsg = byteCount-lastIndex;
                                if (isGrow) {
                                    Byte[] mBytes = new Byte[numMsg];
                                    Buffer.BlockCopy(msg, lastIndex, mBytes, 0, numMsg);
                                    allFullMessages.Add (mBytes);
                                    isGrow = false;
                                } else {
                                    Byte[] mBytes = new Byte[numMsg+lmSize];
                                    Buffer.BlockCopy(allFullMessages[lMsgIndex], 0, mBytes, 0, lmSize);
                                    Buffer.BlockCopy(msg, lastIndex, mBytes, lmSize, numMsg);
                                    allFullMessages.RemoveAt(lMsgIndex);
                                    allFullMessages.Add (mBytes);
                                }
                                // Records where the partial message sits and its length, for the
                                // join in the next chunk.
                                lMsgIndex = allFullMessages.Count-1;
                                lmSize = allFullMessages[lMsgIndex].Length;
                            }
                        }
                    }
                        // On disconnect or a receive error, messages already split in this round
                        // are dropped without raising DataReceived.
                        if (isEnd)
                            break;

                        for (int i=0;i<allFullMessages.Count;i++) {
                            message = Encoding.UTF8.GetString(allFullMessages[i]);
                            Debug.Log ("Server Flushed Data");
                            if (DataReceived!= null)
                                DataReceived(message, cData);
                        }
                    } else {
                        isEnd = true;
                    }
            }
            CloseSession (cData);
        }

        /// <summary>
        /// Called once per reader thread when its loop ends. It closes the socket, removes the
        /// client under the lock, and only then raises ClientDisconnected.
        /// </summary>
        private void CloseSession(ClientData cData) {
            cData.socket.Close();

            lock (lockObject)
                allClients.Remove(cData);

            if (ClientDisconnected != null)
                ClientDisconnected(cData);
        }

        /// <summary>
        /// Clearing isUp first lets each loop exit. Stopping the listener and closing the UDP
        /// socket unblock the pending AcceptSocket and Receive calls.
        /// </summary>
        public void Stop() {
            isUp = false;

            if (tcpListener != null) {
                tcpListener.Stop();
                tcpListener = null;
            }

            if (udpServer != null) {
                udpServer.Close();
                udpServer = null;
            }

            // Disconnects and closes every client socket and aborts its reader thread, then
            // empties the list, all while holding the lock.
            lock(lockObject) {
                if (allClients.Count>0) {
                    for (int i=0; i<allClients.Count; i++) {
                        ClientData cData = allClients[i];
                        if (cData.socket.Connected)
                            cData.socket.Disconnect(false);
                        cData.socket.Close();
                        if (cData.thread.IsAlive)
                            cData.thread.Abort();
                    }
                    allClients.Clear();
                }
            }

            // The stopped listener ends the accept thread, which raises ServerStopped.
            if (waitingOnClientThread != null && !waitingOnClientThread.Join(1000))
                waitingOnClientThread.Abort();

            // The UDP thread is aborted if it is still alive after its socket was closed.
            if (waitingOnUdpClientThread != null && waitingOnUdpClientThread.IsAlive)
                waitingOnUdpClientThread.Abort();
        }

        /// <summary>
        /// Appends the zero terminator that ReadSocketFromClient splits on. It returns false, after
        /// logging, if Send throws.
        /// </summary>
        public bool SendData(string message, ClientData cData) {

            try {
                cData.socket.Send(Encoding.UTF8.GetBytes(message+'\0'));
                return true;
            }  catch (Exception exc) {
                Debug.Log ("SendData Error : " + exc.Message);
                return false;
            }
        }
    }
}
