/*
 * Holds the shared description of one game party: its unique string ID, UTC creation time, player
 * list, the player currently acting, status, open flag and world settings. InitFromParty
 * overwrites one party's state with another's.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Net {
    public class Party {
        // Unique ID
        public string id = Guid.NewGuid().ToString();
        public DateTime createDate = DateTime.UtcNow;
        public List<Player> players = new List<Player>();
        public Player playerInAction;
        public string savedGameUsed;
        public PartyStatusEnum status;
        public bool isOpen = true;
        public object lockObject = new object();

        public string worldMap = "Custom";
        public int numAIPlayers;
        public int numHumanPlayers = 0;
        public int numFreePlayers = 0;
        public HexWorldParam worldParam;
        public WorldSizeEnum size;

        /// <summary>
        /// Copies every field from p except lockObject, so this instance keeps its own lock. The
        /// players list itself is not replaced: it is cleared and refilled with the same Player
        /// references from p.
        /// </summary>
        public void InitFromParty(Party p) {
            id = p.id;
            createDate = p.createDate;
            players.Clear();
            players.AddRange (p.players);
            playerInAction = p.playerInAction;
            savedGameUsed = p.savedGameUsed;
            status = p.status;
            isOpen = p.isOpen;
            worldMap = p.worldMap;
            worldParam = p.worldParam;
            numAIPlayers = p.numAIPlayers;
            numHumanPlayers = p.numHumanPlayers;
            numFreePlayers = p.numFreePlayers;
            size = p.size;
        }
    }
}
