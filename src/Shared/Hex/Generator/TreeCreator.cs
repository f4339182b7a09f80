/*
 * Builds billboard tree meshes for the attached MeshFilter and MeshRenderer, where each tree is a
 * set of vertical quads crossed at its centre and every normal points up. CreateMixedForest packs
 * the forests textures, plus an optional shadow texture, into one 2048 atlas. It then places
 * nbTrees trees in the minX..maxX by minZ..maxZ area, either on a grid or at random points that
 * the red channel of TreeMap can limit and footprint rectangles can keep apart. CreateSameForest
 * does the same with one texture over the full UV range and no map or collision checks. CreateTree
 * builds a single tree at xPos, zPos. The map pixel cache is static, so all instances share it and
 * it is refilled whenever the map differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalreLor.Shared.Hex.Generator
{
    /// <summary>
    /// Tree creator.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class TreeCreator : MonoBehaviour
    {
        /// <summary>
        /// Assigned as the renderer's shared material. CreateMixedForest also sets the atlas as its
        /// main texture, so every object using this material shows the atlas.
        /// </summary>
        public Material material;

        /// <summary>
        /// World position of the single tree built by CreateTree; the forest methods ignore it.
        /// </summary>
        public float xPos;
        public float zPos;

        /// <summary>
        /// Bounds of the area trees are placed in. CreateMixedForest divides by maxX - minX and
        /// maxZ - minZ to map positions into TreeMap, so the bounds must differ when a map is set.
        /// </summary>
        public float minX;
        public float maxX;
        public float minZ;
        public float maxZ;

        /// <summary>
        /// World size of a tree. In CreateSameForest and CreateTree the quad is width wide and
        /// height tall; in CreateMixedForest both are scaled by the chosen texture's pixel size
        /// over ratio1.
        /// </summary>
        public float width = 4;
        public float height = 4;

        /// <summary>
        /// True places trees at random points in the area; false walks a grid whose row length is
        /// the integer square root of nbTrees.
        /// </summary>
        public bool isRandom;

        /// <summary>
        /// Number of crossed planes per tree. The loops build nbBillBoards * 2 quads spaced 180 /
        /// nbBillBoards degrees apart, so quads k and k + nbBillBoards lie in the same plane with
        /// opposite winding and each plane shows from both sides. CreateMixedForest alone treats 1
        /// as a single one-sided quad along x.
        /// </summary>
        public int nbBillBoards = 1;

        /// <summary>
        /// Number of trees tried. CreateMixedForest may build fewer, because grid points off the
        /// map are skipped and a failed random search ends the loop.
        /// </summary>
        public int nbTrees = 20;

        /// <summary>
        /// When set, each random tree stores a footprint rectangle, and later centres that fall
        /// inside any stored rectangle are redrawn.
        /// </summary>
        public bool detectCollision;
        /// <summary>
        /// Number of random draws allowed per tree, used for the map test as well as for
        /// collisions. At least one draw is made; when every draw fails, CreateMixedForest stops
        /// placing trees altogether.
        /// </summary>
        public int detectCollisionRetry;
        /// <summary>
        /// Shrinks each footprint on every side. Example: tree size 2 and 0.5 give a half-extent of
        /// 1.5, so a new centre must lie more than 1.5 from an earlier one on x or on z. At or
        /// above the tree size the rectangle is empty and blocks nothing.
        /// </summary>
        public float minDistanceCollision;

        /// <summary>
        /// A red channel of zero marks pixels where no tree may stand; any other red value allows
        /// one.
        /// </summary>
        public Texture2D TreeMap; //TextureMap to create the forest. No white color can exist outside the bland forest
        /// <summary>
        /// Static, so it is shared by every TreeCreator. It holds the pixels of treeMapColorMap and
        /// is filled again when an instance has another map.
        /// </summary>
        static Color[] treeMapColor;
        /// <summary>
        /// Map whose pixels treeMapColor holds. It is compared by reference to tell when the cache
        /// must be refilled.
        /// </summary>
        static Texture2D treeMapColorMap;
        /// <summary>
        /// Footprints of trees placed in the current CreateMixedForest call; reset at its start and
        /// read by PlaceIsFree.
        /// </summary>
        List<Rect> treePositions;

        /// <summary>
        /// Map pixels per world unit along x and z, set in CreateMixedForest before any IsInsideMap
        /// test.
        /// </summary>
        float ratioXMap;
        float ratioYMap;

        /// <summary>
        /// Textures packed into the atlas. Index i here matches rects[i], which lets a chosen rect
        /// look up its source size.
        /// </summary>
        public Texture2D[] forests;
        /// <summary>
        /// Packed last, after the forests, and only when createShadow is set while the atlas is
        /// built.
        /// </summary>
        public Texture2D shadowTexture;

        /// <summary>
        /// Adds a flat quad under each tree, textured with the last atlas rect. It is cleared when
        /// the atlas is built without a shadow texture.
        /// </summary>
        public bool createShadow = false;

        /// <summary>
        /// UV rectangles of the packed textures in the 0..1 range, in the order they were packed.
        /// </summary>
        public Rect[] rects;

        /// <summary>
        /// Atlas of the packed textures. It is built only while null, so changes to forests,
        /// shadowTexture or createShadow take effect only after this is cleared.
        /// </summary>
        public Texture2D forestTexture;

        /// <summary>
        /// Texture pixels per unit of width or height. Example: a 512 px wide texture with width 4
        /// gives (512 / 256) * 4 = 8 world units.
        /// </summary>
        public float ratio1 = 256f;  //256 = 1m //1024 Amplitude //2048 amplitude * 2

        #region Mixing Functions
        /// <summary>
        /// Tests only the candidate centre point against each stored footprint, edges included; an
        /// empty list accepts any point.
        /// </summary>
        bool PlaceIsFree(float xPos, float zPos)
        {
            foreach (Rect treePos in treePositions)
            {
                if (xPos >= treePos.xMin && xPos <= treePos.xMax && zPos >= treePos.yMin && zPos <= treePos.yMax)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a world point onto the cached pixels as |(pos - min) * ratio| truncated. Example: a
        /// 512 px wide map over x 0..100 gives a ratio of 5.12, so x 50 reads column 256. GetPixels
        /// returns rows from the bottom up, hence row * width + column. This relies on
        /// CreateMixedForest having refreshed treeMapColor and the ratios for the current TreeMap.
        /// </summary>
        bool IsInsideMap(float xPos, float zPos)
        {
            int newXPos = (int)Math.Abs((xPos - minX) * ratioXMap);
            int newzPos = (int)Math.Abs((zPos - minZ) * ratioYMap);

            // A row past the top of the map counts as outside, rather than indexing beyond the
            // array.
            if (newzPos >= TreeMap.height)
                return false;

            if (treeMapColor[newzPos * TreeMap.width + newXPos].r == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Creates the mixed forest.
        /// vary random using trees in forests</summary>
        /// <returns>The mixed forest.</returns>
        public int CreateMixedForest()
        {
            // Footprints start empty on every call, so collisions are checked only among trees
            // built in this call. The method returns the final vertex count.
            treePositions = new List<Rect>();

            // Pixels are read once per map. The ratios are recomputed on every call, so a changed
            // area still maps onto the cached pixels.
            if (treeMapColor == null || treeMapColorMap != TreeMap)
            {
                if (TreeMap != null)
                {
                    treeMapColor = TreeMap.GetPixels();
                    treeMapColorMap = TreeMap;
                    ratioXMap = TreeMap.width / (maxX - minX);
                    ratioYMap = TreeMap.height / (maxZ - minZ);
                }
            }
            else
            {
                if (TreeMap != null)
                {
                    ratioXMap = TreeMap.width / (maxX - minX);
                    ratioYMap = TreeMap.height / (maxZ - minZ);
                }
            }

            if (forestTexture == null)
            {
                forestTexture = new Texture2D(2048, 2048);

                if (createShadow && shadowTexture != null)
                {
                    // The shadow texture is appended last, so its rect is rects[rects.Length - 1]
                    // and the forest indexes stay aligned with forests.
                    Texture2D[] forestsTmp = new Texture2D[forests.Length + 1];
                    forests.CopyTo(forestsTmp, 0);
                    forestsTmp[forests.Length] = shadowTexture;

                    // Padding 0, maximum size 2048, and makeNoLongerReadable true, so the atlas
                    // cannot be read back with GetPixels afterwards.
                    rects = forestTexture.PackTextures(forestsTmp, 0, 2048, true);
                }
                else
                {
                    // Without a shadow texture the shadow quad is switched off, so the last rect
                    // is treated as a forest rect rather than a shadow.
                    createShadow = false;
                    rects = forestTexture.PackTextures(forests, 0, 2048, true);
                }
            }

            MeshFilter mf = GetComponent<MeshFilter>();
            MeshRenderer mr = GetComponent<MeshRenderer>();

            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> textureCoords = new List<Vector2>();

            float amplitude = width * 0.5f;
            int index = 0;

            float xT = minX; // Temp pos
            float zT = minZ; // Temp pos

            // Grid layout: the row length is the integer square root of nbTrees. Example: 20 trees
            // give 4 per row and stepX = (maxX - minX) / 4; the fifth row starts at minZ + 4 *
            // stepZ, which equals maxZ.
            int widthTmp = (int)Mathf.Sqrt(nbTrees);
            int heightTmp = (int)Mathf.Sqrt(nbTrees);
            float stepX = (maxX - minX) / widthTmp;
            float stepZ = (maxZ - minZ) / heightTmp;

            float forestSizeXTmp = width;
            float forestSizeYTmp = height;

            Rect r;
            Vector2 v1 = new Vector2();
            Vector2 v2 = new Vector2();
            Vector2 v3 = new Vector2();
            Vector2 v4 = new Vector2();

            // Shadow UVs come from the last rect, the shadow texture, and are the same for every
            // tree.
            if (createShadow)
            {
                r = rects[rects.Length - 1];

                v1 = new Vector2(r.xMin, r.yMin);
                v2 = new Vector2(r.xMax, r.yMin);
                v3 = new Vector2(r.xMin, r.yMax);
                v4 = new Vector2(r.xMax, r.yMax);
            }

            for (int x = 0; x < nbTrees; ++x)
            {
                // Creation quad
                float startDegree = UnityEngine.Random.Range(0f, 360f);

                float radstart = 0;
                float radend = 0;
                int nbBillBoardsTmp = nbBillBoards * 2;
                float angleStep = 360f / nbBillBoardsTmp;

                int forestIndex = 0;

                // Random.Range with ints excludes its maximum, so with a shadow the last rect is
                // never picked as a tree texture.
                if (createShadow)
                {
                    forestIndex = UnityEngine.Random.Range(0, rects.Length - 1);
                }
                else
                {
                    forestIndex = UnityEngine.Random.Range(0, rects.Length);
                }

                r = rects[forestIndex]; //position

                Vector2 v12 = new Vector2(r.xMin, r.yMin);
                Vector2 v22 = new Vector2(r.xMax, r.yMin);
                Vector2 v32 = new Vector2(r.xMin, r.yMax);
                Vector2 v42 = new Vector2(r.xMax, r.yMax);

                // Tree size follows the source texture, as pixels / ratio1 scaled by width or
                // height. amplitude is half the width, the distance from the centre to each end of
                // a quad.
                forestSizeXTmp = (forests[forestIndex].width / ratio1) * width;
                forestSizeYTmp = (forests[forestIndex].height / ratio1) * height;

                amplitude = forestSizeXTmp * 0.5f;

                if (isRandom)
                {
                    if (TreeMap != null)
                    {
                        if (detectCollision)
                        {
                            int nb = 0;
                            xT = UnityEngine.Random.Range(minX, maxX);
                            zT = UnityEngine.Random.Range(minZ, maxZ);

                            // Redraws until the point is both on the map and outside every
                            // footprint.
                            while (!(IsInsideMap(xT, zT) && PlaceIsFree(xT, zT)))
                            {
                                nb++;

                                if (nb >= detectCollisionRetry)
                                    break;

                                xT = UnityEngine.Random.Range(minX, maxX);
                                zT = UnityEngine.Random.Range(minZ, maxZ);
                            }

                            // nb reaches the limit only when every draw failed. break then leaves
                            // the tree loop, so no further trees are built.
                            if (nb > 0 && nb >= detectCollisionRetry)
                                break;

                            r = new Rect();
                            // The footprint is a square with half-extent size -
                            // minDistanceCollision around the centre; both axes use the
                            // width-based size.
                            r.xMin = xT - forestSizeXTmp + minDistanceCollision;
                            r.xMax = xT + forestSizeXTmp - minDistanceCollision;
                            r.yMin = zT - forestSizeXTmp + minDistanceCollision;
                            r.yMax = zT + forestSizeXTmp - minDistanceCollision;

                            treePositions.Add(r);
                        }
                        else
                        {
                            int nb = 0;
                            xT = UnityEngine.Random.Range(minX, maxX);
                            zT = UnityEngine.Random.Range(minZ, maxZ);

                            while (!IsInsideMap(xT, zT))
                            {
                                nb++;

                                if (nb >= detectCollisionRetry)
                                    break;

                                xT = UnityEngine.Random.Range(minX, maxX);
                                zT = UnityEngine.Random.Range(minZ, maxZ);
                            }

                            if (nb > 0 && nb >= detectCollisionRetry)
                                break;
                        }
                    }
                    else
                    {
                        if (detectCollision)
                        {
                            int nb = 0;

                            // The first test uses xT, zT as left by the start or by the previous
                            // tree, not a fresh draw. The first tree therefore stands at (minX,
                            // minZ) when that point is free, and a later tree redraws because the
                            // previous centre lies in its own non-empty footprint.
                            while (!PlaceIsFree(xT, zT))
                            {
                                nb++;

                                if (nb >= detectCollisionRetry)
                                    break;

                                xT = UnityEngine.Random.Range(minX, maxX);
                                zT = UnityEngine.Random.Range(minZ, maxZ);
                            }

                            if (nb > 0 && nb >= detectCollisionRetry)
                                break;

                            r = new Rect();
                            r.xMin = xT - forestSizeXTmp + minDistanceCollision;
                            r.xMax = xT + forestSizeXTmp - minDistanceCollision;
                            r.yMin = zT - forestSizeXTmp + minDistanceCollision;
                            r.yMax = zT + forestSizeXTmp - minDistanceCollision;

                            treePositions.Add(r);
                        }
                        else
                        {
                            xT = UnityEngine.Random.Range(minX, maxX);
                            zT = UnityEngine.Random.Range(minZ, maxZ);
                        }
                    }
                }
                else
                {
                    // Grid mode: a point off the map is skipped while the grid still advances, so
                    // that tree is dropped rather than moved. The advance happens here because
                    // continue jumps past the one at the end of the loop.
                    if (TreeMap != null && treeMapColor.Length > 0)
                    {
                        if (!IsInsideMap(xT, zT))
                        {
                            if (((x + 1) % widthTmp) > 0)
                                xT += stepX;
                            else
                            {
                                xT = minX;
                                zT += stepZ;
                            }

                            continue;
                        }
                    }
                }

                // Single plane: startDegree is reset to 0, so the quad runs along x from (xT +
                // amplitude, zT) to (xT - amplitude, zT). Example: amplitude 1 puts the ends at xT
                // + 1 and xT - 1, since cos 180° = -1.
                if (nbBillBoards == 1)
                {
                    startDegree = 0;

                    // Only the y of these vectors survives, because x and z are overwritten below.
                    // The bottom corners sit at y 0 and the top corners straight above them at
                    // forestSizeYTmp.
                    Vector3 v1r = new Vector3(0, 0, 0);
                    Vector3 v2r = new Vector3(forestSizeXTmp, 0, 0);
                    Vector3 v3r = new Vector3(0, forestSizeYTmp, 0);
                    Vector3 v4r = new Vector3(forestSizeXTmp, forestSizeYTmp, 0);

                    radstart = DegreeToRadian(startDegree);
                    radend = DegreeToRadian(startDegree + 180);

                    v1r.z = (Mathf.Sin(radstart) * amplitude) + zT;
                    v1r.x = (Mathf.Cos(radstart) * amplitude) + xT;

                    v2r.z = (Mathf.Sin(radend) * amplitude) + zT;
                    v2r.x = (Mathf.Cos(radend) * amplitude) + xT;

                    v3r.z = v1r.z;
                    v3r.x = v1r.x;

                    v4r.z = v2r.z;
                    v4r.x = v2r.x;

                    vertices.Add(v1r);
                    vertices.Add(v2r);
                    vertices.Add(v3r);
                    vertices.Add(v4r);

                    // Definition des triangles
                    triangles.Add(index);
                    triangles.Add(index + 1);
                    triangles.Add(index + 2);

                    triangles.Add(index + 2);
                    triangles.Add(index + 1);
                    triangles.Add(index + 3);

                    // UV corners follow the vertex order: bottom vertices get the rect's bottom
                    // edge and top vertices its top edge, so the texture stands upright.
                    textureCoords.Add(v12);
                    textureCoords.Add(v22);
                    textureCoords.Add(v32);
                    textureCoords.Add(v42);

                    // Each quad adds four vertices; index tracks the first vertex of the next quad
                    // for the triangle indices.
                    index += 4;
                }
                else
                {
                    // Builds 2 * nbBillBoards quads, angleStep apart. Example: nbBillBoards 2
                    // gives four quads every 90°, which makes two planes at right angles, each
                    // drawn once per side.
                    for (int y = 0; y < nbBillBoardsTmp; ++y)
                    {
                        Vector3 v1r = new Vector3(0, 0, 0);
                        Vector3 v2r = new Vector3(forestSizeXTmp, 0, 0);
                        Vector3 v3r = new Vector3(0, forestSizeYTmp, 0);
                        Vector3 v4r = new Vector3(forestSizeXTmp, forestSizeYTmp, 0);

                        radstart = DegreeToRadian(startDegree);
                        radend = DegreeToRadian(startDegree + 180);

                        v1r.z = (Mathf.Sin(radstart) * amplitude) + zT;
                        v1r.x = (Mathf.Cos(radstart) * amplitude) + xT;

                        v2r.z = (Mathf.Sin(radend) * amplitude) + zT;
                        v2r.x = (Mathf.Cos(radend) * amplitude) + xT;

                        v3r.z = v1r.z;
                        v3r.x = v1r.x;

                        v4r.z = v2r.z;
                        v4r.x = v2r.x;

                        vertices.Add(v1r);
                        vertices.Add(v2r);
                        vertices.Add(v3r);
                        vertices.Add(v4r);

                        // Definition des triangles
                        triangles.Add(index);
                        triangles.Add(index + 1);
                        triangles.Add(index + 2);

                        triangles.Add(index + 2);
                        triangles.Add(index + 1);
                        triangles.Add(index + 3);

                        textureCoords.Add(v12);
                        textureCoords.Add(v22);
                        textureCoords.Add(v32);
                        textureCoords.Add(v42);

                        index += 4;

                        startDegree += angleStep;
                    }
                }

                // Flat shadow quad at y 0 using the shadow rect UVs. Its corners are (xT - a, zT),
                // (xT + a, zT), (xT - 2a, zT + a) and (xT, zT + 2a), where a is the amplitude, so
                // it leans toward +z and -x from the tree base. Its triangles wind in the opposite
                // order to the billboards.
                if (createShadow)
                {
                    Vector3 v1r = new Vector3(xT - amplitude, 0, zT);
                    Vector3 v2r = new Vector3(xT + amplitude, 0, zT);
                    Vector3 v3r = new Vector3(xT - forestSizeXTmp, 0, zT + amplitude);
                    Vector3 v4r = new Vector3(xT, 0, zT + forestSizeXTmp);

                    vertices.Add(v1r);
                    vertices.Add(v2r);
                    vertices.Add(v3r);
                    vertices.Add(v4r);

                    triangles.Add(index);
                    triangles.Add(index + 2);
                    triangles.Add(index + 1);

                    triangles.Add(index + 2);
                    triangles.Add(index + 3);
                    triangles.Add(index + 1);

                    textureCoords.Add(v1);
                    textureCoords.Add(v2);
                    textureCoords.Add(v3);
                    textureCoords.Add(v4);

                    index += 4;
                }

                // Grid step: after every widthTmp trees, x returns to minX and z moves up one row.
                if (!isRandom)
                {
                    if (((x + 1) % widthTmp) > 0)
                    {
                        xT += stepX;
                    }
                    else
                    {
                        xT = minX;
                        zT += stepZ;
                    }
                }
            }

            // Vector2.up widens to (0, 1, 0), so every normal points straight up and lighting does
            // not depend on which way a plane faces.
            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector2.up);
            }

            // Utilisation des points/triangulation/normales pour construire le Mesh
            Mesh mesh = new Mesh();
            // Vertices are set before triangles, since Unity checks the indices against the
            // current vertex count. The mesh keeps the default 16-bit index format, so a forest
            // must stay within 65535 vertices.
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = textureCoords.ToArray();
            mesh.normals = normals.ToArray();
            // A new Mesh is built and assigned on every call.
            mf.sharedMesh = mesh;

            mr.sharedMaterial = material;

            // Sets the atlas on the material asset itself, which any other renderer using this
            // material shares.
            material.mainTexture = forestTexture;

            // The count includes shadow vertices, four per quad.
            return vertices.Count;
        }
        #endregion

        #region Same forest functions
        /// <summary>
        /// Creates the same forest.
        /// </summary>
        public void CreateSameForest()
        {
            // Same layout as CreateMixedForest but with one texture. Each quad maps the full 0..1
            // UV range and measures width by height. There is no map, collision, shadow or atlas,
            // and the material's texture is left as it is.
            MeshFilter mf = GetComponent<MeshFilter>();
            MeshRenderer mr = GetComponent<MeshRenderer>();

            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> textureCoords = new List<Vector2>();

            float amplitude = width * 0.5f;

            Vector2 v1 = new Vector2(0, 0);
            Vector2 v2 = new Vector2(1, 0);
            Vector2 v3 = new Vector2(0, 1);
            Vector2 v4 = new Vector2(1, 1);

            int index = 0;

            float xT = minX; // Temp pos
            float zT = minZ; // Temp pos

            int widthTmp = (int)Mathf.Sqrt(nbTrees);
            int heightTmp = (int)Mathf.Sqrt(nbTrees);
            float stepX = (maxX - minX) / widthTmp;
            float stepZ = (maxZ - minZ) / heightTmp;

            // Unlike in CreateMixedForest, nbBillBoards 1 still yields two quads here, one per
            // side of the plane.
            for (int x = 0; x < nbTrees; ++x)
            {
                // Creation quad
                float startDegree = UnityEngine.Random.Range(0f, 360f);
                float radstart = 0;
                float radend = 0;

                int nbBillBoardsTmp = nbBillBoards * 2;

                float angleStep = 360f / nbBillBoardsTmp;

                // Random mode draws a fresh point for each tree with no checks; grid mode advances
                // at the end of the loop.
                if (isRandom)
                {
                    xT = UnityEngine.Random.Range(minX, maxX);
                    zT = UnityEngine.Random.Range(minZ, maxZ);
                }

                for (int y = 0; y < nbBillBoardsTmp; ++y)
                {
                    Vector3 v1r = new Vector3(0, 0, 0);
                    Vector3 v2r = new Vector3(width, 0, 0);
                    Vector3 v3r = new Vector3(0, height, 0);
                    Vector3 v4r = new Vector3(width, height, 0);

                    radstart = DegreeToRadian(startDegree);
                    radend = DegreeToRadian(startDegree + 180);

                    v1r.z = (Mathf.Sin(radstart) * amplitude) + zT;
                    v1r.x = (Mathf.Cos(radstart) * amplitude) + xT;

                    v2r.z = (Mathf.Sin(radend) * amplitude) + zT;
                    v2r.x = (Mathf.Cos(radend) * amplitude) + xT;

                    v3r.z = v1r.z;
                    v3r.x = v1r.x;

                    v4r.z = v2r.z;
                    v4r.x = v2r.x;

                    vertices.Add(v1r);
                    vertices.Add(v2r);
                    vertices.Add(v3r);
                    vertices.Add(v4r);

                    // Definition des triangles
                    triangles.Add(index);
                    triangles.Add(index + 1);
                    triangles.Add(index + 2);

                    triangles.Add(index + 2);
                    triangles.Add(index + 1);
                    triangles.Add(index + 3);

                    textureCoords.Add(v1);
                    textureCoords.Add(v2);
                    textureCoords.Add(v3);
                    textureCoords.Add(v4);

                    index += 4;

                    startDegree += angleStep;
                }

                if (!isRandom)
                {
                    if (((x + 1) % widthTmp) > 0)
                    {
                        xT += stepX;
                    }
                    else
                    {
                        xT = minX;
                        zT += stepZ;
                    }
                }
            }

            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector2.up);
            }


            // Utilisation des points/triangulation/normales pour construire le Mesh
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = textureCoords.ToArray();
            mesh.normals = normals.ToArray();
            mf.sharedMesh = mesh;

            mr.sharedMaterial = material;
        }

        public void CreateTree()
        {
            // Builds one tree at (xPos, zPos) with the same crossed quads, sizes and UVs as
            // CreateSameForest.
            MeshFilter mf = GetComponent<MeshFilter>();
            MeshRenderer mr = GetComponent<MeshRenderer>();

            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> textureCoords = new List<Vector2>();

            float amplitude = width * 0.5f;

            Vector2 v1 = new Vector2(0, 0);
            Vector2 v2 = new Vector2(1, 0);
            Vector2 v3 = new Vector2(0, 1);
            Vector2 v4 = new Vector2(1, 1);

            int index = 0;

            // The random start angle turns the whole tree while keeping its planes angleStep
            // apart.
            float startDegree = UnityEngine.Random.Range(0f, 360f);
            float radstart = 0;
            float radend = 0;

            int nbBillBoardsTmp = nbBillBoards * 2;
            float angleStep = 360f / nbBillBoardsTmp;

            for (int y = 0; y < nbBillBoardsTmp; ++y)
            {
                Vector3 v1r = new Vector3(0, 0, 0);
                Vector3 v2r = new Vector3(width, 0, 0);
                Vector3 v3r = new Vector3(0, height, 0);
                Vector3 v4r = new Vector3(width, height, 0);

                radstart = DegreeToRadian(startDegree);
                radend = DegreeToRadian(startDegree + 180);

                v1r.z = (Mathf.Sin(radstart) * amplitude) + zPos;
                v1r.x = (Mathf.Cos(radstart) * amplitude) + xPos;

                v2r.z = (Mathf.Sin(radend) * amplitude) + zPos;
                v2r.x = (Mathf.Cos(radend) * amplitude) + xPos;

                v3r.z = v1r.z;
                v3r.x = v1r.x;

                v4r.z = v2r.z;
                v4r.x = v2r.x;

                vertices.Add(v1r);
                vertices.Add(v2r);
                vertices.Add(v3r);
                vertices.Add(v4r);

                // Definition des triangles
                triangles.Add(index);
                triangles.Add(index + 1);
                triangles.Add(index + 2);

                triangles.Add(index + 2);
                triangles.Add(index + 1);
                triangles.Add(index + 3);

                textureCoords.Add(v1);
                textureCoords.Add(v2);
                textureCoords.Add(v3);
                textureCoords.Add(v4);

                index += 4;

                startDegree += angleStep;
            }

            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector2.up);
            }


            // Utilisation des points/triangulation/normales pour construire le Mesh
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = textureCoords.ToArray();
            mesh.normals = normals.ToArray();
            mf.sharedMesh = mesh;

            mr.sharedMaterial = material;
        }
        #endregion

        /// <summary>
        /// Multiplies by π/180. Example: 180 gives π, so the cosine is -1 and a quad's far end lies
        /// amplitude behind the centre on x.
        /// </summary>
        float DegreeToRadian(float angle)
        {
            return Mathf.PI / 180.0f * angle;
        }
    }
}
