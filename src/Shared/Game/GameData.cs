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

        private List<Advisor> advisors;
        private List<AdvisorEventType> advisorEventTypes;

        /// <summary>
        /// The game's advisor of the same type as advisor.
        /// </summary>
        public Advisor GetAdvisor(Advisor advisor)
        {
            LoadAdvisors();
            return advisors.Find(a => a.type == advisor.type);
        }

        /// <summary>
        /// The event of that name given by that advisor, or null.
        /// </summary>
        public AdvisorEventType GetAdvisorEventType(AdvisorTypeEnum advisor, string name)
        {
            LoadAdvisors();
            return advisorEventTypes.Find(e => e.advisor.type == advisor && e.name == name);
        }

        /// <summary>
        /// Adds to childs, in order, the events that follow e.
        /// </summary>
        public void GetSubEvents(AdvisorEventType e, List<AdvisorEventType> childs)
        {
            LoadAdvisors();
            childs.AddRange(advisorEventTypes.FindAll(c => c.parent == e.name));
        }

        private void LoadAdvisors()
        {
            if (advisors == null)
            {
                advisors = Utils.Utils.Deserialize<List<Advisor>>(Resources.Load("Advisors").ToString());
                advisorEventTypes = Utils.Utils.Deserialize<List<AdvisorEventType>>(Resources.Load("AdvisorEvents").ToString());
            }
        }

        public NotificationType GetNotification(NotificationTypeEnum type)
        {
            throw new NotImplementedException("#9");
        }

        public TechnologyType GetTechnologyType(TechnologyTypeEnum type)
        {
            throw new NotImplementedException("#9");
        }

        public TerrainImprovementType GetTerrainImprovement(TerrainImprovementTypeEnum type)
        {
            throw new NotImplementedException("#9");
        }
    }
}
