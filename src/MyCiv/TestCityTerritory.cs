/*
 * In Start, builds a 128×128 hex grid and reads integer coordinate pairs from TestTerritory.txt
 * into pts. UpdateTerritory converts those pairs to HexPoints and passes the grid's territory
 * result to the helper.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DalreLor.Shared.UI;
using DalreLor.Shared.Hex;

namespace DalreLor.MyCiv
{
    public class TestCityTerritory : MonoBehaviour
    {
        HexGrid _hexGrid;
        public List<iVector2D> pts;
        public CityTerritoryHelper helper;

        public TestCityTerritory()
        {
            
        }

        void Start()
        {
            _hexGrid = new HexGrid(128, 128, 15f, true, 20f);
            pts.Clear();
            // The relative path is resolved against the process's working directory.
            StreamReader sr = new StreamReader("TestTerritory.txt");
            try
            {
                string strLine = sr.ReadLine();

                while (strLine != null)
                {
                    // Each line holds "x;y". For example, "3;7" becomes (3, 7). A line without ';'
                    // throws on points[1], and the finally block still closes the reader.
                    string[] points = strLine.Split(new char[] {';' });
                    pts.Add(new iVector2D(Convert.ToInt32(points[0]), Convert.ToInt32(points[1])));
                    strLine = sr.ReadLine();
                }
            }
            finally
            {
                sr.Close();
            }
        }

        List<HexPoint> GetHexPointsFromiVector2D(List<iVector2D> vec)
        {
            List<HexPoint> pts = new List<HexPoint>();

            for(int i = 0; i < vec.Count; i++)
            {
                pts.Add(new HexPoint(vec[i].x, vec[i].y));
            }

            return pts;
        }

        public void UpdateTerritory()
        {
            // Needs Start to have run first, because _hexGrid is created there.
            helper.SetPoints(_hexGrid.GetTerritoryForRageSpline(GetHexPointsFromiVector2D(pts)));
        }
    }
}
