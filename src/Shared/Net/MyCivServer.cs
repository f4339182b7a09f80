/*
 * Runs the game's lobby and relay server as a single shared instance that speaks a small XML
 * protocol over the Server transport. Each client message arrives through the DataReceived
 * callback, is parsed, and is dispatched by its root element name to one FC_ handler; the handler
 * answers the sender with an element of the same name carrying Status OK or ERR. Static
 * dictionaries hold state shared by every connection: registered players by device id, parties by
 * id, and the same parties grouped by status. A client must register with C06 before any other
 * request is accepted; it can then create or join a party, whose first player is the host and
 * alone may change settings, reject players or start it. Once a party is playing, unit, city, land
 * and player-status messages are forwarded under S-prefixed names to the party's other human
 * players.
 */
namespace DalreLor.Shared.Net
{
    using UnityEngine;
    using System.Xml;
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Security;
    using DalreLor.Shared.Utils;
    using DalreLor.Shared.Hex;
    using DalreLor.Shared.Game;

    /**
       Formalisme communication
       Client -> Server
       <Cnn status="Opt">message</Cnn>

       Server -> Client
   */
    public class MyCivServer
    {
        #region Communication Protocol

        /// <summary>
        /// The fc_ codes are root element names a client sends; each reply reuses the same code as
        /// its root with a Status attribute of OK or ERR, and an error carries an Error child with
        /// short text, for example &lt;C02 Status="ERR"&gt;&lt;Error&gt;Party
        /// full&lt;/Error&gt;&lt;/C02&gt;.
        /// </summary>
        private const string fc_GetOpenParties   = "C00";
        private const string fc_GetPartyDetails  = "C01";
        private const string fc_JoinParty        = "C02";
        private const string fc_StartParty       = "C03";
        private const string fc_CreateParty      = "C04";
        private const string fc_SetPartySettings = "C05";
        private const string fc_InitPlayer       = "C06";
        private const string fc_ExitParty        = "C07";
        private const string fc_RejectPlayer     = "C08";
        private const string fc_SetPartyStatus   = "C09";
        private const string fc_MoveUnit         = "C10";
        private const string fc_SendWorldConfig  = "C11";
        private const string fc_CreateUnit       = "C12";
        private const string fc_CreateCity       = "C13";
        private const string fc_UpdateLand       = "C14";
        private const string fc_UpdateCity       = "C15";
        private const string fc_UpdateUnit       = "C16";
        private const string fc_DeleteUnit       = "C17";
        private const string fc_DeleteCity       = "C18";
        private const string fc_SetPlayerStatus  = "C19";
        private const string fc_AddPlayerInParty = "C20";
        private const string fc_UpdateParty      = "C21";

        private const string err_PartyAlreadyCreated  = "E01";
        private const string err_AlreadyJoinedParty   = "E02";
        private const string err_PlayerNotInitialized = "E03";

        /// <summary>
        /// The fs_ codes are roots of messages the server pushes without being asked, either lobby
        /// notices such as S02 or S04 or forwarded game actions; S10 to S19 pair by number with the
        /// requests C10 to C19 that trigger them.
        /// </summary>
        private const string fs_PlayerJoinParty = "S01";
        private const string fs_PartyClosed     = "S02";
        private const string fs_PlayerExitParty = "S03";
        private const string fs_PartyChanged    = "S04";
        private const string fs_PartyStarted    = "S05";
        private const string fs_MoveUnit        = "S10";
        private const string fs_WorldConfig     = "S11";
        private const string fs_CreateUnit      = "S12";
        private const string fs_CreateCity      = "S13";
        private const string fs_UpdateLand      = "S14";
        private const string fs_UpdateCity      = "S15";
        private const string fs_UpdateUnit      = "S16";
        private const string fs_DeleteUnit      = "S17";
        private const string fs_DeleteCity      = "S18";
        private const string fs_PlayerStatus    = "S19";
        #endregion


        /// <summary>
        /// Slot limit checked by FC_AddPlayerInParty under the party lock; a C20 request against a
        /// party that already has 8 slots gets a Party full error and nothing is added.
        /// </summary>
        private const int maxPlayersInParty = 8;
        /// <summary>
        /// The shared transport: its callbacks feed every handler below, and its SendData carries
        /// every reply and notice.
        /// </summary>
        private static Server server;
        private static MyCivServer instance;
        /// <summary>
        /// Every live party keyed by its id; CheckPartyId looks parties up here, and DeleteParty
        /// treats a failed removal as already deleted, so a second delete of the same party does
        /// nothing.
        /// </summary>
        private static ConcurrentDictionary<string, Party> parties = new ConcurrentDictionary<string, Party>();
        /// <summary>
        /// Registered players keyed by the device id sent in C06; while a key is present, any
        /// further C06 with that id is refused as Already connected, until the owning connection
        /// drops and Server_ClientDisconnected removes it.
        /// </summary>
        private static ConcurrentDictionary<string, Player> players = new ConcurrentDictionary<string, Player>();
        /// <summary>
        /// The parties of the parties map grouped by status, with one bucket for each
        /// PartyStatusEnum value; FC_StartParty and FC_SetPartyStatus move a party between buckets
        /// and DeleteParty removes it from all of them, while FC_GetOpenParties reads the
        /// WaitingOnPlayers bucket.
        /// </summary>
        private static Dictionary<PartyStatusEnum, ConcurrentDictionary<string, Party>> partiesStatus = new Dictionary<PartyStatusEnum, ConcurrentDictionary<string, Party>>();
        /// <summary>
        /// These events are raised from the Server callbacks, so subscribers run on whichever
        /// thread the Server raises them on.
        /// </summary>
        public delegate void OnServerStarted();
        public delegate void OnServerStopped();
        public event OnServerStarted ServerStarted;
        public event OnServerStopped ServerStopped;


        /// <summary>
        /// Creates the instance on first read; building it also creates the Server and wires its
        /// callbacks, so nothing can be started or stopped before this property has been read once.
        /// </summary>
        public static MyCivServer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MyCivServer();
                }

                return instance;
            }
        }

        /// <summary>
        /// Drops every subscriber from both events, so handlers added before the call are no longer
        /// invoked; the null checks only skip assignments that would change nothing.
        /// </summary>
        public void ResetEvents()
        {
            if (ServerStarted != null)
            {
                ServerStarted = null;
            }
            if (ServerStopped != null)
            {
                ServerStopped = null;
            }
        }

        /// <summary>
        /// Fills the status buckets before creating the Server so no request can reach a handler
        /// while partiesStatus is still empty; private, so Instance is the only way to build it.
        /// </summary>
        private MyCivServer()
        {
            InitPartiesStatus();
            server = new Server();
            server.ClientConnected += Server_ClientConnected;
            server.ClientDisconnected += Server_ClientDisconnected;
            server.DataReceived += Server_DataReceived;
            server.ServerStarted += Server_ServerStarted;
            server.ServerStopped += Server_ServerStopped;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key and partiesStatus is static, so this must run
        /// once per process; it is reached only from the private constructor.
        /// </summary>
        private void InitPartiesStatus()
        {
            foreach (PartyStatusEnum status in Enum.GetValues(typeof(PartyStatusEnum)))
            {
                partiesStatus.Add(status, new ConcurrentDictionary<string, Party>());
            }
        }

        /// <summary>
        /// Returns whatever Server.Start reports; the ServerStarted event reaches subscribers
        /// separately, through Server_ServerStarted.
        /// </summary>
        public bool StartServer()
        {
            return server.Start();
        }

        /// <summary>
        /// Stops the transport only; parties, players and status buckets, being static, keep their
        /// contents.
        /// </summary>
        public void StopServer()
        {
            if (server != null)
                server.Stop();
        }

        #region Server Events ASYNCH!!

        /// <summary>
        /// Logs the stop and forwards it to subscribers of ServerStopped, if any.
        /// </summary>
        private void Server_ServerStopped()
        {
            Debug.Log("Server Stopped");
            if (ServerStopped != null)
            {
                ServerStopped();
            }
        }

        /// <summary>
        /// Logs the start and forwards it to subscribers of ServerStarted, if any.
        /// </summary>
        private void Server_ServerStarted()
        {
            Debug.Log("Server Started");
            if (ServerStarted != null)
            {
                ServerStarted();
            }
        }

        /// <summary>
        /// Entry point for every client message: parses the text, picks the handler from the root
        /// element name and leaves the reply to that handler.
        /// </summary>
        private void Server_DataReceived(string data, ClientData cData)
        {
            XmlDocument docXML = new XmlDocument();
            try
            {
                // Without a resolver the parser does not fetch external DTDs or entities that a
                // message refers to.
                docXML.XmlResolver = null;
                docXML.LoadXml(data);
                Debug.Log("Server DataReceived:" + docXML.DocumentElement.Name);
                // The root name alone selects the handler; a root not listed here falls through
                // the switch and the client gets no reply at all.
                switch (docXML.DocumentElement.Name)
                {
                    case fc_CreateParty:
                        FC_CreateParty(docXML, cData);
                        break;
                    case fc_GetOpenParties:
                        FC_GetOpenParties(docXML, cData);
                        break;
                    case fc_InitPlayer:
                         FC_InitPlayer(docXML, cData);
                         break;
                    case fc_SetPartySettings:
                        FC_SetPartySettings(docXML, cData);
                        break;
                    case fc_GetPartyDetails:
                        FC_GetPartyDetails(docXML, cData);
                        break;
                    case fc_JoinParty:
                        FC_JoinParty(docXML, cData);
                        break;
                    case fc_ExitParty:
                        FC_ExitParty(docXML, cData);
                        break;
                    case fc_RejectPlayer:
                        FC_RejectPlayer(docXML, cData);
                        break;
                    case fc_SetPartyStatus:
                        FC_SetPartyStatus(docXML, cData);
                        break;
                    case fc_MoveUnit:
                        FC_MoveUnit(docXML, cData);
                        break;
                    case fc_StartParty:
                        FC_StartParty(docXML, cData);
                        break;
                    case fc_SendWorldConfig:
                        FC_SendWorldConfig(docXML, cData);
                        break;
                    case fc_CreateUnit:
                        FC_CreateUnit(docXML, cData);
                        break;
                    case fc_CreateCity:
                        FC_CreateCity(docXML, cData);
                        break;
                    case fc_UpdateLand:
                        FC_UpdateLand(docXML, cData);
                        break;
                    case fc_UpdateCity:
                        FC_UpdateCity(docXML, cData);
                        break;
                    case fc_UpdateUnit:
                        FC_UpdateUnit(docXML, cData);
                        break;
                    case fc_DeleteUnit:
                        FC_DeleteUnit(docXML, cData);
                        break;
                    case fc_DeleteCity:
                        FC_DeleteCity(docXML, cData);
                        break;
                    case fc_SetPlayerStatus:
                        FC_SetPlayerStatus(docXML, cData);
                        break;
                    case fc_AddPlayerInParty:
                        FC_AddPlayerInParty(docXML, cData);
                        break;
                    case fc_UpdateParty:
                        FC_UpdateParty(docXML, cData);
                        break;
                }

            }
            catch (Exception e)
            {
                // Any exception a handler lets escape lands here, for example a missing child read
                // through FirstChild in C01 or a non-numeric X in C10.
                Debug.Log("Server DataReceived Crash: " + e.Message);
                // When LoadXml itself failed DocumentElement is null and nothing is sent;
                // otherwise the syntax error reply is rooted at the name the client sent, such as
                // C10.
                if (docXML.DocumentElement != null)
                    SendSyntaxError(docXML, docXML.DocumentElement.Name, cData);
            }
        }

        /// <summary>
        /// Cleans up after a dropped connection: a host's party is closed, a member's party is told
        /// of the departure, and a registered player is unregistered.
        /// </summary>
        private void Server_ClientDisconnected(ClientData cData)
        {
            // The placeholder from connection time has no party and no deviceId, so a client that
            // never sent C06 passes through here with no effect.
            if (cData.player != null)
            {
                if (cData.player.party != null)
                {
                    //Si le joueur est le créateur de la partie, on la ferme
                    if (cData.player.party.players[0] == cData.player)
                    {
                        // DeleteParty clears every member's party link and sends S02 to those
                        // still connected.
                        DeleteParty(cData.player.party);
                    }
                    else //sinon on notifie les autres membres de la partie
                    {
                        // A departing member keeps its slot object in party.players; only other
                        // human members with a connection receive S03 with the leaver's id.
                        for (int i = 0; i < cData.player.party.players.Count; i++)
                        {
                            Player player = cData.player.party.players[i];
                            if (player != cData.player && player.control == PlayerControlEnum.Human && player.cData != null)
                            {
                                SendPlayerExitParty(cData.player.deviceId, player.cData);
                            }
                        }
                    }
                }
                // Only players registered through C06 are in the players map; clearing fields on
                // the removed object also clears the party slot it still occupies, so its null
                // deviceId makes the slot look free to FC_JoinParty and FC_GetOpenParties, and its
                // null cData makes FC_StartParty wait for it.
                Player res = null;
                if (cData.player.deviceId != null && players.TryRemove(cData.player.deviceId, out res))
                {
                    res.deviceId = null;
                    res.name = null;
                    res.party = null;
                    res.cData = null;
                }
            }
        }

        private void Server_ClientConnected(ClientData cData)
        {
            // Every connection starts with a nameless player without a deviceId, so
            // CheckUserInitialized refuses every request other than C06 until FC_InitPlayer
            // replaces this object.
            cData.player = new Player(null, null, Color.black, PlayerControlEnum.Human);
            cData.player.cData = cData;
        }

        #endregion

        #region Client Requests ASYNCH!

        /// <summary>
        /// Lets the host rewrite the party's size, openness and slot list in one message; it
        /// requires registration and party membership, and replies OK once every child has been
        /// applied.
        /// </summary>
        private void FC_UpdateParty(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_UpdateParty");
            if (CheckUserInitialized(docXML, fc_UpdateParty, cData))
            {
                if (IsUserInParty(docXML, fc_UpdateParty, cData))
                {
                    // Index 0 holds the host, so any other member gets Not allowed before any
                    // field is touched.
                    if(cData.player.party.players[0] != cData.player)
                    {
                        SendNotAllowed(docXML, fc_UpdateParty, cData);
                        return;
                    }
                    try
                    {
                        Party party = cData.player.party;
                        // Enumerating an XmlNode walks its child nodes, so each direct child of
                        // the root is one setting or the Players list.
                        foreach (XmlNode item in docXML.DocumentElement)
                        {
                            switch (item.Name)
                            {
                                case "Size":
                                    // Enum.Parse accepts member names and numeric strings and
                                    // throws on anything else, which the catch below turns into a
                                    // syntax error.
                                    party.size = (WorldSizeEnum)Enum.Parse(typeof(WorldSizeEnum), item.InnerText);
                                    break;
                                case "IsOpen":
                                    party.isOpen = Convert.ToBoolean(item.InnerText);
                                    break;
                                case "Players":
                                    // The counter is the 1-based slot that the current child maps
                                    // to, so child N updates party.players[N-1] or appends when
                                    // the list is shorter.
                                    int counter = 1;
                                    foreach (XmlNode playerNode in item.ChildNodes)
                                    {
                                        switch (playerNode.Name)
                                        {
                                            case "Player":
                                                Player p = Utils.GetPlayerFromXMLNode(playerNode);
                                                // Example: with 3 slots and 4 Player children,
                                                // counters 1 to 3 update or replace slots 0 to 2 and
                                                // counter 4 appends a fourth slot; with 4 slots and
                                                // 2 children, slots 2 and 3 are left as they are.
                                                if (party.players.Count >= counter)
                                                {
                                                    Player partyPlayer = party.players[counter - 1];
                                                    // When the slot already holds the same network
                                                    // player, the existing object is kept and only name
                                                    // and control are copied, so its connection and
                                                    // party link survive.
                                                    if (partyPlayer.IsTheSameNetworkPlayer(p))
                                                    {
                                                        partyPlayer.name = p.name;
                                                        partyPlayer.control = p.control;
                                                    }
                                                    else
                                                    {
                                                        // A replaced slot with a deviceId belongs to a
                                                        // registered player, which loses its party link and
                                                        // gets S02; a placeholder slot without a deviceId is
                                                        // dropped without a message.
                                                        if (partyPlayer.deviceId != null)
                                                        {
                                                            partyPlayer.party = null;
                                                            SendPartyClosed(partyPlayer);
                                                        }
                                                        party.players[counter - 1] = p;
                                                    }
                                                }
                                                else
                                                {
                                                    party.players.Add(p);
                                                }
                                                break;
                                        }
                                        // The counter moves on for every child node, not only
                                        // Player ones, so any other node inside Players shifts the
                                        // following entries one slot further.
                                        counter++;
                                    }
                                    break;
                            }
                        }
                        // OK is sent only after the whole document is applied; a parse failure
                        // jumps to the catch, and changes applied before the failing child stay in
                        // place. Other members get no S04 from this handler.
                        server.SendData("<" + fc_UpdateParty + " Status=\"OK\"/>", cData);
                    }
                    catch (Exception e)
                    {
                        SendSyntaxError(docXML, fc_UpdateParty, cData);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the host append one player to the party, typically an extra seat described by the
        /// first child element, and returns that player's XML.
        /// </summary>
        private void FC_AddPlayerInParty(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_AddPlayerInParty");
            if (CheckUserInitialized(docXML, fc_AddPlayerInParty, cData))
            {
                if (IsUserInParty(docXML, fc_AddPlayerInParty, cData))
                {
                    if (cData.player.party.players[0] != cData.player)
                    {
                        SendNotAllowed(docXML, fc_AddPlayerInParty, cData);
                        return;
                    }
                    try
                    {
                        // The first child of the root is parsed as the new player; a document
                        // without children makes this throw, which ends in the syntax error below.
                        Player player = Utils.GetPlayerFromXMLNode(docXML.DocumentElement.ChildNodes[0]);
                        // The size check and the Add happen under one hold of the party lock, so
                        // the limit is tested against the list as it is at the moment of adding.
                        lock (cData.player.party.lockObject)
                        {
                            if (cData.player.party.players.Count >= maxPlayersInParty)
                            {
                                server.SendData("<" + fc_AddPlayerInParty + " Status=\"ERR\"><Error>Party full</Error></" + fc_AddPlayerInParty + ">", cData);
                                return;
                            }
                            cData.player.party.players.Add(player);
                        }
                        // Every other connected human member gets S04 with the full party; the
                        // host is excluded because the C20 reply it receives already carries the
                        // added player.
                        SendPartyChanged(cData.player.party, cData.player);
                        String answer = "<" + fc_AddPlayerInParty + " Status=\"OK\">";
                        answer += Utils.GenerateXMLFromPlayer(player);
                        answer += "</" + fc_AddPlayerInParty + ">";
                        server.SendData(answer, cData);
                    }
                    catch (Exception e)
                    {
                        SendSyntaxError(docXML, fc_AddPlayerInParty, cData);
                    }

                }
            }
        }

        /// <summary>
        /// Puts a registered client that is in no party into the first free human slot of an open
        /// party that is waiting on players.
        /// </summary>
        private void FC_JoinParty(XmlDocument docXML, ClientData cData)
        {
                Debug.Log("Server: FC_JoinParty");
                if (CheckUserInitialized(docXML, fc_JoinParty, cData))
                {
                    // A client already in a party is refused before the message is read any
                    // further.
                    if (CheckPlayerParty(cData.player, docXML, fc_JoinParty, cData))
                    {
                        String id = string.Empty;
                        // The party id is the Id attribute of the root, as in <C02 Id="..."/>; a
                        // missing or empty attribute gives a syntax error.
                        XmlAttribute idAtt = (XmlAttribute)docXML.DocumentElement.Attributes.GetNamedItem("Id");
                        if (idAtt == null)
                        {
                            SendSyntaxError(docXML, fc_JoinParty, cData);
                            return;
                        }
                        id = idAtt.Value;
                        if (string.IsNullOrEmpty(id))
                        {
                            SendSyntaxError(docXML, fc_JoinParty, cData);
                            return;
                        }

                        // CheckPartyId has already sent Unknown Party when it returns null, so
                        // nothing more is sent here.
                        Party party = CheckPartyId(docXML, fc_JoinParty, id, cData);
                        if (party != null)
                        {
                            // The status check, the openness check and the slot swap all happen
                            // under the party lock, so the slot chosen is still free when it is
                            // taken.
                            lock (party.lockObject)
                            {
                                if (party.status == PartyStatusEnum.WaitingOnPlayers && party.isOpen)
                                {
                                    // The lock is already held here, so GetPlayers is asked for
                                    // its lock-free branch; only Human slots are searched, so an
                                    // AI slot is never handed to a joining client.
                                    List<Player> players = GetPlayers(party, PlayerControlEnum.Human, true);
                                    Player freePlayer = null;
                                    int freePlace = -1;
                                    for (int i = 0; i < players.Count; i++)
                                    {
                                        Player p = players[i];
                                        // A free slot is a human slot without a deviceId: a
                                        // placeholder from creation, exit or rejection, or a
                                        // disconnected player whose fields were cleared.
                                        if (p.deviceId == null)
                                        {
                                            freePlayer = p;
                                            freePlace = party.players.IndexOf(p);
                                            break;
                                        }
                                    }
                                    if (freePlayer != null)
                                    {
                                        cData.player.party = party;
                                        // RemoveAt followed by Insert at the same index keeps
                                        // every other player's position, including the host at
                                        // index 0.
                                        cData.player.party.players.RemoveAt(freePlace);
                                        cData.player.party.players.Insert(freePlace, cData.player);
                                        String answer = "<" + fc_JoinParty + " Status=\"OK\">";
                                        answer += Utils.GenerateFullPartyDetails(party);
                                        answer += "</" + fc_JoinParty + ">";
                                        // The joiner gets the full party in its reply, then the
                                        // other connected humans get S04 with the same details,
                                        // the joiner excluded.
                                        server.SendData(answer, cData);
                                        SendPartyChanged(party, cData.player);
                                    }
                                    else
                                    {
                                        String answer = "<" + fc_JoinParty + " Status=\"ERR\">";
                                        answer += "<Error>Party full</Error>";
                                        answer += "</" + fc_JoinParty + ">";
                                        server.SendData(answer, cData);
                                    }

                                }
                                else
                                {
                                    // A closed party or one that has already started refuses every
                                    // join with Not allowed.
                                    SendNotAllowed(docXML, fc_JoinParty, cData);
                                }
                            }
                        }
                    }
                }
        }




        /// <summary>
        /// Registers the connection under a device id and name; every other handler checks for this
        /// registration first.
        /// </summary>
        private void FC_InitPlayer(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_InitPlayer");
            string id = null;
            string name = null;
            try
            {
                // Only Id and Name children are read, others are ignored, and when one appears
                // twice the last value wins.
                foreach (XmlNode item in docXML.DocumentElement.ChildNodes)
                {
                    switch (item.Name)
                    {
                        case "Id":
                            id = item.InnerText;
                            break;
                        case "Name":
                            name = item.InnerText;
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                SendSyntaxError(docXML, fc_InitPlayer, cData);
                return;
            }


            // Both values must be present and non-empty; for example <C06><Id>x</Id></C06> without
            // a Name gives a syntax error.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(name))
            {
                SendSyntaxError(docXML, fc_InitPlayer, cData);
                return;
            }

            String answer = string.Empty;
            Player player = null;
            // An id already in the map is refused even when the same connection sends C06 a second
            // time, since nothing here compares connections.
            if (players.TryGetValue(id, out player))
            {
                answer = "<" + fc_InitPlayer + " Status=\"ERR\">";
                answer += "<Error>Already connected</Error>";
                answer += "</" + fc_InitPlayer + ">";
            }
            else
            {
                // A fresh Player replaces the connection's placeholder; it starts outside any
                // party.
                player = new Player(name, new Race(), Color.black, PlayerControlEnum.Human);
                player.deviceId = id;
                player.cData = cData;
                cData.player = player;
                // TryAdd returns false when another connection registered the same id between the
                // lookup above and this call; that client then gets an internal error instead of
                // OK.
                if (players.TryAdd(id, player))
                {
                    answer = "<" + fc_InitPlayer + " Status=\"OK\"/>";
                }
                else
                {
                    SendInternalError(fc_InitPlayer, cData);
                    return;
                }
            }
            server.SendData(answer, cData);
        }

        /// <summary>
        /// Lists joinable parties for a registered client that is not already in a party.
        /// </summary>
        private void FC_GetOpenParties(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_GetOpenParties");
            if (CheckUserInitialized(docXML, fc_GetOpenParties, cData)
                && CheckPlayerParty(cData.player, docXML, fc_GetOpenParties, cData))
            {
                ConcurrentDictionary<string, Party> waitingParties = null;
                // InitPartiesStatus creates a bucket for every status, so this lookup finds
                // WaitingOnPlayers; the else branch answers with an internal error if it does not.
                if (partiesStatus.TryGetValue(PartyStatusEnum.WaitingOnPlayers, out waitingParties))
                {
                    int counter = 0;
                    String answer = "<" + fc_GetOpenParties + " Status=\"OK\">";
                    foreach (KeyValuePair<string, Party> kvp in waitingParties)
                    {
                        Party p = kvp.Value;
                        // This call takes the party lock inside GetPlayers, unlike FC_JoinParty,
                        // which already holds it.
                        List<Player> players = GetPlayers(p, PlayerControlEnum.Human);
                        bool hasFreeSlot = false;
                        for (int i = 0; i < players.Count; i++)
                        {
                            if (players[i].deviceId == null)
                            {
                                hasFreeSlot = true;
                                break;
                            }
                        }

                        // A party is listed only when it is open and has at least one human slot
                        // without a deviceId.
                        if (hasFreeSlot && p.isOpen)
                        {
                            answer += "<Party>" + Utils.GenerateLitePartyDetails(p) + "</Party>";
                            counter++;
                            // At most 10 parties are listed and ConcurrentDictionary does not
                            // define an enumeration order, so which 10 appear is not fixed; with
                            // none the reply is an empty <C00 Status="OK"></C00>.
                            if (counter >= 10) break;
                        }
                    }
                    answer += "</" + fc_GetOpenParties + ">";

                    server.SendData(answer, cData);
                }
                else
                {
                    SendInternalError(fc_GetOpenParties, cData);
                }
            }
        }

        /// <summary>
        /// Builds a new party from the request, with the creator as host, claims the registered
        /// players it names, and registers it as waiting on players.
        /// </summary>
        private void FC_CreateParty(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_CreateParty");
           
            if (CheckUserInitialized(docXML, fc_CreateParty, cData)
                && CheckPlayerParty(cData.player, docXML, fc_CreateParty, cData))
            {
                // The creator is added first, at index 0, which makes it the host for every host
                // check in this class.
                Party party = new Party();
                try
                {
                    party.worldParam = new HexWorldParam(false);
                    party.players.Add(cData.player);
                    // The creator's party link is set before parsing, so any failure below is
                    // undone by ReleasePlayers together with the other claimed players.
                    cData.player.party = party;
                    foreach (XmlNode item in docXML.DocumentElement.ChildNodes)
                    {
                        switch (item.Name)
                        {
                            case "Size":
                                party.size = (WorldSizeEnum)Enum.Parse(typeof(WorldSizeEnum), item.InnerText);
                                break;
                            case "IsOpen":
                                party.isOpen = Convert.ToBoolean(item.InnerText);
                                break;
                            case "Players":
                                foreach (XmlNode playerNode in item.ChildNodes)
                                {
                                    switch (playerNode.Name)
                                    {
                                        case "Player":
                                            // Each Player child starts as an unregistered
                                            // placeholder, which stays as it is when its Id is
                                            // empty and becomes an open human slot.
                                            Player player = new Player(null, null, Color.black, PlayerControlEnum.Human);
                                            bool isCurrentPlayer = false;
                                            # region Deserialisation
                                            foreach (XmlNode subPlayerNode in playerNode.ChildNodes)
                                            {
                                                switch (subPlayerNode.Name)
                                                {
                                                    case "Id":
                                                        // An id equal to the creator's marks the creator's
                                                        // own entry, an empty id keeps the placeholder, a
                                                        // registered id claims that player, and an unknown
                                                        // id ends with a syntax error.
                                                        string id = subPlayerNode.InnerText;
                                                        if (id != cData.player.deviceId)
                                                        {
                                                            if (id != string.Empty)
                                                            {
                                                                // On success TryGetValue swaps the placeholder for
                                                                // the registered Player, so Name and Control
                                                                // children that follow overwrite fields on that
                                                                // registered player, while any that came before the
                                                                // Id were set on the discarded placeholder.
                                                                if (players.TryGetValue(id, out player))
                                                                {
                                                                    if (player.party == null)
                                                                    {
                                                                        player.party = party;
                                                                    }
                                                                    else
                                                                    {
                                                                        // A named player that already belongs to a party
                                                                        // cannot be claimed; every claim made so far is
                                                                        // undone before returning.
                                                                        SendNotAllowed(docXML, fc_CreateParty, cData);
                                                                        ReleasePlayers(party);
                                                                        return;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    SendSyntaxError(docXML, fc_CreateParty, cData);
                                                                    ReleasePlayers(party);
                                                                    return;
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // The creator's own entry is not added again; any
                                                            // Name or Control in that entry only touches the
                                                            // placeholder, so the creator's fields are
                                                            // unchanged.
                                                            isCurrentPlayer = true;
                                                        }
                                                        break;
                                                    case "Name":
                                                        player.name = subPlayerNode.InnerText;
                                                        break;
                                                    case "Control":
                                                        player.control = (PlayerControlEnum)Enum.Parse(typeof(PlayerControlEnum), subPlayerNode.InnerText);
                                                        break;
                                                }
                                            }
                                            #endregion
                                            if (!isCurrentPlayer)
                                            {
                                                party.players.Add(player);
                                            }
                                            break;
                                    }
                                }
                                break;
                        }
                    }

                    // The party goes into the status bucket first and then into the parties map;
                    // when the second add fails, it is taken back out of the bucket so neither map
                    // keeps it.
                    ConcurrentDictionary<string, Party> waitingParties = null;
                    if (partiesStatus.TryGetValue(PartyStatusEnum.WaitingOnPlayers, out waitingParties))
                    {
                        if (waitingParties.TryAdd(party.id, party))
                        {
                            if (parties.TryAdd(party.id, party))
                            {
                                
                                String answer = "<" + fc_CreateParty + " Status=\"OK\">";
                                answer += Utils.GenerateFullPartyDetails(party);
                                answer += "</" + fc_CreateParty + ">";
                                // When the OK reply cannot be sent, the party is deleted again,
                                // which also clears every member's party link.
                                if (!server.SendData(answer, cData))
                                {
                                    DeleteParty(party);
                                }
                            }
                            else
                            {
                                waitingParties.TryRemove(party.id, out party);
                                SendInternalError(fc_CreateParty, cData);
                                ReleasePlayers(party);
                            }
                        }
                        else
                        {
                            SendInternalError(fc_CreateParty, cData);
                            ReleasePlayers(party);
                        }
                    }
                    else
                    {
                        SendInternalError(fc_CreateParty, cData);
                        ReleasePlayers(party);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while parsing, such as an unknown Size or Control name in
                    // Enum.Parse, ends here and undoes the claims made so far.
                    UnityEngine.Debug.Log("Server CreateParty Error: " + e.Message);
                    SendSyntaxError(docXML, fc_CreateParty, cData);
                    ReleasePlayers(party);
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the host change size and openness while the party is still waiting on players, and
        /// echoes the resulting values back.
        /// </summary>
        private void FC_SetPartySettings(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_SetPartySettings");
            if (CheckUserInitialized(docXML, fc_SetPartySettings, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_SetPartySettings + " Status=\"ERR\" >";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_SetPartySettings + ">";
                }
                else
                {
                    Party party = cData.player.party;
                    if (party.players[0] != cData.player)
                    {
                        answer = "<" + fc_SetPartySettings + " Status=\"ERR\" >";
                        answer += "<Error>Not allowed</Error>";
                        answer += "</" + fc_SetPartySettings + ">";
                    }
                    else if (party.status != PartyStatusEnum.WaitingOnPlayers)
                    {
                        answer = "<" + fc_SetPartySettings + " Status=\"ERR\" >";
                        answer += "<Error>Cannot change settings when party is running</Error>";
                        answer += "</" + fc_SetPartySettings + ">";
                    }
                    else
                    {
                        try
                        {
                            // Only Size and IsOpen children are read; any other child is ignored.
                            foreach (XmlNode item in docXML.DocumentElement.ChildNodes)
                            {
                                switch (item.Name)
                                {
                                    case "Size":
                                        party.size = (WorldSizeEnum)Enum.Parse(typeof(WorldSizeEnum), item.InnerText);
                                        break;
                                    case "IsOpen":
                                        // Convert.ToBoolean accepts "true" and "false" in any
                                        // letter case and throws on anything else, which ends in a
                                        // syntax error with any earlier change kept.
                                        party.isOpen = Convert.ToBoolean(item.InnerText);
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            SendSyntaxError(docXML, fc_SetPartySettings, cData);
                            return;
                        }

                        // The reply echoes the values now stored; a bool renders as True or False,
                        // so <IsOpen>true</IsOpen> comes back as <IsOpen>True</IsOpen>. Other
                        // members get no S04 from this handler.
                        answer = "<" + fc_SetPartySettings + " Status=\"OK\" >";
                        answer += "<Size>" + party.size + "</Size>";
                        answer += "<IsOpen>" + party.isOpen + "</IsOpen>";
                        answer += "</" + fc_SetPartySettings + ">";
                    }
                }
                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Returns the full details of a party, but only to a member of that party.
        /// </summary>
        private void FC_GetPartyDetails(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_GetPartyDetails");
            if (CheckUserInitialized(docXML, fc_GetPartyDetails, cData))
            {
                // The id is the text of the root's first child; a root without children throws
                // here, and the catch in Server_DataReceived turns that into a syntax error.
                String id = docXML.DocumentElement.FirstChild.InnerText;
                Party party = CheckPartyId(docXML, fc_GetPartyDetails, id, cData);
                if (party != null)
                {
                    // A known party that is not the caller's own gives Not allowed rather than its
                    // details.
                    if (cData.player.party != null && cData.player.party == party)
                    {
                        String answer = "<" + fc_GetPartyDetails + " Status=\"OK\" >";
                        answer += Utils.GenerateFullPartyDetails(party);
                        answer += "</" + fc_GetPartyDetails + ">";
                        server.SendData(answer, cData);
                    }
                    else
                    {
                        SendNotAllowed(docXML, fc_GetPartyDetails, cData);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the caller out of its party: a host closes the whole party, any other member
        /// leaves an open slot behind.
        /// </summary>
        private void FC_ExitParty(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_ExitParty");
            if (CheckUserInitialized(docXML, fc_ExitParty, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_ExitParty + " Status=\"ERR\">";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_ExitParty + ">";
                }
                else
                {
                    Party party = cData.player.party;
                    lock (party.lockObject)
                    {
                        // DeleteParty also sends S02 to the host while its socket is connected, so
                        // the host receives S02 before this OK reply.
                        if (party.players[0] == cData.player)
                        {
                            DeleteParty(party);
                            answer = "<" + fc_ExitParty + " Status=\"OK\" />";
                        }
                        else
                        {
                            Player player = null;
                            // Every other member with a connection gets S03 before the slot is
                            // swapped; unlike the disconnect path, control is not checked.
                            for (int i = 0; i < party.players.Count; i++)
                            {
                                player = party.players[i];
                                if (player != cData.player && player.cData != null)
                                {
                                    SendPlayerExitParty(cData.player.deviceId, player.cData);
                                }
                            }
                            int index = party.players.IndexOf(cData.player);
                            // A fresh placeholder takes the leaver's index, so the slot reopens
                            // for joiners and FC_StartParty waits for it to be filled.
                            player = new Player(null, null, Color.black, PlayerControlEnum.Human);
                            player.party = party;
                            party.players.RemoveAt(index);
                            party.players.Insert(index, player);
                            cData.player.party = null;
                            answer = "<" + fc_ExitParty + " Status=\"OK\" />";
                        }
                    }
                }
                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Lets the host remove a player by device id while the party is still waiting on players,
        /// leaving an open slot in its place.
        /// </summary>
        private void FC_RejectPlayer(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_RejectPlayer");
            if (CheckUserInitialized(docXML, fc_RejectPlayer, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_RejectPlayer + " Status=\"ERR\">";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_RejectPlayer + ">";
                }
                else
                {
                    Party party = cData.player.party;
                    if (party.players[0] != cData.player)
                    {
                        SendNotAllowed(docXML, fc_RejectPlayer, cData);
                        return;
                    }
                    if (party.status != PartyStatusEnum.WaitingOnPlayers)
                    {
                        SendNotAllowed(docXML, fc_RejectPlayer, cData);
                        return;
                    }
                    // The target id is the value of the root's first attribute whatever its name,
                    // as in <C08 Id="abc"/>; a root without attributes throws and gets the outer
                    // syntax error.
                    String id = docXML.DocumentElement.Attributes[0].Value;
                    lock (party.lockObject)
                    {
                        // Find returns the first slot whose deviceId matches; placeholders have a
                        // null deviceId and match no id from an attribute.
                        Player player = party.players.Find(p => p.deviceId == id);
                        if (player == null)
                        {
                            answer = "<" + fc_RejectPlayer + " Status=\"ERR\">";
                            answer += "<Error>Unknown player</Error>";
                            answer += "</" + fc_RejectPlayer + ">";
                        }
                        else
                        {
                            int index = party.players.IndexOf(player);
                            // The rejected player loses its party link and is told with S02 before
                            // the placeholder takes its index.
                            party.players.RemoveAt(index);
                            player.party = null;
                            SendPartyClosed(player);
                            player = new Player(null, null, Color.black, PlayerControlEnum.Human);
                            player.party = party;
                            party.players.Insert(index, player);
                            // The loop starts at 1 to skip the host, which learns the outcome from
                            // this request's reply instead of S03.
                            for (int i = 1; i < party.players.Count; i++)
                            {
                                if (party.players[i].cData != null)
                                {
                                    SendPlayerExitParty(id, party.players[i].cData);
                                }
                            }

                            answer = "<" + fc_RejectPlayer + " Status=\"OK\">";
                            // SecurityElement.Escape replaces characters such as < and & so the id
                            // cannot break the reply markup.
                            answer += "<Id>" + SecurityElement.Escape(id) + "</Id>";
                            answer += "</" + fc_RejectPlayer + ">";
                        }
                    }
                }
                server.SendData(answer, cData);
            }
        }


        /// <summary>
        /// Forwards a unit move to the other human members of a playing party.
        /// </summary>
        private void FC_MoveUnit(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_MoveUnit");

            if (CheckUserInitialized(docXML, fc_MoveUnit, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_MoveUnit + " Status=\"ERR\">";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_MoveUnit + ">";
                }
                else if (cData.player.party.status != PartyStatusEnum.Playing)
                {
                    answer = "<" + fc_MoveUnit + " Status=\"ERR\">";
                    answer += "<Error>Party is not running</Error>";
                    answer += "</" + fc_MoveUnit + ">";
                }
                else
                {
                    // -1 marks a value not yet read, so an explicit -1 for ID, X or Y is also
                    // treated as missing; Convert.ToInt32 throws on non-numeric text, which ends
                    // in the outer syntax error.
                    int id = -1, posX = -1, posY = -1;
                    foreach (XmlNode item in docXML.DocumentElement.ChildNodes)
                    {
                        switch (item.Name)
                        {
                            case "ID":
                                id = Convert.ToInt32(item.InnerText);
                                break;
                            case "X":
                                posX = Convert.ToInt32(item.InnerText);
                                break;
                            case "Y":
                                posY = Convert.ToInt32(item.InnerText);
                                break;
                        }
                    }

                    if (id == -1 || posX == -1 || posY == -1)
                    {
                        SendSyntaxError(docXML, fc_MoveUnit, cData);
                        return;
                    }

                    answer = "<" + fc_MoveUnit + " Status=\"OK\"/>";
                    // Example: <C10><ID>5</ID><X>3</X><Y>7</Y></C10> is forwarded as
                    // <S10><ID>5</ID><X>3</X><Y>7</Y></S10> and the sender gets <C10
                    // Status="OK"/>.
                    String message = "<" + fs_MoveUnit + ">";
                    message += "<ID>" + id + "</ID>";
                    message += "<X>" + posX + "</X>";
                    message += "<Y>" + posY + "</Y>";
                    message += "</" + fs_MoveUnit + ">";

                    // The move goes out to the others before the sender's OK reply.
                    SendMessageToParty(message, cData.player);
                }
                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Lets the host move a waiting party to Initializing once every human slot is held by a
        /// connected client.
        /// </summary>
        private void FC_StartParty(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_StartParty");
            if (CheckUserInitialized(docXML, fc_StartParty, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_StartParty + " Status=\"ERR\">";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_StartParty + ">";
                }
                else
                {
                    Party party = cData.player.party;
                    if (party.players[0] != cData.player)
                    {
                        SendNotAllowed(docXML, fc_StartParty, cData);
                        return;
                    }
                    if (party.status != PartyStatusEnum.WaitingOnPlayers)
                    {
                        SendNotAllowed(docXML, fc_StartParty, cData);
                        return;
                    }
                    lock (party.lockObject)
                    {
                        // Placeholder slots are Human with a null cData, so any open human seat
                        // blocks the start; AI slots are not checked.
                        foreach (Player player in party.players)
                        {
                            if (player.control == PlayerControlEnum.Human && player.cData == null)
                            {
                                answer = "<" + fc_StartParty + " Status=\"ERR\">";
                                answer += "<Error>Waiting on Players</Error>";
                                answer += "</" + fc_StartParty + ">";
                                break;
                            }
                        }
                    }
                    // An answer still empty here means no human slot lacked a connection.
                    if (answer == string.Empty)
                    {
                        answer = "<" + fc_StartParty + " Status=\"OK\"/>";
                        // The status and bucket change happen after the lock has been released.
                        party.status = PartyStatusEnum.Initializing;
                        Party res = null;
                        partiesStatus[PartyStatusEnum.WaitingOnPlayers].TryRemove(party.id, out res);
                        partiesStatus[PartyStatusEnum.Initializing].TryAdd(party.id, party);
                        // Other human members get S05; the host learns of the start from its OK
                        // reply.
                        SendMessageToParty("<" + fs_PartyStarted + "/>", cData.player);
                    }
                }
                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Lets the host forward the world configuration to the other members while the party is
        /// Initializing; the party status does not change here.
        /// </summary>
        private void FC_SendWorldConfig(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_SendWorldConfig");
            if (CheckUserInitialized(docXML, fc_SendWorldConfig, cData))
            {
                String answer = string.Empty;
                if (cData.player.party == null)
                {
                    answer = "<" + fc_SendWorldConfig + " Status=\"ERR\">";
                    answer += "<Error>Not in party</Error>";
                    answer += "</" + fc_SendWorldConfig + ">";
                }
                else
                {
                    Party party = cData.player.party;
                    if (party.status != PartyStatusEnum.Initializing)
                    {
                        SendNotAllowed(docXML, fc_SendWorldConfig, cData);
                        return;
                    }
                    if (party.players[0] != cData.player)
                    {
                        SendNotAllowed(docXML, fc_SendWorldConfig, cData);
                        return;
                    }
                    answer = "<" + fc_SendWorldConfig + " Status=\"OK\"/>";
                    String message = "<" + fs_WorldConfig + ">";
                    // OuterXml copies each child with its markup unchanged, so <C11><A/><B/></C11>
                    // goes out as <S11><A/><B/></S11>.
                    foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                    {
                        message += node.OuterXml;
                    }

                    message += "</" + fs_WorldConfig + ">";
                    SendMessageToParty(message, cData.player);
                }
                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Lets the host set any party status from any current one and moves the party to the
        /// matching bucket.
        /// </summary>
        private void FC_SetPartyStatus(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_SetPartyStatus");
            if (CheckUserInitialized(docXML, fc_SetPartyStatus, cData)
                && IsUserInParty(docXML, fc_SetPartyStatus, cData))
            {
                Party party = cData.player.party;
                if (party.players[0] != cData.player)
                {
                    SendNotAllowed(docXML, fc_SetPartyStatus, cData);
                    return;
                }
                PartyStatusEnum status;
                ConcurrentDictionary<string, Party> statusParties = null;
                try
                {
                    // The indexer returns the first child element named Status; when it is missing
                    // the NullReferenceException gets a syntax error, and a numeric string that
                    // names no enum member passes Enum.Parse but fails the bucket lookup, which
                    // also gets a syntax error.
                    status = (PartyStatusEnum)Enum.Parse(typeof(PartyStatusEnum), docXML.DocumentElement["Status"].InnerText);
                    statusParties = partiesStatus[status];
                }
                catch (Exception e)
                {
                    SendSyntaxError(docXML, fc_SetPartyStatus, cData);
                    return;
                }
                Party res = null;
                // The party is removed from every bucket, not just its current one, so after the
                // add it sits in one bucket; setting WaitingOnPlayers again makes it visible to
                // C00.
                foreach (ConcurrentDictionary<string, Party> oldParties in partiesStatus.Values)
                {
                    oldParties.TryRemove(party.id, out res);
                }
                statusParties.TryAdd(party.id, party);
                party.status = status;
                server.SendData("<" + fc_SetPartyStatus + " Status=\"OK\"/>", cData);
            }
        }

        /// <summary>
        /// Forwards a unit creation to the other human members of a playing party, then
        /// acknowledges the sender; the shown code stores nothing about the unit.
        /// </summary>
        private void FC_CreateUnit(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_CreateUnit");
            // The checks short-circuit, so a failing request gets one error reply, from the first
            // check that fails.
            if (CheckUserInitialized(docXML, fc_CreateUnit, cData)
                && IsUserInParty(docXML, fc_CreateUnit, cData)
                && PartyIsRunning(fc_CreateUnit, cData))
            {
                String answer = "<" + fc_CreateUnit + " Status=\"OK\"/>";
                String message = "<" + fs_CreateUnit + ">";
                // Each child is copied with its markup, so the receivers see exactly what the
                // sender wrote, only under the S12 root.
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_CreateUnit + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Same forwarding as FC_CreateUnit, for city creation under S13.
        /// </summary>
        private void FC_CreateCity(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_CreateCity");
            if (CheckUserInitialized(docXML, fc_CreateCity, cData)
                && IsUserInParty(docXML, fc_CreateCity, cData)
                && PartyIsRunning(fc_CreateCity, cData))
            {
                String answer = "<" + fc_CreateCity + " Status=\"OK\"/>";
                String message = "<" + fs_CreateCity + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_CreateCity + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Same forwarding, for land changes under S14; no map state is updated here.
        /// </summary>
        private void FC_UpdateLand(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_UpdateLand");
            if (CheckUserInitialized(docXML, fc_UpdateLand, cData)
                && IsUserInParty(docXML, fc_UpdateLand, cData)
                && PartyIsRunning(fc_UpdateLand, cData))
            {
                String answer = "<" + fc_UpdateLand + " Status=\"OK\"/>";
                String message = "<" + fs_UpdateLand + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_UpdateLand + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }



        /// <summary>
        /// Same forwarding, for city updates under S15.
        /// </summary>
        private void FC_UpdateCity(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_UpdateCity");
            if (CheckUserInitialized(docXML, fc_UpdateCity, cData)
             && IsUserInParty(docXML, fc_UpdateCity, cData)
             && PartyIsRunning(fc_UpdateCity, cData))
            {
                String answer = "<" + fc_UpdateCity + " Status=\"OK\"/>";
                String message = "<" + fs_UpdateCity + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_UpdateCity + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Same forwarding, for unit updates under S16.
        /// </summary>
        private void FC_UpdateUnit(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_UpdateUnit");

            if (CheckUserInitialized(docXML, fc_UpdateUnit, cData)
              && IsUserInParty(docXML, fc_UpdateUnit, cData)
              && PartyIsRunning(fc_UpdateUnit, cData))
            {
                String answer = "<" + fc_UpdateUnit + " Status=\"OK\"/>";
                String message = "<" + fs_UpdateUnit + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_UpdateUnit + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Same forwarding, for unit removal under S17.
        /// </summary>
        private void FC_DeleteUnit(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_DeleteUnit");
            if (CheckUserInitialized(docXML, fc_DeleteUnit, cData)
              && IsUserInParty(docXML, fc_DeleteUnit, cData)
              && PartyIsRunning(fc_DeleteUnit, cData))
            {
                String answer = "<" + fc_DeleteUnit + " Status=\"OK\"/>";
                String message = "<" + fs_DeleteUnit + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_DeleteUnit + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }
        /// <summary>
        /// Same forwarding, for city removal under S18.
        /// </summary>
        private void FC_DeleteCity(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_DeleteCity");
            if (CheckUserInitialized(docXML, fc_DeleteCity, cData)
              && IsUserInParty(docXML, fc_DeleteCity, cData)
              && PartyIsRunning(fc_DeleteCity, cData))
            {
                String answer = "<" + fc_DeleteCity + " Status=\"OK\"/>";
                String message = "<" + fs_DeleteCity + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_DeleteCity + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        /// <summary>
        /// Same forwarding, for a player's status under S19; the party status and partiesStatus are
        /// left untouched.
        /// </summary>
        private void FC_SetPlayerStatus(XmlDocument docXML, ClientData cData)
        {
            Debug.Log("Server: FC_SetPlayerStatus");
            if (CheckUserInitialized(docXML, fc_SetPlayerStatus, cData)
              && IsUserInParty(docXML, fc_SetPlayerStatus, cData)
              && PartyIsRunning(fc_SetPlayerStatus, cData))
            {
                String answer = "<" + fc_SetPlayerStatus + " Status=\"OK\"/>";
                String message = "<" + fs_PlayerStatus + ">";
                foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
                {
                    message += node.OuterXml;
                }

                message += "</" + fs_PlayerStatus + ">";
                SendMessageToParty(message, cData.player);

                server.SendData(answer, cData);
            }
        }

        // Server Task

        private void DeleteParty(Party party)
        {
            // The removal from parties gates the rest, so a second delete of the same party, for
            // example from a disconnect after an exit, does nothing.
            Party res = null;
            if (parties.TryRemove(party.id, out res))
            {
                foreach (KeyValuePair<PartyStatusEnum, ConcurrentDictionary<string, Party>> kvp in partiesStatus)
                {
                    kvp.Value.TryRemove(party.id, out res);
                }
                // Every member, placeholders and AI included, loses its party link, but S02 goes
                // only to members whose socket is still connected.
                foreach (Player player in party.players)
                {
                    player.party = null;
                    if (player.cData != null && player.cData.socket != null && player.cData.socket.Connected)
                    {
                        SendPartyClosed(player);
                    }
                }
            }
        }

        // Frees the players that a party not created after all took in.
        private void ReleasePlayers(Party party)
        {
            // Only registered players are scanned; the placeholders created while parsing are not
            // in the players map and are discarded with the party.
            foreach (Player player in players.Values)
            {
                if (player.party == party)
                    player.party = null;
            }
        }

        /// <summary>
        /// Sends a message to every human member except the sender; AI members never receive
        /// anything, and a sender without a party sends nothing.
        /// </summary>
        private void SendMessageToParty(String message, Player sender)
        {
            if (sender.party != null)
            {
                for (int i = 0; i < sender.party.players.Count; i++)
                {
                    Player player = sender.party.players[i];
                    if (player.control == PlayerControlEnum.Human && player != sender)
                    {
                        server.SendData(message, player.cData);
                    }
                }
            }
        }
        #endregion

        #region Serveur Requests
        /// <summary>
        /// S02 tells a client that it no longer belongs to its party, whether the party was deleted
        /// or the player was rejected or replaced.
        /// </summary>
        private void SendPartyClosed(Player player)
        {
            server.SendData("<" + fs_PartyClosed + "/>", player.cData);
        }

        /// <summary>
        /// Builds the full party details once and sends them as S04 to every human member that has
        /// a connection with a socket, except the one passed as excepted.
        /// </summary>
        private void SendPartyChanged(Party party, Player excepted = null)
        {
            String answer = "<" + fs_PartyChanged + ">";
            answer += Utils.GenerateFullPartyDetails(party);
            answer += "</" + fs_PartyChanged + ">";
            for (int i = 0; i < party.players.Count; i++)
            {
                Player player = party.players[i];
                if (player.control == PlayerControlEnum.Human)
                {
                    if (excepted == null || excepted != player)
                        if (player.cData != null && player.cData.socket != null)
                        {
                            server.SendData(answer, player.cData);
                        }
                }
            }
        }

        /// <summary>
        /// Standard refusal: an ERR reply rooted at the request code with the text Not allowed.
        /// </summary>
        private void SendNotAllowed(XmlDocument docXML, String function, ClientData cData)
        {
            string answer = "<" + function + " Status=\"ERR\">";
            answer += "<Error>Not allowed</Error>";
            answer += "</" + function + ">";
            server.SendData(answer, cData);
        }

        /// <summary>
        /// Standard reply for unreadable requests, rooted at the request code passed in.
        /// </summary>
        private void SendSyntaxError(XmlDocument docXML, String function, ClientData cData)
        {
            string answer = "<" + function + " Status=\"ERR\">";
            answer += "<Error>Syntax error</Error>";
            answer += "</" + function + ">";
            server.SendData(answer, cData);
        }

        /// <summary>
        /// Standard reply when a shared map refuses an add or lacks an expected bucket.
        /// </summary>
        private void SendInternalError(String function, ClientData cData)
        {
            string answer = "<" + function + " Status=\"ERR\">";
            answer += "<Error>Internal error</Error>";
            answer += "</" + function + ">";
            server.SendData(answer, cData);
        }

        /// <summary>
        /// The id goes into an attribute, so it is escaped first to keep quotes and angle brackets
        /// from breaking the message.
        /// </summary>
        private void SendPlayerExitParty(String id, ClientData cData)
        {
            server.SendData("<" + fs_PlayerExitParty + " Id=\"" + SecurityElement.Escape(id) + "\"/>", cData);
        }
        #endregion

        #region Check and Get
        /// <summary>
        /// Returns true only when the player is in no party; otherwise it sends Already joined in
        /// party and the caller must stop.
        /// </summary>
        private bool CheckPlayerParty(Player player, XmlDocument docXML, String function, ClientData cData)
        {
            if (player.party != null)
            {
                string answer = "<" + function + " Status=\"ERR\">";
                answer += "<Error>Already joined in party</Error>";
                answer += "</" + function + ">";
                server.SendData(answer, cData);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true once FC_InitPlayer has given the connection's player a deviceId; the
        /// placeholder from connection time fails this check.
        /// </summary>
        private bool CheckUserInitialized(XmlDocument docXML, String function, ClientData cData)
        {
            if (cData.player == null || string.IsNullOrEmpty(cData.player.deviceId))
            {
                string answer = "<" + function + " Status=\"ERR\">";
                answer += "<Error>Not initialized</Error>";
                answer += "</" + function + ">";
                server.SendData(answer, cData);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the caller has a party; otherwise it sends Not in party.
        /// </summary>
        private bool IsUserInParty(XmlDocument docXML, String function, ClientData cData)
        {
            if (cData.player.party == null)
            {
                string answer = "<" + function + " Status=\"ERR\">";
                answer += "<Error>Not in party</Error>";
                answer += "</" + function + ">";
                server.SendData(answer, cData);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only for a party in the Playing status, so the forwarding handlers refuse
        /// parties that are waiting or initializing.
        /// </summary>
        private bool PartyIsRunning(String function, ClientData cData)
        {
            if (cData.player.party == null || cData.player.party.status != PartyStatusEnum.Playing)
            {
                string answer = "<" + function + " Status=\"ERR\">";
                answer += "<Error>Party is not running</Error>";
                answer += "</" + function + ">";
                server.SendData(answer, cData);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the party for a known id, or sends Unknown Party and returns null, so callers
        /// only need a null check.
        /// </summary>
        private Party CheckPartyId(XmlDocument docXML, String function, String partyId, ClientData cData)
        {
            Party party = null;
            if (parties.TryGetValue(partyId, out party))
            {
                return party;
            }

            string answer = "<" + function + " Status=\"ERR\" >";
            answer += "<Error>Unknown Party</Error>";
            answer += "</" + function + ">";
            server.SendData(answer, cData);


            return null;
        }

        /// <summary>
        /// Returns a new list of the party's slots with the given control, so callers can loop over
        /// it while party.players changes; noLock skips the lock when the caller already holds
        /// party.lockObject.
        /// </summary>
        private List<Player> GetPlayers(Party party, PlayerControlEnum control, bool noLock = false)
        {
            if (noLock)
            {
                List<Player> players = new List<Player>();
                foreach (Player player in party.players)
                {
                    if (player.control == control)
                    {
                        players.Add(player);
                    }
                }
                return players;
            }

            else
            {
                lock (party.lockObject)
                {
                    List<Player> players = new List<Player>();
                    foreach (Player player in party.players)
                    {
                        if (player.control == control)
                        {
                            players.Add(player);
                        }
                    }
                    return players;
                }
            }
        }
        #endregion
    }
}
