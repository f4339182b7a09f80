// The island scene: a HexWorld holding the settings and art an island reads (blank placeholders,
// as the Inspector would hold them) and one HexIsland that generates on its start.
using System;
using System.IO;
using System.Linq;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;

static class IslandScene
{
    public static int Run(string[] args)
    {
        if (args.Length != 4 && args.Length != 5)
        {
            Console.Error.WriteLine("usage: Example.exe island SEED ISLANDSEED SIZE SHAPE | island SEED ISLANDSEED TILEFILE");
            return 2;
        }
        HexIsland island = new GameObject("Island", typeof(HexIsland)).GetComponent<HexIsland>();
        island.hexWorld = World();
        island.hexSize = island.hexWorld.hexSize;
        island.seed = uint.Parse(args[1]);
        island.islandSeed = uint.Parse(args[2]);
        if (args.Length == 4)
        {
            // Custom tiles: the world hands the rows to an island whose map is made before it starts.
            island.mapTiles = File.ReadAllLines(args[3]);
            island.hexMap = new HexMap();
        }
        else
        {
            island.islandSize = (HexMapSizeEnum)Enum.Parse(typeof(HexMapSizeEnum), args[3]);
            island.islandShape = (HexMapShapeEnum)Enum.Parse(typeof(HexMapShapeEnum), args[4]);
            island.islandFactor = island.islandShape == HexMapShapeEnum.Perlin ? 0.35 : 1.07;
        }
        EngineLoop.Run(1);

        HexMap map = island.hexMap;
        Console.WriteLine(map.lstHexes.Count + " hexes: " + string.Join(", ", map.lstHexes.GroupBy(h => h.biome).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count())));
        Console.WriteLine("resources: " + string.Join(", ", map.lstHexes.Where(h => h.resourceType != ResourceTypeEnum.None).GroupBy(h => h.resourceType).OrderBy(g => g.Key)
            .Select(g => g.Key + " " + g.Count() + " on " + string.Join("/", g.Select(h => h.biome).Distinct().OrderBy(b => b)))));
        if (island.mapTiles == null)
        {
            // The island has dropped its graph; Generate makes it again from the same seeds.
            map.Generate();
            Console.WriteLine("rivers: " + map.edges.Count(e => e.river > 0) + " river sides, flow " + map.edges.Sum(e => e.river));
        }
        Console.WriteLine("coast borders: " + string.Join(", ", map.lstBorders.Select(b => b.Count + " hexes")));
        Mesh ground = island.GetComponent<MeshFilter>().sharedMesh;
        Console.WriteLine("ground mesh: " + ground.vertexCount + " vertices, " + ground.triangles.Length / 3 + " triangles");
        for (int i = 0; i < island.transform.childCount; i++)
        {
            Transform child = island.transform.GetChild(i);
            Mesh mesh = child.GetComponent<MeshFilter>().sharedMesh;
            Console.WriteLine(child.name + ": " + (mesh == null ? 0 : mesh.vertexCount) + " vertices");
        }
        return 0;
    }

    static HexWorld World()
    {
        // The world's own start (the game) is not part of this scene: its object stays inactive,
        // and holds the prefabs.
        GameObject worldObject = new GameObject("HexWorld");
        worldObject.SetActive(false);
        HexWorld world = worldObject.AddComponent<HexWorld>();
        world.worldParam = new HexWorldParam() { nbTrees = 4, nbBillBoards = 1 };
        world.hexSize = 1f;
        Art(world, worldObject);
        return world;
    }

    // The art the islands are made from, as the Inspector would hold it: placeholder prefabs under
    // holder and blank textures for the coast, the mountains and hills, the forests and jungles.
    public static void Art(HexWorld world, GameObject holder)
    {
        world.coast = Prefab(holder, "Coast");
        world.mountainObject = Prefab(holder, "Mountain");
        world.mountainHeight = new Texture2D(1, 1);
        world.hillHeight = world.mountainHeight;
        world.tessellationLevel = 2;
        world.numVerticesPerMountain = 61;
        world.forestObject = Prefab(holder, "Forest");
        world.forestObject.AddComponent<TreeCreator>().material = new Material(Shader.Find("Standard"));
        world.forests = new[] { new Texture2D(1, 1) };
        world.forestRects = new[] { new Rect(0f, 0f, 1f, 1f) };
        world.forestTexture = new Texture2D(1, 1);
        world.jungleObject = world.forestObject;
        world.jungles = world.forests;
        world.jungleRects = world.forestRects;
        world.jungleTexture = world.forestTexture;
    }

    // The smallest art that lets the code run: one triangle.
    static GameObject Prefab(GameObject holder, string name)
    {
        GameObject prefab = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
        prefab.transform.parent = holder.transform;
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
        mesh.triangles = new[] { 0, 2, 1 };
        prefab.GetComponent<MeshFilter>().sharedMesh = mesh;
        prefab.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return prefab;
    }
}
