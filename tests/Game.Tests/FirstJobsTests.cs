/*
 * Covers smaller pieces: the city territory outline, placing a UI element beside a target, a
 * resource probe, a rotating object, and hex grid radius and bounds lookups. Territory outlines
 * are built by writing hex coordinates to TestTerritory.txt in a fresh temp folder made the
 * current directory, then reading back the LineRenderer the component fills. The assembly-wide
 * attribute turns off parallel runs for every test class, since they change shared state such as
 * the current directory, the console and engine statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Geom;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class FirstJobsTests : IDisposable
    {
        /// <summary>
        /// This is read when the instance is made, before Outline moves the current directory, and
        /// Dispose restores it.
        /// </summary>
        readonly string _oldDir = Environment.CurrentDirectory;

        public FirstJobsTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDir;
            EngineLoop.Reset();
        }

        static Vector3[] Outline(string lines)
        {
            string dir = Path.Combine(Path.GetTempPath(), "territory-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each line is one hex, written as x;y.
            File.WriteAllText(Path.Combine(dir, "TestTerritory.txt"), lines);
            Environment.CurrentDirectory = dir;

            GameObject go = new GameObject("Territory");
            TestCityTerritory test = go.AddComponent<TestCityTerritory>();
            test.pts = new List<iVector2D>();
            test.helper = go.AddComponent<CityTerritoryHelper>();
            // One frame lets the components start before UpdateTerritory is called.
            EngineLoop.Run(1);
            test.UpdateTerritory();

            LineRenderer line = go.GetComponent<LineRenderer>();
            Vector3[] points = new Vector3[line.positionCount];
            line.GetPositions(points);
            // The outline must be a closed loop.
            Assert.True(line.loop);
            return points;
        }

        [Fact]
        public void TerritoryOutlineOfOneHexIsItsSixCorners()
        {
            Vector3[] points = Outline("10;10\n");

            Assert.Equal(6, points.Length);
            // Six distinct points mean each corner appears exactly once.
            Assert.Equal(6, new HashSet<Vector3>(points).Count);
        }

        [Fact]
        public void TerritoryOutlineOfThreeHexesGoesRoundAllOfThem()
        {
            Vector3[] single = Outline("10;10\n");
            Vector3[] points = Outline("10;10\n11;10\n10;11\n");

            // Three hexes give 15 outline points, none of them repeated.
            Assert.Equal(15, points.Length);
            Assert.Equal(15, new HashSet<Vector3>(points).Count);
            // The outline spans further than the single hex on both axes.
            Assert.True(Spread(points, p => p.x) > Spread(single, p => p.x));
            Assert.True(Spread(points, p => p.y) > Spread(single, p => p.y));
        }

        static float Spread(Vector3[] points, Func<Vector3, float> axis)
        {
            // The bounds start inverted so the first point sets both. On an empty array the result
            // is negative infinity.
            float min = float.MaxValue, max = float.MinValue;
            foreach (Vector3 p in points)
            {
                min = Math.Min(min, axis(p));
                max = Math.Max(max, axis(p));
            }
            return max - min;
        }

        [Fact]
        public void UiIsPlacedLeftOfTheTargetByHalfOfBothWidths()
        {
            RectTransform target = (RectTransform)new GameObject("Target", typeof(RectTransform)).transform;
            target.position = new Vector3(500, 300, 0);
            target.sizeDelta = new Vector2(100, 50);
            GameObject uiToMove = new GameObject("Tooltip", typeof(RectTransform));
            ((RectTransform)uiToMove.transform).sizeDelta = new Vector2(60, 20);
            Test3Dto2D test = new GameObject("Test3Dto2D").AddComponent<Test3Dto2D>();
            test.objTarget = target;
            test.uiToMove = uiToMove;

            test.UpdateUIMove();

            // The target is at x 500 with width 100 and the UI is 60 wide, so 500 - (100 + 60) / 2
            // = 420, with y unchanged at 300.
            Assert.Equal(420f, uiToMove.transform.position.x, 3);
            Assert.Equal(300f, uiToMove.transform.position.y, 3);
        }

        [Fact]
        public void ResourceProbeLogsWhenThePlaceholderLoads()
        {
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new GameObject("Probe", typeof(TestBehaviour));
                EngineLoop.Run(1);
            }
            finally
            {
                // The console is restored in finally, so a failing frame cannot leave output
                // captured for later tests.
                Console.SetOut(oldOut);
            }

            Assert.Contains("object not null", output.ToString());
        }

        [Fact]
        public void RotateTurnsByAnglePerSecond()
        {
            Rotate rotate = new GameObject("Spinner").AddComponent<Rotate>();
            rotate.axis = Vector3.up;
            rotate.angle = 90f;

            // Thirty steps of 1/60 second make half a second, so 90 degrees per second should turn
            // 45 degrees about y and none about x.
            EngineLoop.Run(30, 1f / 60f);

            Assert.Equal(45f, rotate.transform.eulerAngles.y, 1);
            Assert.Equal(0f, rotate.transform.eulerAngles.x, 1);
        }

        [Fact]
        public void HexPointsInRadiusGrowByRingsAndStopAtTheGrid()
        {
            HexGrid grid = new HexGrid(20, 20, 15f, true, 20f);

            // Radius 0 is just the centre when it is included and nothing otherwise. Radius 1 adds
            // a ring of 6 for 7 points, and radius 2 adds a ring of 12 for 19.
            Assert.Single(grid.GetHexPointInRadius(new HexPoint(10, 10), 0, true));
            Assert.Empty(grid.GetHexPointInRadius(new HexPoint(10, 10), 0, false));
            Assert.Equal(7, grid.GetHexPointInRadius(new HexPoint(10, 10), 1, true).Count);
            List<HexPoint> ring2 = grid.GetHexPointInRadius(new HexPoint(10, 10), 2, true);
            Assert.Equal(19, ring2.Count);
            Assert.All(ring2, p => Assert.True(p.DistanceTo(new HexPoint(10, 10)) <= 2));
            // A corner tile has only part of its rings on the grid.
            Assert.Equal(2, grid.GetHexPointInRadius(new HexPoint(0, 0), 1, false).Count);
            // (20,5) lies past the last column of a 20-wide grid, so nothing is returned even with
            // the centre included.
            Assert.Empty(grid.GetHexPointInRadius(new HexPoint(20, 5), 1, true));
        }

        [Fact]
        public void HexDataOutsideTheGridIsNull()
        {
            // In a 4 by 3 grid, valid points run from (0,0) to (3,2). One step past either edge,
            // or a negative coordinate, gives null.
            HexGrid grid = new HexGrid(4, 3, 15f, true, 20f);

            Assert.NotNull(grid.GetHexData(new HexPoint(3, 2)));
            Assert.Null(grid.GetHexData(new HexPoint(4, 2)));
            Assert.Null(grid.GetHexData(new HexPoint(3, 3)));
            Assert.Null(grid.GetHexData(new HexPoint(-1, 0)));
        }
    }
}
