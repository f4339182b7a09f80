/*
 * Builds the ground mesh for one island's hex map from the biome centers. Alongside it, it fills
 * the scene with coast, mountain, forest and jungle objects, batched into merged "All..." group
 * objects under parent. Each pass walks the centers row by row, records a HexData per tile in
 * ptHexes and lstHexes, and appends flat hexes and hills to shared vertex, uv, color and triangle
 * lists. The other features are instantiated as separate pieces, and a group is merged whenever
 * its vertex budget fills. A pass whose ground geometry is too large is torn down, the map may
 * shrink, Generate is called with fresh seeds and the walk repeats. Once a pass fits, the lists
 * become one Mesh, leftover pieces are merged, mountains may be welded, PlaceResources runs and
 * the ground mesh is returned.
 */
using System.Collections.Generic;

using UnityEngine;


namespace DalreLor.Shared.Hex {
    public partial class HexMap {
        /// <summary>
        /// Returns only the ground mesh; every other object it makes is left as a child of parent.
        /// The island is set on each HexData, and centers, ptHexes, lstHexes, _mapSize, _random and
        /// _randomMountain are read or changed along the way.
        /// </summary>
        public Mesh GenerateMap(HexIsland island) {
            // These per-vertex lists are filled side by side by flat tiles and by
            // GenerateMountainHill. A vertex added without its matching uv, second uv and color
            // would leave the arrays out of step with the vertex list when they are assigned to
            // the mesh.
            List<Vector3> vertices = new List<Vector3>();
            // Stays empty through every pass and is filled only once a pass is accepted, with one
            // entry per final vertex.
            List<Vector3> normals = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uvs2 = new List<Vector2>();
            List<Color> colors = new List<Color>();
            // Counts oversized passes at the current map size; it is set back to zero each time
            // the size steps down.
            int iterationCount = 0;
            // Assumes the biome grid is square: with 400 centers the loops walk 20 rows of 20; any
            // centers past gridSize squared are never read.
            int gridSize = (int)Mathf.Sqrt(centers.Count);
            // UV corners of one hexagon in the tile atlas: the hex fills a half-width by
            // half-height region, centered at (0.25, 0.25).
            Vector2 uvTop = new Vector2(0.25f, 0.5f);
            Vector2 uvTopRight = new Vector2(0.5f, 0.375f);
            Vector2 uvBottomRight = new Vector2(0.5f, 0.125f);
            Vector2 uvBottom = new Vector2(0.25f, 0f);
            Vector2 uvBottomLeft = new Vector2(0f, 0.125f);
            Vector2 uvTopLeft = new Vector2(0f, 0.375f);
            Vector2 uvCenter = new Vector2(0.25f, 0.25f);
            // The coast group is the current merge target. It is replaced each time it fills, so
            // filled groups remain in the scene as separate children of parent holding their
            // merged meshes, unless the whole pass is later discarded.
            GameObject coastGroup = new GameObject("AllCoast", new System.Type[2]
            {
                typeof(MeshRenderer),
                typeof(MeshFilter)
            });
            coastGroup.transform.parent = parent.transform;
            MeshRenderer coastRenderer = coastGroup.GetComponent<MeshRenderer>();
            MeshFilter coastFilter = coastGroup.GetComponent<MeshFilter>();
            // Coast groups get their material from the coast prefab up front, unlike forest,
            // jungle and mountain groups, which copy it from their first part at merge time.
            coastRenderer.sharedMaterial = world.coast.GetComponent<MeshRenderer>().sharedMaterial;
            // Shadows are off for every coast group, including each replacement group made when
            // one fills.
            coastRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            coastRenderer.receiveShadows = false;
            List<GameObject> coastParts = new List<GameObject>();
            int vertexCount = world.coast.GetComponent<MeshFilter>().sharedMesh.vertexCount;
            // Coast pieces all share one mesh, so the part count bounds a merged coast group below
            // 64000 vertices; a piece of 500 vertices allows 128 parts per group.
            int maxCoastParts = 64000 / vertexCount;
            // No material is set yet; forestRenderer receives one only when the group is merged.
            GameObject forestGroup = new GameObject("AllForest", new System.Type[2]
            {
                typeof(MeshRenderer),
                typeof(MeshFilter)
            });
            forestGroup.transform.parent = parent.transform;
            MeshRenderer forestRenderer = forestGroup.GetComponent<MeshRenderer>();
            MeshFilter forestFilter = forestGroup.GetComponent<MeshFilter>();
            List<GameObject> forestParts = new List<GameObject>();
            // Running vertex total of forests waiting in the current group. It doubles as the
            // start offset recorded on each forest tile: after forests of 900 and 1200 vertices,
            // the next one starts at 2100.
            int forestVertexCount = 0;
            GameObject jungleGroup = new GameObject("AllJungle", new System.Type[2]
            {
                typeof(MeshRenderer),
                typeof(MeshFilter)
            });
            jungleGroup.transform.parent = parent.transform;
            MeshRenderer jungleRenderer = jungleGroup.GetComponent<MeshRenderer>();
            MeshFilter jungleFilter = jungleGroup.GetComponent<MeshFilter>();
            List<GameObject> jungleParts = new List<GameObject>();
            int jungleVertexCount = 0;
            // Only this one mountain group exists for the whole call, because mountains never open
            // a new group.
            GameObject mountainGroup = new GameObject("AllMountain", new System.Type[2]
            {
                typeof(MeshRenderer),
                typeof(MeshFilter)
            });
            mountainGroup.transform.parent = parent.transform;
            MeshRenderer mountainRenderer = mountainGroup.GetComponent<MeshRenderer>();
            MeshFilter mountainFilter = mountainGroup.GetComponent<MeshFilter>();
            List<GameObject> mountainParts = new List<GameObject>();
            // Sum of vertices in mountains queued for merging; its value before each mountain is
            // stored on that mountain's center.
            int mountainVertexCount = 0;

            // Called once, before the first pass; the retry passes below do not call it again.
            GetCoasts();
            // Declared outside the loops and overwritten for each tile, so within the loop body it
            // always refers to the tile being processed.
            HexData hexData = null;
            // Allocated once for the whole call and indexed by column then row; lstHexes holds the
            // same tiles in visiting order.
            ptHexes = new HexData[width, height];
            lstHexes = new List<HexData>();
            // Each pass rebuilds every tile from the current centers; a pass whose ground mesh
            // reaches 64000 vertices is discarded and the map is generated again.
            while (true) {
                // Advances once per tile in both branches, so it equals i * gridSize + j. With
                // gridSize 20, row 2, column 3 reads center 43.
                int centerIndex = 0;
                // Ground vertex indices are shared between flat tiles and hills, so this counter
                // must keep rising across both within a pass and start at -1 so the first vertex
                // is 0.
                int lastVertex = -1;
                iterationCount++;
                // The outer loop walks rows i and the inner loop walks columns j; both HexData and
                // the world position use j as the column and i as the row.
                for (int i = 0; i < gridSize; i++) {
                    for (int j = 0; j < gridSize; j++) {
                        // Centers are read in row-major order, the same order in which the tiles
                        // are laid out.
                        DalreLor.Shared.Hex.Generator.Center center = centers[centerIndex];
                        DalreLor.Shared.Hex.Generator.BiomeEnum biomeEnum = center.biome;
                        // The HexData takes the generator biome as given; only ocean centers are
                        // overridden just below.
                        hexData = new HexData(j, i, this, HexTypeEnum.SevenVertices, biomeEnum);
                        hexData.island = island;
                        // The sea is drawn as lake tiles (see Generate) but stays Ocean in the world.
                        if (center.ocean)
                            hexData.biome = DalreLor.Shared.Hex.Generator.BiomeEnum.Ocean;
                        lstHexes.Add(hexData);
                        ptHexes[j, i] = hexData;
                        // Odd rows shift right by half a tile width so the hexes interlock; rows
                        // advance by 1.5 tile sizes, the vertical pitch of pointy-top hexes. Row
                        // 1, column 0 sits at x = _tile_w + _tile_w_med.
                        Vector3 position = new Vector3(j * _tile_w + i % 2 * _tile_w_med + _tile_w_med, 0f, i * _tile_s * 1.5f + _tile_s);
                        // Lake tiles add no ground geometry; they only place a coast piece on each
                        // side marked as coast.
                        if (biomeEnum == DalreLor.Shared.Hex.Generator.BiomeEnum.Lake || biomeEnum == DalreLor.Shared.Hex.Generator.BiomeEnum.ThemeLake) {
                            // In debug mode lake tiles get no coast pieces at all, though the
                            // center index still advances.
                            if (!world.isDebug) {
                                for (int k = 0; k < 6; k++) {
                                    // Same center as the one read above. Side k is one of the six
                                    // hex edges, in the order handled by the switch below.
                                    if (centers[centerIndex].isCoast[k]) {
                                        // When the current coast group is full, its parts are
                                        // merged into it, the parts destroyed, and a fresh group
                                        // started that receives this piece.
                                        GameObject coast = Object.Instantiate(world.coast, position, new Quaternion(0f, 0f, 0f, 0f));
                                        // The new piece is queued before the switch gives it its
                                        // pose. Queued parts are only combined on a later overflow
                                        // or after the loop, by which time that pose is set.
                                        if (coastParts.Count < maxCoastParts) {
                                            coastParts.Add(coast);
                                        }
                                        else {
                                            // Merging uses each part's world matrix, so the
                                            // combined mesh is in world space. It lines up because
                                            // the group object was created at the origin, and
                                            // assigning its parent keeps its world pose.
                                            CombineInstance[] combine = new CombineInstance[coastParts.Count];
                                            for (int index = 0; index < coastParts.Count; index++) {
                                                MeshFilter partFilter = coastParts[index].GetComponent<MeshFilter>();
                                                combine[index].mesh = partFilter.sharedMesh;
                                                combine[index].transform = partFilter.transform.localToWorldMatrix;
                                                // Parts are hidden before the merged mesh is shown
                                                // and destroyed right after, so the pieces and the
                                                // merged mesh are not shown together.
                                                partFilter.gameObject.SetActive(value: false);
                                            }
                                            // Reading mesh after assigning a new Mesh gives
                                            // CombineMeshes the filter's own instance to fill,
                                            // separate from any shared mesh.
                                            coastFilter.mesh = new Mesh();
                                            coastFilter.mesh.CombineMeshes(combine);
                                            coastFilter.gameObject.SetActive(value: true);
                                            for (int index = 0; index < coastParts.Count; index++) {
                                                // DestroyImmediate removes the merged parts at once
                                                // rather than at the end of the frame.
                                                Object.DestroyImmediate(coastParts[index]);
                                            }
                                            coastParts.Clear();
                                            // The group variables now point at the fresh group, so
                                            // later pieces and the final merge after the loop
                                            // target it. The filled group keeps its merged mesh.
                                            coastGroup = new GameObject("AllCoast", new System.Type[2]
                                            {
                                                typeof(MeshRenderer),
                                                typeof(MeshFilter)
                                            });
                                            // The replacement group is set up the same way as the
                                            // first one, so all coast groups share their parent,
                                            // material and shadow settings.
                                            coastGroup.transform.parent = parent.transform;
                                            coastRenderer = coastGroup.GetComponent<MeshRenderer>();
                                            coastFilter = coastGroup.GetComponent<MeshFilter>();
                                            coastRenderer.sharedMaterial = world.coast.GetComponent<MeshRenderer>().sharedMaterial;
                                            coastRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                                            coastRenderer.receiveShadows = false;
                                            // The piece that triggered the merge is not part of
                                            // the merged mesh; it opens the new group so it is not
                                            // lost.
                                            coastParts.Add(coast);
                                        }
                                        // Side k is placed on the hex edge midpoint and turned 30
                                        // + 60 * k degrees so the piece faces outward along that
                                        // edge.
                                        switch (k) {
                                            // Assigning parent keeps the piece's world position,
                                            // and the parent's local position is then added on
                                            // top. Mountains, forests and jungles apply the same
                                            // two steps, so all pieces carry the same offset
                                            // relative to the tile grid. Each side sits 0.4 below
                                            // the ground plane.
                                            case 0:
                                                coast.transform.parent = parent.transform;
                                                coast.transform.position += parent.transform.localPosition + new Vector3(_tile_w_med * 0.5f, -0.4f, _tile_s * 0.75f);
                                                coast.transform.Rotate(0f, 30f, 0f);
                                                break;
                                            case 1:
                                                coast.transform.parent = parent.transform;
                                                // Side 1 is the right-hand edge, level with the
                                                // center in z; case 4 is its mirror on the left.
                                                coast.transform.position += parent.transform.localPosition + new Vector3(_tile_w_med, -0.4f, 0f);
                                                coast.transform.Rotate(0f, 90f, 0f);
                                                break;
                                            case 2:
                                                coast.transform.parent = parent.transform;
                                                coast.transform.position += parent.transform.localPosition + new Vector3(_tile_w_med * 0.5f, -0.4f, (0f - _tile_s) * 0.75f);
                                                coast.transform.Rotate(0f, 150f, 0f);
                                                break;
                                            case 3:
                                                coast.transform.parent = parent.transform;
                                                coast.transform.position += parent.transform.localPosition + new Vector3((0f - _tile_w_med) * 0.5f, -0.4f, (0f - _tile_s) * 0.75f);
                                                coast.transform.Rotate(0f, 210f, 0f);
                                                break;
                                            case 4:
                                                coast.transform.parent = parent.transform;
                                                coast.transform.position += parent.transform.localPosition + new Vector3(0f - _tile_w_med, -0.4f, 0f);
                                                coast.transform.Rotate(0f, 270f, 0f);
                                                break;
                                            case 5:
                                                coast.transform.parent = parent.transform;
                                                coast.transform.position += parent.transform.localPosition + new Vector3((0f - _tile_w_med) * 0.5f, -0.4f, _tile_s * 0.75f);
                                                coast.transform.Rotate(0f, 330f, 0f);
                                                break;
                                        }
                                    }
                                }
                            }
                            // Lake tiles end here. Nothing is added to the ground lists, so
                            // lastVertex, the uv and color lists and the triangles are unchanged.
                            centerIndex++;
                        }
                        else {
                            // Drawn for every non-lake tile, not only mountains and hills, so the
                            // random sequence, and with it every mountain shape, depends on the
                            // whole biome layout.
                            float rotation = _randomMountain.NextFloatRange(0f, 360f);
                            // A mountain tile adds no vertices to the ground mesh; its surface is
                            // entirely the mountain piece.
                            if (biomeEnum == DalreLor.Shared.Hex.Generator.BiomeEnum.Mountain) {
                                // Moves the origin from the hex center to its minimum x and z
                                // corner; forests and jungles use the same shift.
                                Vector3 mountainPosition = new Vector3(position.x - _tile_w_med, position.y, position.z - _tile_s);
                                GameObject mountain = null;
                                // The bump-mapped prefab is chosen by the same flag that later
                                // gives the ground mesh tangents and recomputed normals.
                                if (world.worldParam.bumpMapping) {
                                    mountain = Object.Instantiate(world.mountainBumpObject, mountainPosition, new Quaternion(0f, 0f, 0f, 0f));
                                }
                                else {
                                    mountain = Object.Instantiate(world.mountainObject, mountainPosition, new Quaternion(0f, 0f, 0f, 0f));
                                }
                                MeshFilter mountainMeshFilter = mountain.GetComponent<MeshFilter>();
                                // The mountain mesh is built per tile from its center and the
                                // random rotation. It replaces the prefab's mesh on this
                                // instance's filter only.
                                Mesh mountainMesh = GenerateMountain(position.y, world.tessellationLevel, world.mountainHeight, center, rotation);
                                mountainMeshFilter.sharedMesh = mountainMesh;
                                // As with coast pieces, parenting keeps the world position, and
                                // the parent's local position is then added to it.
                                mountain.transform.parent = parent.transform;
                                mountain.transform.position += parent.transform.localPosition;
                                // For mountains vertexIndex is an offset into the merged mountain
                                // mesh, while for flat tiles it is an index into the ground mesh;
                                // the two are different spaces.
                                center.vertexIndex = mountainVertexCount;
                                // A mountain that would push the merged mesh to 64000 vertices is
                                // kept in the scene but never merged or destroyed, and mountains
                                // do not start a new group.
                                if (mountainVertexCount + mountainMesh.vertexCount < 64000) {
                                    // The offset stored on the center is the total before this
                                    // mountain. A first mountain of 300 vertices starts at 0, and
                                    // the next one at 300.
                                    mountainVertexCount += mountainMesh.vertexCount;
                                    // Queued mountains are merged only after the loop, since the
                                    // mountain group never rolls over to a new one.
                                    mountainParts.Add(mountain);
                                }
                                else {
                                    UnityEngine.Debug.Log("Mountains with more than 64000 vertices");
                                }
                            }
                            else if (biomeEnum == DalreLor.Shared.Hex.Generator.BiomeEnum.Hill) {
                                // lastVertex goes by ref and the lists are shared, so hill
                                // vertices join the ground mesh and the next flat tile numbers its
                                // vertices after them.
                                GenerateMountainHill(ref lastVertex, vertices, uvs, triangles, uvs2, colors, position, world.tessellationLevel, world.hillHeight, center, rotation);
                            }
                            else {
                                // Flat tiles use seven vertices: six corners clockwise from the
                                // top, then the center, matching the slots in hexData.vertices and
                                // the order of the uvs entries.
                                Vector3 top = new Vector3(position.x, 0f, position.z + _tile_s);
                                uvs.Add(uvTop);
                                vertices.Add(top);
                                lastVertex++;
                                int indexTop = lastVertex;
                                // hexData.vertices takes positions only; the indices into the
                                // ground mesh live in the local index variables used for the
                                // triangles below.
                                hexData.vertices[0] = new HexVertex(top, hexData);
                                // The top vertex is the tile's first, so the center records where
                                // the tile's seven ground vertices begin.
                                center.vertexIndex = indexTop;
                                // Right-hand corners sit _tile_w_med out from the center and
                                // _tile_s_med above or below it. A center at x 10 with _tile_w_med
                                // 1 puts the right corners at x 11 and the left ones at x 9.
                                Vector3 topRight = new Vector3(position.x + _tile_w_med, 0f, position.z + _tile_s_med);
                                uvs.Add(uvTopRight);
                                vertices.Add(topRight);
                                lastVertex++;
                                int indexTopRight = lastVertex;
                                hexData.vertices[1] = new HexVertex(topRight, hexData);
                                // Later corners copy x or z from earlier ones, so opposite corners
                                // stay aligned and the hex is symmetric about its center.
                                Vector3 bottomRight = new Vector3(topRight.x, 0f, position.z - _tile_s_med);
                                uvs.Add(uvBottomRight);
                                vertices.Add(bottomRight);
                                lastVertex++;
                                int indexBottomRight = lastVertex;
                                hexData.vertices[2] = new HexVertex(bottomRight, hexData);
                                Vector3 bottom = new Vector3(position.x, 0f, position.z - _tile_s);
                                uvs.Add(uvBottom);
                                vertices.Add(bottom);
                                lastVertex++;
                                int indexBottom = lastVertex;
                                hexData.vertices[3] = new HexVertex(bottom, hexData);
                                Vector3 bottomLeft = new Vector3(position.x - _tile_w_med, 0f, bottomRight.z);
                                uvs.Add(uvBottomLeft);
                                vertices.Add(bottomLeft);
                                lastVertex++;
                                int indexBottomLeft = lastVertex;
                                hexData.vertices[4] = new HexVertex(bottomLeft, hexData);
                                Vector3 topLeft = new Vector3(bottomLeft.x, 0f, topRight.z);
                                uvs.Add(uvTopLeft);
                                vertices.Add(topLeft);
                                lastVertex++;
                                int indexTopLeft = lastVertex;
                                hexData.vertices[5] = new HexVertex(topLeft, hexData);
                                // The center vertex is added last, so its index is always the top
                                // vertex's index plus six.
                                Vector3 middle = position;
                                uvs.Add(uvCenter);
                                vertices.Add(middle);
                                lastVertex++;
                                int indexMiddle = lastVertex;
                                hexData.vertices[6] = new HexVertex(middle, hexData);
                                // Six triangles fan from the center, one per edge, wound clockwise
                                // as seen from above so they face upward.
                                triangles.Add(indexTop);
                                triangles.Add(indexTopRight);
                                triangles.Add(indexMiddle);
                                triangles.Add(indexTopRight);
                                triangles.Add(indexBottomRight);
                                triangles.Add(indexMiddle);
                                triangles.Add(indexBottomRight);
                                triangles.Add(indexBottom);
                                triangles.Add(indexMiddle);
                                triangles.Add(indexBottom);
                                triangles.Add(indexBottomLeft);
                                triangles.Add(indexMiddle);
                                triangles.Add(indexBottomLeft);
                                triangles.Add(indexTopLeft);
                                triangles.Add(indexMiddle);
                                triangles.Add(indexTopLeft);
                                triangles.Add(indexTop);
                                triangles.Add(indexMiddle);
                                // uvs2 and colors must gain exactly one entry per vertex added
                                // here, so each center is expected to supply seven of each;
                                // otherwise the arrays no longer match the vertex list.
                                uvs2.AddRange(centers[centerIndex].uvs);
                                colors.AddRange(centers[centerIndex].colors);
                            }
                            // Forests and jungles are placed on top of the ground tile, so a tile
                            // of these biomes also gets the flat hex above.
                            if (centers[centerIndex].biome == DalreLor.Shared.Hex.Generator.BiomeEnum.Forest) {
                                // Debug mode skips the forest object, but the tile still has the
                                // flat ground hex built above.
                                if (!world.isDebug) {
                                    Vector3 forestPosition = new Vector3(position.x - _tile_w_med, position.y, position.z - _tile_s);
                                    // Forest prefabs are instanced at the tile's corner and then
                                    // configured through their TreeCreator with the world's forest
                                    // data.
                                    GameObject forest = Object.Instantiate(world.forestObject, forestPosition, new Quaternion(0f, 0f, 0f, 0f));
                                    DalreLor.Shared.Hex.Generator.TreeCreator forestCreator = forest.GetComponent<DalreLor.Shared.Hex.Generator.TreeCreator>();
                                    forestCreator.forests = world.forests;
                                    forestCreator.rects = world.forestRects;
                                    forestCreator.forestTexture = world.forestTexture;
                                    forestCreator.transform.parent = parent.transform;
                                    forestCreator.transform.position += parent.transform.localPosition;
                                    // The creator is given a local area from 0 to _tile_w across
                                    // and 0 to _tile_height deep, measured from the corner origin
                                    // chosen above.
                                    forestCreator.minX = 0f;
                                    forestCreator.minZ = 0f;
                                    forestCreator.maxX = _tile_w;
                                    forestCreator.maxZ = _tile_height;
                                    forestCreator.nbTrees = world.worldParam.nbTrees;
                                    forestCreator.nbBillBoards = world.worldParam.nbBillBoards;
                                    // The return value is used as the number of vertices this
                                    // forest adds. It drives both the group budget and the range
                                    // stored on the tile.
                                    int forestVertices = forestCreator.CreateMixedForest();
                                    // A forest that fits keeps its vertex range inside the current
                                    // group so the tile can later find its trees in the merged
                                    // mesh.
                                    if (forestVertexCount + forestVertices < 64000) {
                                        // The tile keeps a reference to the current group, not to
                                        // its own forest object, which is destroyed when the group
                                        // is merged.
                                        hexData.forestjungleObject = forestGroup;
                                        hexData.forestjungleStartVertex = forestVertexCount;
                                        hexData.forestjungleNbVertices = forestVertices;
                                        forestVertexCount += forestVertices;
                                        forestParts.Add(forest);
                                    }
                                    else {
                                        // Only forests queued before this one are merged; the
                                        // overflowing forest is left out and carried into the next
                                        // group.
                                        CombineInstance[] forestCombine = new CombineInstance[forestParts.Count];
                                        for (int index = 0; index < forestParts.Count; index++) {
                                            MeshFilter partFilter = forestParts[index].GetComponent<MeshFilter>();
                                            forestCombine[index].mesh = partFilter.sharedMesh;
                                            forestCombine[index].transform = partFilter.transform.localToWorldMatrix;
                                            partFilter.gameObject.SetActive(value: false);
                                        }
                                        forestFilter.mesh = new Mesh();
                                        forestFilter.mesh.CombineMeshes(forestCombine);
                                        forestFilter.gameObject.SetActive(value: true);
                                        // The group takes its material from the first part, so all
                                        // forest pieces are expected to share one material.
                                        forestRenderer.sharedMaterial = forestParts[0].GetComponent<MeshRenderer>().sharedMaterial;
                                        for (int index = 0; index < forestParts.Count; index++) {
                                            // The filled group stays in the scene with its merged
                                            // mesh, and tiles recorded earlier still point at it
                                            // with their ranges.
                                            Object.DestroyImmediate(forestParts[index]);
                                        }
                                        forestParts.Clear();
                                        // The forest that overflowed becomes the first part of the
                                        // new group, so its range restarts at zero there.
                                        forestParts.Add(forest);
                                        forestVertexCount = forestVertices;
                                        forestGroup = new GameObject("AllForest", new System.Type[2]
                                        {
                                            typeof(MeshRenderer),
                                            typeof(MeshFilter)
                                        });
                                        forestGroup.transform.parent = parent.transform;
                                        forestRenderer = forestGroup.GetComponent<MeshRenderer>();
                                        forestFilter = forestGroup.GetComponent<MeshFilter>();
                                        // The range set here points into the new group, which at
                                        // this moment holds only this forest: it starts at vertex
                                        // 0.
                                        hexData.forestjungleObject = forestGroup;
                                        hexData.forestjungleStartVertex = 0;
                                        hexData.forestjungleNbVertices = forestVertices;
                                    }
                                }
                            }
                            else if (centers[centerIndex].biome == DalreLor.Shared.Hex.Generator.BiomeEnum.Jungle && !world.isDebug) {
                                Vector3 junglePosition = new Vector3(position.x - _tile_w_med, position.y, position.z - _tile_s);
                                GameObject jungle = Object.Instantiate(world.jungleObject, junglePosition, new Quaternion(0f, 0f, 0f, 0f));
                                DalreLor.Shared.Hex.Generator.TreeCreator jungleCreator = jungle.GetComponent<DalreLor.Shared.Hex.Generator.TreeCreator>();
                                jungleCreator.transform.parent = parent.transform;
                                jungleCreator.transform.position += parent.transform.localPosition;
                                jungleCreator.forests = world.jungles;
                                jungleCreator.rects = world.jungleRects;
                                jungleCreator.forestTexture = world.jungleTexture;
                                jungleCreator.minX = 0f;
                                jungleCreator.minZ = 0f;
                                jungleCreator.maxX = _tile_w;
                                jungleCreator.maxZ = _tile_height;
                                jungleCreator.nbTrees = world.worldParam.nbTrees;
                                jungleCreator.nbBillBoards = world.worldParam.nbBillBoards;
                                // As for forests, the returned count sets both the budget and the
                                // vertex range stored on the tile.
                                int jungleVertices = jungleCreator.CreateMixedForest();
                                // The same 64000 budget applies as for forests, but counted
                                // separately in jungleVertexCount.
                                if (jungleVertexCount + jungleVertices < 64000) {
                                    hexData.forestjungleObject = jungleGroup;
                                    hexData.forestjungleStartVertex = jungleVertexCount;
                                    hexData.forestjungleNbVertices = jungleVertices;
                                    jungleVertexCount += jungleVertices;
                                    jungleParts.Add(jungle);
                                }
                                else {
                                    // Merges the jungles queued before this one into the group
                                    // that earlier jungle tiles point to.
                                    CombineInstance[] jungleCombine = new CombineInstance[jungleParts.Count];
                                    for (int index = 0; index < jungleParts.Count; index++) {
                                        MeshFilter partFilter = jungleParts[index].GetComponent<MeshFilter>();
                                        jungleCombine[index].mesh = partFilter.sharedMesh;
                                        jungleCombine[index].transform = partFilter.transform.localToWorldMatrix;
                                        partFilter.gameObject.SetActive(value: false);
                                    }
                                    jungleFilter.mesh = new Mesh();
                                    jungleFilter.mesh.CombineMeshes(jungleCombine);
                                    jungleFilter.gameObject.SetActive(value: true);
                                    // The material comes from the first queued jungle, so the
                                    // merged group is drawn with that one material.
                                    jungleRenderer.sharedMaterial = jungleParts[0].GetComponent<MeshRenderer>().sharedMaterial;
                                    for (int index = 0; index < jungleParts.Count; index++) {
                                        Object.DestroyImmediate(jungleParts[index]);
                                    }
                                    jungleParts.Clear();
                                    jungleParts.Add(jungle);
                                    jungleVertexCount = jungleVertices;
                                    jungleGroup = new GameObject("AllJungle", new System.Type[2]
                                    {
                                        typeof(MeshRenderer),
                                        typeof(MeshFilter)
                                    });
                                    jungleGroup.transform.parent = parent.transform;
                                    jungleRenderer = jungleGroup.GetComponent<MeshRenderer>();
                                    jungleFilter = jungleGroup.GetComponent<MeshFilter>();
                                    // As for forests, the overflowing jungle opens the new group
                                    // and its range starts at zero.
                                    hexData.forestjungleObject = jungleGroup;
                                    hexData.forestjungleStartVertex = 0;
                                    hexData.forestjungleNbVertices = jungleVertices;
                                }
                            }
                            // Reached once per non-lake tile, after the ground step and the
                            // optional forest or jungle step.
                            centerIndex++;
                        }
                    }
                }
                // 64000 keeps the ground mesh under the 65535 vertices that a 16-bit index buffer
                // can address.
                if (vertices.Count < 64000) {
                    // Leaving here keeps the geometry of this pass, in which every center up to
                    // gridSize squared was visited once.
                    break;
                }
                UnityEngine.Debug.Log("Too big");
                // After three oversized passes at one size the map size drops one step and the
                // count restarts; at size zero the loop exits and keeps the oversized result.
                if (iterationCount == 3) {
                    // The size is stepped through its integer values: a size of 3 becomes 2. If
                    // the step would reach 0, the loop exits and the oversized pass is kept.
                    int size = (int)_mapSize;
                    size--;
                    if (size == 0) {
                        break;
                    }
                    _mapSize = (HexMapSizeEnum)size;
                    // Resetting the count gives the smaller size three passes of its own before it
                    // is reduced again.
                    iterationCount = 0;
                }
                // Everything built in the discarded pass is reset, so the next pass starts from
                // empty lists, empty queues and zero vertex counts.
                vertices.Clear();
                triangles.Clear();
                uvs.Clear();
                uvs2.Clear();
                colors.Clear();
                lstHexes.Clear();
                // Pending parts are destroyed with the pass, since the parent scan below only
                // removes objects named after the groups.
                foreach (List<GameObject> parts in new List<GameObject>[] { coastParts, jungleParts, forestParts, mountainParts }) {
                    // Pieces still waiting in any queue were never merged, so they are destroyed
                    // here with the rest of the pass.
                    foreach (GameObject part in parts) {
                        Object.DestroyImmediate(part);
                    }
                }
                coastParts.Clear();
                jungleParts.Clear();
                forestParts.Clear();
                mountainParts.Clear();
                forestVertexCount = 0;
                jungleVertexCount = 0;
                mountainVertexCount = 0;
                // The current groups remain as objects but lose their merged meshes, so they start
                // the next pass empty.
                jungleFilter.mesh = null;
                coastFilter.mesh = null;
                mountainFilter.mesh = null;
                forestFilter.mesh = null;
                // Removes groups merged earlier in this pass while keeping the current ones; the
                // index steps back because destroying a child shifts the following children down.
                for (int childIndex = 0; childIndex < parent.transform.childCount; childIndex++) {
                    // Matching is by name, so any child of parent whose name contains one of the
                    // four group names is removed unless it is a current group.
                    GameObject child = parent.transform.GetChild(childIndex).gameObject;
                    if (child.name.Contains("AllCoast") || child.name.Contains("AllJungle") || child.name.Contains("AllForest") || child.name.Contains("AllMountain")) {
                        if (child != coastGroup &&
                            child != forestGroup &&
                            child != jungleGroup &&
                            child != mountainGroup) {
                            Object.DestroyImmediate(child);
                            childIndex--;
                        }
                    }
                }
                // New seeds give new centers for the next pass, whose hexes replace the discarded
                // ones.
                Generate(_random.NextInt(), _random.NextInt());
            }

            // Every ground normal points straight up; with bump mapping they are recomputed from
            // the triangles after the tangents are built.
            for (int i = 0; i < vertices.Count; i++) {
                normals.Add(Vector3.up);
            }
            // Vertices are assigned before triangles so that every triangle index refers to an
            // existing vertex when the index list is set.
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.normals = normals.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv2 = uvs2.ToArray();
            mesh.colors = colors.ToArray();
            if (world.worldParam.bumpMapping) {
                CreateTangents(mesh);
                mesh.RecalculateNormals();
            }
            // Pending parts of each kind are merged into the current group once all tiles are
            // placed, since a group is otherwise only merged when it fills.
            if (coastParts.Count > 0) {
                // Leftover coast pieces go into the current group with the same steps used when a
                // group fills.
                CombineInstance[] coastCombine = new CombineInstance[coastParts.Count];
                for (int index = 0; index < coastParts.Count; index++) {
                    MeshFilter partFilter = coastParts[index].GetComponent<MeshFilter>();
                    coastCombine[index].mesh = partFilter.sharedMesh;
                    coastCombine[index].transform = partFilter.transform.localToWorldMatrix;
                    partFilter.gameObject.SetActive(value: false);
                }
                // The group that receives this merge is the last one created, possibly the one
                // made at the start if no coast group ever filled.
                coastFilter.mesh = new Mesh();
                coastFilter.mesh.CombineMeshes(coastCombine);
                coastFilter.gameObject.SetActive(value: true);
                for (int index = 0; index < coastParts.Count; index++) {
                    Object.DestroyImmediate(coastParts[index]);
                }
                coastParts.Clear();
            }
            if (forestParts.Count > 0) {
                CombineInstance[] forestCombine = new CombineInstance[forestParts.Count];
                for (int index = 0; index < forestParts.Count; index++) {
                    MeshFilter partFilter = forestParts[index].GetComponent<MeshFilter>();
                    forestCombine[index].mesh = partFilter.sharedMesh;
                    forestCombine[index].transform = partFilter.transform.localToWorldMatrix;
                    partFilter.gameObject.SetActive(value: false);
                }
                forestFilter.mesh = new Mesh();
                forestFilter.mesh.CombineMeshes(forestCombine);
                forestFilter.gameObject.SetActive(value: true);
                // As during a rollover, forest and jungle groups take their material from their
                // first queued part.
                forestRenderer.sharedMaterial = forestParts[0].GetComponent<MeshRenderer>().sharedMaterial;
                for (int index = 0; index < forestParts.Count; index++) {
                    Object.DestroyImmediate(forestParts[index]);
                }
                forestParts.Clear();
            }
            if (jungleParts.Count > 0) {
                CombineInstance[] jungleCombine = new CombineInstance[jungleParts.Count];
                for (int index = 0; index < jungleParts.Count; index++) {
                    MeshFilter partFilter = jungleParts[index].GetComponent<MeshFilter>();
                    jungleCombine[index].mesh = partFilter.sharedMesh;
                    jungleCombine[index].transform = partFilter.transform.localToWorldMatrix;
                    partFilter.gameObject.SetActive(value: false);
                }
                jungleFilter.mesh = new Mesh();
                jungleFilter.mesh.CombineMeshes(jungleCombine);
                jungleFilter.gameObject.SetActive(value: true);
                jungleRenderer.sharedMaterial = jungleParts[0].GetComponent<MeshRenderer>().sharedMaterial;
                for (int index = 0; index < jungleParts.Count; index++) {
                    Object.DestroyImmediate(jungleParts[index]);
                }
                jungleParts.Clear();
            }
            // Since mountains never roll over to a new group, this is where all mountains of the
            // accepted pass are merged, into the single group made at the start.
            if (mountainParts.Count > 0) {
                CombineInstance[] mountainCombine = new CombineInstance[mountainParts.Count];
                for (int index = 0; index < mountainParts.Count; index++) {
                    MeshFilter partFilter = mountainParts[index].GetComponent<MeshFilter>();
                    mountainCombine[index].mesh = partFilter.sharedMesh;
                    mountainCombine[index].transform = partFilter.transform.localToWorldMatrix;
                    partFilter.gameObject.SetActive(value: false);
                }
                mountainFilter.mesh = new Mesh();
                mountainFilter.mesh.CombineMeshes(mountainCombine);
                mountainFilter.gameObject.SetActive(value: true);
                mountainRenderer.sharedMaterial = mountainParts[0].GetComponent<MeshRenderer>().sharedMaterial;
                for (int index = 0; index < mountainParts.Count; index++) {
                    Object.DestroyImmediate(mountainParts[index]);
                }
                mountainParts.Clear();
                // Welding is only done when tessellation is above 1; at level 1 the merged
                // mountain mesh is left as combined.
                if (world.tessellationLevel > 1) {
                    WeldMountains(mountainFilter.mesh);
                }
            }
            // Runs after the final pass, so lstHexes and ptHexes hold the tiles that match the
            // returned mesh and the merged groups.
            PlaceResources();
            // The returned mesh is not attached to any object here, unlike the coast, mountain,
            // forest and jungle groups, which are already under parent.
            return mesh;
        }
    }

}
