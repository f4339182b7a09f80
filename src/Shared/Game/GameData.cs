using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// The game's data (unit, technology, terrain improvement, notification and advisor types)
    /// and its look-ups. A scene object: Global.ClearVariables drops the instance of the last game.
    /// </summary>
    public class GameData : MonoBehaviour
    {
        public static GameData instance;

        public List<UnitType> unitTypes = new List<UnitType>();
        public List<TechnologyType> technologyTypes = new List<TechnologyType>();

        void Awake()
        {
            instance = this;
            unitTypes = Utils.Utils.Deserialize<List<UnitType>>(Resources.Load("UnitTypes").ToString());
            technologyTypes = Utils.Utils.Deserialize<List<TechnologyType>>(Resources.Load("TechnologyTypes").ToString());
            advisors = Utils.Utils.Deserialize<List<Advisor>>(Resources.Load("Advisors").ToString());
            advisorEventTypes = Utils.Utils.Deserialize<List<AdvisorEventType>>(Resources.Load("AdvisorEvents").ToString());
            notificationTypes = Utils.Utils.Deserialize<List<NotificationType>>(Resources.Load("Notifications").ToString());
            terrainImprovementTypes = Utils.Utils.Deserialize<List<TerrainImprovementType>>(Resources.Load("TerrainImprovements").ToString());
        }

        /// <summary>
        /// The game's advisor of the same type as advisor.
        /// </summary>
        public Advisor GetAdvisor(Advisor advisor)
        {
            return advisors.Find(a => a.type == advisor.type);
        }

        /// <summary>
        /// The event of that name given by that advisor, or null.
        /// </summary>
        public AdvisorEventType GetAdvisorEventType(AdvisorTypeEnum advisor, string name)
        {
            return advisorEventTypes.Find(e => e.advisor.type == advisor && e.name == name);
        }

        /// <summary>
        /// Adds to childs, in order, the events that follow e.
        /// </summary>
        public void GetSubEvents(AdvisorEventType e, List<AdvisorEventType> childs)
        {
            childs.AddRange(advisorEventTypes.FindAll(c => c.parent == e.name));
        }

        public NotificationType GetNotification(NotificationTypeEnum type)
        {
            return notificationTypes.Find(n => n.type == type);
        }

        /// <summary>
        /// The technology of that type; None gives a technology that nothing searches.
        /// </summary>
        public TechnologyType GetTechnologyType(TechnologyTypeEnum type)
        {
            return technologyTypes.Find(t => t.type == type) ?? new TechnologyType() { type = type };
        }

        public TerrainImprovementType GetTerrainImprovement(TerrainImprovementTypeEnum type)
        {
            return GetTerrainImprovement(type, ResourceTypeEnum.None);
        }

        /// <summary>
        /// The improvement of that type built on resource, or its plain form when the data has no
        /// entry for that resource.
        /// </summary>
        public TerrainImprovementType GetTerrainImprovement(TerrainImprovementTypeEnum type, ResourceTypeEnum resource)
        {
            return terrainImprovementTypes.Find(t => t.type == type && t.resource == resource)
                ?? terrainImprovementTypes.Find(t => t.type == type && t.resource == ResourceTypeEnum.None);
        }

        private List<NotificationType> notificationTypes;
        private List<TerrainImprovementType> terrainImprovementTypes;
        private List<Advisor> advisors;
        private List<AdvisorEventType> advisorEventTypes;
    }
}
