using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using DalreLor.Shared.Game;
using DalreLor.Shared.Net;

namespace DalreLor.Shared.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The screen rectangle that a RectTransform covers.
        /// </summary>
        public static Rect GetScreenRect(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);

            // Starting from infinities lets the first corner set every bound.
            var min_x = float.PositiveInfinity;
            var max_x = float.NegativeInfinity;
            var min_y = float.PositiveInfinity;
            var max_y = float.NegativeInfinity;

            for (int j = 0; j < 4; j++)
            {
                // A null camera maps world corners directly to screen points, which holds only for
                // screen-space overlay canvases.
                Vector3 sp = RectTransformUtility.WorldToScreenPoint(null, worldCorners[j]);
                if (sp.x < min_x)
                    min_x = sp.x;
                if (sp.x > max_x)
                    max_x = sp.x;
                if (sp.y < min_y)
                    min_y = sp.y;
                if (sp.y > max_y)
                    max_y = sp.y;
            }

            return new Rect(min_x, min_y, max_x - min_x, max_y - min_y);
        }

        /// <summary>
        /// Reads an object of type T from its XML text.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
                return (T)serializer.Deserialize(reader);
        }

        /// <summary>
        /// The XML of a player, as the party server sends it to the clients.
        /// </summary>
        public static string GenerateXMLFromPlayer(Player player)
        {
            return "<Player><Id>" + SecurityElement.Escape(player.deviceId) + "</Id><Name>" + SecurityElement.Escape(player.name)
                + "</Name><Control>" + player.control + "</Control></Player>";
        }

        /// <summary>
        /// The player written by GenerateXMLFromPlayer.
        /// </summary>
        public static Player GetPlayerFromXMLNode(XmlNode node)
        {
            Player player = new Player(node["Name"].InnerText, null, Color.black, (PlayerControlEnum)Enum.Parse(typeof(PlayerControlEnum), node["Control"].InnerText));
            // An empty Id is a free place, whose deviceId is null.
            if (node["Id"].InnerText != string.Empty)
                player.deviceId = node["Id"].InnerText;
            return player;
        }

        /// <summary>
        /// The short XML of a party, as listed among the open parties.
        /// </summary>
        public static string GenerateLitePartyDetails(Party party)
        {
            return "<Id>" + party.id + "</Id><Size>" + party.size + "</Size><IsOpen>" + party.isOpen + "</IsOpen>";
        }

        /// <summary>
        /// The full XML of a party with its settings and players.
        /// </summary>
        public static string GenerateFullPartyDetails(Party party)
        {
            string xml = GenerateLitePartyDetails(party) + "<Players>";
            foreach (Player player in party.players)
                xml += GenerateXMLFromPlayer(player);
            return xml + "</Players>";
        }
    }
}
