/*
 * Runs the party server's protocol end to end: each test starts the MyCivServer singleton and
 * connects TCP peers on loopback port 43495, which exchange XML messages ended by a NUL byte.
 * Requests named C.. are answered to their sender with the same tag and a Status attribute, while
 * S.. messages are pushed to other members of the party. The tests create, join, reject, update,
 * start and close parties and check each refusal. Other tests call the server's private connect
 * and disconnect handlers through reflection, check restarts and UDP discovery on port 43496, and
 * check that the main menu starts a client once the server is up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Net;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PartyServerTests : IDisposable
    {
        // The server keeps its players between starts: each test uses its own device ids.
        readonly string run = Guid.NewGuid().ToString("N");
        // Closed after the server stops.
        readonly List<Socket> sockets = new List<Socket>();

        public PartyServerTests()
        {
            EngineLoop.Reset();
            // Every test starts the server, and Dispose stops it even when the test fails.
            MyCivServer.Instance.StartServer();
        }

        public void Dispose()
        {
            MyCivServer.Instance.StopServer();
            sockets.ForEach(socket => socket.Close());
            EngineLoop.Reset();
        }

        /// <summary>
        /// A plain TCP client on the server's port: messages ended by a NUL byte.
        /// </summary>
        sealed class Peer
        {
            /// <summary>
            /// With the five-second receive timeout, a message that never arrives makes Receive
            /// throw and fail the test instead of blocking it.
            /// </summary>
            readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
            /// <summary>
            /// Holds text received after the last complete message, so a receive that carries two
            /// messages gives the second one on the next Read without another receive.
            /// </summary>
            string pending = "";

            public Peer(List<Socket> sockets)
            {
                // The socket is added to the test's list so that Dispose closes it after the
                // server stops.
                socket.Connect(IPAddress.Loopback, 43495);
                sockets.Add(socket);
            }

            public Peer(List<Socket> sockets, string id, string name) : this(sockets)
            {
                // Sends the C06 init with the id and name and requires the exact OK answer; peers
                // made with the other constructor stay uninitialized.
                Assert.Equal("<C06 Status=\"OK\"/>", Ask("<C06><Id>" + id + "</Id><Name>" + name + "</Name></C06>"));
            }

            public void Send(string message)
            {
                socket.Send(Encoding.UTF8.GetBytes(message + "\0"));
            }

            public string Read()
            {
                byte[] buffer = new byte[17000];
                // Receives until a NUL is pending; a receive of 0 bytes means the server closed
                // the connection.
                while (pending.IndexOf('\0') < 0)
                {
                    int n = socket.Receive(buffer);
                    if (n == 0)
                        throw new IOException("closed");
                    pending += Encoding.UTF8.GetString(buffer, 0, n);
                }
                // With "<S02/>\0<S03 Id=\"x\"/>\0" pending, the first Read returns "<S02/>" and
                // keeps the S03 message for the next call.
                int end = pending.IndexOf('\0');
                string message = pending.Substring(0, end);
                pending = pending.Substring(end + 1);
                return message;
            }

            /// <summary>
            /// Treats the next message as the answer, so any S.. message already pushed to this
            /// peer must be read first, as the bare Read calls in the tests do.
            /// </summary>
            public string Ask(string message)
            {
                Send(message);
                return Read();
            }

            public void Close()
            {
                socket.Close();
            }
        }

        /// <summary>
        /// An empty id and name leave a place open; "IA" gives the place to the computer, while
        /// "Computer" is refused by the server.
        /// </summary>
        static string Player(string id, string name, string control = "Human")
        {
            return "<Player><Id>" + id + "</Id><Name>" + name + "</Name><Control>" + control + "</Control></Player>";
        }

        static XmlElement Xml(string message)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(message);
            return doc.DocumentElement;
        }

        [Fact]
        public void PartyIsCreatedJoinedStartedAndClosedOverSockets()
        {
            string a = "a" + run, b = "b" + run, c = "c" + run;
            Peer creator = new Peer(sockets, a, "Ann"), second = new Peer(sockets, b, "Bob"), third = new Peer(sockets, c, "Cid");
            // Creates a small party with three places, the creator in the first and the other two
            // open.
            XmlElement created = Xml(creator.Ask("<C04><Size>Small</Size><Players>" + Player(a, "Ann") + Player("", "") + Player("", "") + "</Players></C04>"));
            Assert.Equal("OK", created.GetAttribute("Status"));
            string party = created["Id"].InnerText;
            Assert.Equal("Small", created["Size"].InnerText);
            Assert.Equal(3, created["Players"].ChildNodes.Count);

            // C00 lists the open parties, and the new party's id must be among them.
            XmlElement open = Xml(second.Ask("<C00/>"));
            Assert.Contains(party, open.InnerXml);
            Assert.Equal("OK", Xml(second.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            // When Bob joins, the creator is pushed a message holding his id and name.
            Assert.Contains("<Id>" + b + "</Id><Name>Bob</Name>", Xml(creator.Read()).InnerXml);
            Assert.Equal("OK", Xml(third.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            // Once the third peer has joined, the creator and the second peer each receive an S04
            // message.
            Assert.Equal("S04", Xml(creator.Read()).Name);
            Assert.Equal("S04", Xml(second.Read()).Name);

            // Rejected, the third gets S02 and the others S03; then it comes back and leaves.
            Assert.Equal("<C08 Status=\"OK\"><Id>" + c + "</Id></C08>", creator.Ask("<C08 Id=\"" + c + "\"/>"));
            Assert.Equal("<S02/>", third.Read());
            Assert.Equal("<S03 Id=\"" + c + "\"/>", second.Read());
            Assert.Equal("OK", Xml(third.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            // These reads take the messages pushed by the rejoin, so the next answers are read in
            // order.
            creator.Read();
            second.Read();
            // This answer has a space before "/>", unlike most others, and the comparison is
            // exact.
            Assert.Equal("<C07 Status=\"OK\" />", third.Ask("<C07/>"));
            Assert.Equal("<S03 Id=\"" + c + "\"/>", creator.Read());
            Assert.Equal("<S03 Id=\"" + c + "\"/>", second.Read());

            // An empty human place stops the start until C21 gives it to the computer.
            Assert.Contains("Waiting on Players", creator.Ask("<C03/>"));
            // C05 changes the size and closes the party, and the answer echoes both values.
            Assert.Equal("<C05 Status=\"OK\" ><Size>Large</Size><IsOpen>False</IsOpen></C05>", creator.Ask("<C05><Size>Large</Size><IsOpen>False</IsOpen></C05>"));
            Assert.Equal("<C21 Status=\"OK\"/>", creator.Ask("<C21><Players>" + Player(a, "Ann") + Player(b, "Bob") + Player("", "Cpu", "IA") + "</Players></C21>"));
            // C01 returns the party's details; the third place now holds the computer with an
            // empty id.
            XmlElement details = Xml(creator.Ask("<C01><Id>" + party + "</Id></C01>"));
            Assert.Equal("Large", details["Size"].InnerText);
            Assert.Equal("<Id></Id><Name>Cpu</Name><Control>IA</Control>", details["Players"].ChildNodes[2].InnerXml);

            // The start succeeds once no human place is empty, and the other member receives S05.
            Assert.Equal("<C03 Status=\"OK\"/>", creator.Ask("<C03/>"));
            Assert.Equal("<S05/>", second.Read());
            // The seed set by C11 reaches the other member as S11 with the same body.
            Assert.Equal("<C11 Status=\"OK\"/>", creator.Ask("<C11><Seed>42</Seed></C11>"));
            Assert.Equal("<S11><Seed>42</Seed></S11>", second.Read());
            // Only the creator sets the party Playing; then the game's messages reach the others.
            Assert.Contains("Not allowed", second.Ask("<C09><Status>Playing</Status></C09>"));
            // An unknown status value is a syntax error, not a refusal.
            Assert.Contains("Syntax error", creator.Ask("<C09><Status>Running</Status></C09>"));
            Assert.Equal("<C09 Status=\"OK\"/>", creator.Ask("<C09><Status>Playing</Status></C09>"));
            // Game messages are passed to the other members with the C turned into S and the body
            // unchanged, whichever member sends them.
            Assert.Equal("<C10 Status=\"OK\"/>", creator.Ask("<C10><ID>1</ID><X>2</X><Y>3</Y></C10>"));
            Assert.Equal("<S10><ID>1</ID><X>2</X><Y>3</Y></S10>", second.Read());
            Assert.Equal("<C12 Status=\"OK\"/>", second.Ask("<C12><Unit>7</Unit></C12>"));
            Assert.Equal("<S12><Unit>7</Unit></S12>", creator.Read());

            creator.Close();
            // When the creator's socket closes, the remaining member receives S02, the same
            // message a rejected player gets.
            Assert.Equal("<S02/>", second.Read());
        }

        [Fact]
        public void RequestsAreRefusedBeforeInitOutsideAPartyAndToNonCreators()
        {
            string a = "a" + run, b = "b" + run;
            Peer stranger = new Peer(sockets), creator = new Peer(sockets, a, "Ann"), member = new Peer(sockets, b, "Bob");
            // The exact error for any request from a peer that has not sent C06.
            Assert.Equal("<C04 Status=\"ERR\"><Error>Not initialized</Error></C04>", stranger.Ask("<C04/>"));
            // The creator's id is already held by another connection, so a second init with it is
            // refused.
            Assert.Contains("Already connected", stranger.Ask("<C06><Id>" + a + "</Id><Name>Ann</Name></C06>"));
            Assert.Contains("Not in party", member.Ask("<C07/>"));
            Assert.Contains("Not in party", member.Ask("<C11/>"));

            // The party is created without Size or IsOpen, so their defaults apply.
            string party = Xml(creator.Ask("<C04><Players>" + Player(a, "Ann") + Player("", "") + "</Players></C04>"))["Id"].InnerText;
            // A peer already in a party cannot create another one.
            Assert.Contains("Already joined in party", creator.Ask("<C04/>"));
            Assert.Equal("OK", Xml(member.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            // Takes the join message pushed to the creator, so its later answers are read in
            // order.
            creator.Read();
            Assert.Contains("Not allowed", member.Ask("<C05><Size>Large</Size></C05>"));
            Assert.Contains("Not allowed", member.Ask("<C03/>"));
            Assert.Contains("Not allowed", member.Ask("<C08 Id=\"" + a + "\"/>"));
            Assert.Contains("Not allowed", member.Ask("<C21/>"));
            // Asking for an id that no party has gives Unknown Party.
            Assert.Contains("Unknown Party", member.Ask("<C01><Id>none</Id></C01>"));
        }

        [Fact]
        public void AnIdWithAnAmpersandReachesTheOthersEscaped()
        {
            // b is the id with a raw '&'; the member sends it escaped as &amp;, which the server's
            // XML parsing decodes back to b.
            string a = "a" + run, b = "b&" + run;
            Peer creator = new Peer(sockets, a, "Ann"), member = new Peer(sockets, "b&amp;" + run, "Bob");
            string party = Xml(creator.Ask("<C04><Players>" + Player(a, "Ann") + Player("", "") + "</Players></C04>"))["Id"].InnerText;
            Assert.Equal("OK", Xml(member.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            creator.Read();
            Assert.Equal("<C07 Status=\"OK\" />", member.Ask("<C07/>"));
            // Parsing the S03 pushed to the creator gives back b, so the server escaped the '&'
            // when writing the Id attribute.
            Assert.Equal(b, Xml(creator.Read()).GetAttribute("Id"));
            Assert.Equal("OK", Xml(member.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            creator.Read();
            // Rejecting by the escaped id finds the member, and the answer's Id decodes to b.
            Assert.Equal(b, Xml(creator.Ask("<C08 Id=\"b&amp;" + run + "\"/>"))["Id"].InnerText);
        }

        [Fact]
        public void AFailedCreateLeavesTheListedPlayerFree()
        {
            string a = "a" + run, b = "b" + run;
            Peer creator = new Peer(sockets, a, "Ann"), other = new Peer(sockets, b, "Bob");
            // A listed id with no connected player is a syntax error, and so is an unknown control
            // value.
            Assert.Contains("Syntax error", creator.Ask("<C04><Players>" + Player(a, "Ann") + Player(b, "Bob") + Player("gone" + run, "Cid") + "</Players></C04>"));
            Assert.Contains("Syntax error", creator.Ask("<C04><Players>" + Player(a, "Ann") + Player(b, "Bob") + Player("", "Cpu", "Computer") + "</Players></C04>"));
            // The creator's thread answers before it frees the players: its next answer comes after.
            Assert.Equal("OK", Xml(creator.Ask("<C04><Players>" + Player(a, "Ann") + "</Players></C04>")).GetAttribute("Status"));
            // Bob, listed in both failed creates, can still create a party of his own.
            Assert.Equal("OK", Xml(other.Ask("<C04><Players>" + Player(b, "Bob") + "</Players></C04>")).GetAttribute("Status"));
        }

        [Fact]
        public void UpdateGivesAnOccupiedPlaceToTheListedPlayer()
        {
            string a = "a" + run, b = "b" + run;
            Peer creator = new Peer(sockets, a, "Ann"), member = new Peer(sockets, b, "Bob");
            string party = Xml(creator.Ask("<C04><Players>" + Player(a, "Ann") + Player("", "") + "</Players></C04>"))["Id"].InnerText;
            Assert.Equal("OK", Xml(member.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
            creator.Read();
            // C21 gives the computer the place Bob held, so Bob is sent S02 and is out of the
            // party.
            Assert.Equal("<C21 Status=\"OK\"/>", creator.Ask("<C21><Players>" + Player(a, "Ann") + Player("", "Cpu", "IA") + "</Players></C21>"));
            Assert.Equal("<S02/>", member.Read());
            XmlElement details = Xml(creator.Ask("<C01><Id>" + party + "</Id></C01>"));
            Assert.Equal("<Id></Id><Name>Cpu</Name><Control>IA</Control>", details["Players"].ChildNodes[1].InnerXml);
            // Bob is free again and can create a party.
            Assert.Equal("OK", Xml(member.Ask("<C04><Players>" + Player(b, "Bob") + "</Players></C04>")).GetAttribute("Status"));
        }

        [Fact]
        public void AClosedPartyIsNeitherListedNorJoinable()
        {
            string a = "a" + run, b = "b" + run;
            Peer creator = new Peer(sockets, a, "Ann"), other = new Peer(sockets, b, "Bob");
            // A party created with IsOpen False is neither listed by C00 nor joinable with C02.
            string party = Xml(creator.Ask("<C04><IsOpen>False</IsOpen><Players>" + Player(a, "Ann") + Player("", "") + "</Players></C04>"))["Id"].InnerText;
            Assert.DoesNotContain(party, other.Ask("<C00/>"));
            Assert.Contains("Not allowed", other.Ask("<C02 Id=\"" + party + "\"/>"));
            // The answer reports Size Large although no size was ever given, so Large is the
            // default for a party created without one.
            Assert.Equal("<C05 Status=\"OK\" ><Size>Large</Size><IsOpen>True</IsOpen></C05>", creator.Ask("<C05><IsOpen>True</IsOpen></C05>"));
            Assert.Contains(party, other.Ask("<C00/>"));
            Assert.Equal("OK", Xml(other.Ask("<C02 Id=\"" + party + "\"/>")).GetAttribute("Status"));
        }

        [Fact]
        public void APeerLeavingBeforeItsInitIsLetGo()
        {
            // What the server's thread for a peer does when it connects and leaves without C06: a
            // throw there is unhandled and ends the server's process.
            ClientData cData = new ClientData();
            Handle("Server_ClientConnected", cData);
            Handle("Server_ClientDisconnected", cData);
        }

        static void Handle(string handler, ClientData cData)
        {
            // Calls a private instance handler of the server by name; an exception inside it
            // reaches the test wrapped in a TargetInvocationException and fails it.
            typeof(MyCivServer).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MyCivServer.Instance, new object[] { cData });
        }

        [Fact]
        public void StopWhileWaitingOnClientsRaisesServerStopped()
        {
            // Counts ServerStopped events; the handler is removed in finally because the server is
            // a singleton shared with later tests.
            int stopped = 0;
            MyCivServer.OnServerStopped handler = () => stopped++;
            MyCivServer.Instance.ServerStopped += handler;
            try
            {
                // The stop races with the thread waiting on clients: several stops show it.
                for (int i = 1; i <= 10; i++)
                {
                    // The pause lets the accepting thread reach its wait before each stop.
                    Thread.Sleep(50);
                    MyCivServer.Instance.StopServer();
                    // Exactly one event per stop, raised before StopServer returns.
                    Assert.Equal(i, stopped);
                    Assert.True(MyCivServer.Instance.StartServer());
                }
                // After ten restarts a peer must still connect and get its init answered.
                new Peer(sockets, "a" + run, "Ann");
            }
            finally
            {
                MyCivServer.Instance.ServerStopped -= handler;
            }
        }

        [Fact]
        public void DiscoveryAnswersTheClientMessage()
        {
            // Binding to port 0 lets the system pick a free local port for the reply.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = 5000;
                byte[] hello = Encoding.UTF8.GetBytes("MyCiv Client");
                udp.Send(hello, hello.Length, new IPEndPoint(IPAddress.Loopback, 43496));
                IPEndPoint from = null;
                // The discovery listener answers "MyCiv Client" with "MyCiv Server" to the
                // sender's endpoint.
                Assert.Equal("MyCiv Server", Encoding.UTF8.GetString(udp.Receive(ref from)));
            }
        }
    }

    /// <summary>
    /// Checks the wiring through Global: starting the server switches the main menu and connects
    /// the game's own client. No server is started by the constructor.
    /// </summary>
    public class MenuServerTests : IDisposable
    {
        /// <summary>
        /// Saved when the test is built, so Dispose can restore the device id the test replaces.
        /// </summary>
        readonly string deviceId = Global.deviceId;

        public MenuServerTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            MyCivServer.Instance.StopServer();
            // The client socket is closed and every Global the test set is cleared, so the next
            // test starts from the same state.
            if (Global.myCivClient != null)
                Global.myCivClient.socket.Close();
            Global.myCivClient = null;
            Global.mainMenu = null;
            Global.worldParam = null;
            Global.deviceId = deviceId;
            EngineLoop.Reset();
        }

        [Fact]
        public void ServerStartSwitchesTheMenuAndStartsTheClient()
        {
            // A new device id, because the server keeps the players it has seen between starts.
            Global.deviceId = Guid.NewGuid().ToString("N");
            Global.worldParam = new HexWorldParam() { playerName = "Ann" };
            UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();
            // The menu's own start (settings from Config.dat) has run before the player starts a server.
            menu.enabled = false;
            menu.messageBoxHelper = new GameObject("MessageBox").AddComponent<UIMessageBoxHelper>();
            menu.panCreateParty = new GameObject("CreateParty");
            menu.panCreateParty.SetActive(false);
            menu.panCreateJoinParty = new GameObject("CreateJoinParty");
            Global.mainMenu = menu;

            Global.InitMyCivServer();
            Global.myCivServer.StartServer();
            // Polls the engine loop, pausing 10 ms each time, until the client exists, giving up
            // after 500.
            Assert.True(EngineLoop.RunUntil(() => { Thread.Sleep(10); return Global.myCivClient != null; }, 500));

            // The server start hides the message box and moves the menu from the create-or-join
            // panel to the create-party panel.
            Assert.False(menu.messageBoxHelper.gameObject.activeSelf);
            Assert.True(menu.panCreateParty.activeSelf);
            Assert.False(menu.panCreateJoinParty.activeSelf);
            // The client sent C06 with the player's name and id, framed as the server reads it.
            Socket client = Global.myCivClient.socket;
            client.ReceiveTimeout = 5000;
            byte[] buffer = new byte[100];
            // A single receive into 100 bytes must hold the whole answer to the client's C06,
            // including its NUL terminator.
            Assert.Equal("<C06 Status=\"OK\"/>\0", Encoding.UTF8.GetString(buffer, 0, client.Receive(buffer)));
        }
    }
}
