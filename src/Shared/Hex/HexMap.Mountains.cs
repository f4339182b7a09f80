/*
 * Builds and reshapes the meshes of mountain hex tiles. GenerateMountain lays out one tile as rows
 * of vertices that widen from 2^L + 1 to 2^(L+1) + 1 and narrow again, takes interior heights from
 * a rotated height texture, and blends edge colours and second UVs with the six neighbouring
 * biomes. CreateTangents can then add tangents. The WeldMountains overloads work on an array
 * holding many tiles: they find each tile's block by vertexIndex and reshape vertices along sides
 * shared with other mountains, using isWeld to tell whether the neighbour was visited first.
 * GetPrevCoast and GetNextCoast step one edge along a coastline.
 */
using UnityEngine;
using System.Collections.Generic;
using DalreLor.Shared.Utils;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Hex
{
    public partial class HexMap
    {
        /// <summary>
        /// Finds the coast edge one step round from edge coast. For edge k it first tries edge k+1
        /// (mod 6) of the same center. If that edge is not coast, it moves to the neighbour in
        /// direction k+1 and returns that center's edge k-1 (mod 6). For example, GetPrevCoast(c,
        /// 2) returns (c, 3) when c.isCoast[3] is set, and otherwise returns edge 1 of neighbour 3.
        /// </summary>
        private NextCoastInfo GetPrevCoast(Generator.Center c, int coast)
        {
            switch (coast)
            {
                case 0:
                    if (c.isCoast[1])
                        return new NextCoastInfo(c, 1);
                    else
                    {
                        // The neighbour is found through GetNeighbor's grid position, and the edge
                        // index is the previous case's value minus one, wrapping 0 to 5.
                        var d = c.GetNeighbor(1);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 5);
                    }
                case 1:
                    if (c.isCoast[2])
                        return new NextCoastInfo(c, 2);
                    else
                    {
                        var d = c.GetNeighbor(2);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 0);
                    }
                case 2:
                    if (c.isCoast[3])
                        return new NextCoastInfo(c, 3);
                    else
                    {
                        var d = c.GetNeighbor(3);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 1);
                    }
                case 3:
                    if (c.isCoast[4])
                        return new NextCoastInfo(c, 4);
                    else
                    {
                        var d = c.GetNeighbor(4);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 2);
                    }
                case 4:
                    if (c.isCoast[5])
                        return new NextCoastInfo(c, 5);
                    else
                    {
                        var d = c.GetNeighbor(5);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 3);
                    }
                case 5:
                    if (c.isCoast[0])
                        return new NextCoastInfo(c, 0);
                    else
                    {
                        var d = c.GetNeighbor(0);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 4);
                    }
            }
            // Any coast value outside 0 to 5 matches no case and yields a default NextCoastInfo.
            return new NextCoastInfo();
        }

        /// <summary>
        /// Mirror of GetPrevCoast in the other direction. For edge k it tries edge k-1 (mod 6) of
        /// c. If that edge is not coast, it goes to neighbour k-1 and returns that center's edge
        /// k+1 (mod 6). For example, GetNextCoast(c, 0) checks c.isCoast[5] and, failing that,
        /// returns edge 1 of neighbour 5.
        /// </summary>
        private NextCoastInfo GetNextCoast(Generator.Center c, int coast)
        {
            switch (coast)
            {
                case 0:
                    if (c.isCoast[5])
                        return new NextCoastInfo(c, 5);
                    else
                    {
                        var d = c.GetNeighbor(5);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 1);
                    }
                case 1:
                    if (c.isCoast[0])
                        return new NextCoastInfo(c, 0);
                    else
                    {
                        var d = c.GetNeighbor(0);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 2);
                    }
                case 2:
                    if (c.isCoast[1])
                        return new NextCoastInfo(c, 1);
                    else
                    {
                        var d = c.GetNeighbor(1);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 3);
                    }
                case 3:
                    if (c.isCoast[2])
                        return new NextCoastInfo(c, 2);
                    else
                    {
                        var d = c.GetNeighbor(2);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 4);
                    }
                case 4:
                    if (c.isCoast[3])
                        return new NextCoastInfo(c, 3);
                    else
                    {
                        var d = c.GetNeighbor(3);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 5);
                    }
                case 5:
                    if (c.isCoast[4])
                        return new NextCoastInfo(c, 4);
                    else
                    {
                        var d = c.GetNeighbor(4);
                        return new NextCoastInfo(GetCenter(d.x, d.y), 0);
                    }
            }
            // Reached only for a coast value outside 0 to 5.
            return new NextCoastInfo();
        }

        /// <summary>
        /// http://answers.unity3d.com/questions/7789/calculating-tangents-vector4.html
        /// </summary>
        public void CreateTangents(Mesh theMesh)
        {
            // Works on local copies of the mesh arrays, because Unity's Mesh properties return
            // copies. Only the final assignment of tangents changes the mesh. The normals and UVs
            // must already be set, and must be as long as the vertex array.
            int vertexCount = theMesh.vertexCount;
            Vector3[] vertices = theMesh.vertices;
            Vector3[] normals = theMesh.normals;
            Vector2[] texcoords = theMesh.uv;
            int[] triangles = theMesh.triangles;
            // Triangles are read as consecutive index triples, so any trailing one or two indices
            // are ignored by the integer division.
            int triangleCount = triangles.Length / 3;

            Vector4[] tangents = new Vector4[vertexCount];
            // Per-vertex sums of the texture-space s and t directions of every triangle that uses
            // the vertex. A vertex shared by several triangles ends up with their combined
            // direction.
            Vector3[] tan1 = new Vector3[vertexCount];
            Vector3[] tan2 = new Vector3[vertexCount];

            int tri = 0;
            for (int i = 0; i < (triangleCount); i++)
            {
                int i1 = triangles[tri];
                int i2 = triangles[tri + 1];
                int i3 = triangles[tri + 2];

                Vector3 v1 = vertices[i1];
                Vector3 v2 = vertices[i2];
                Vector3 v3 = vertices[i3];

                Vector2 w1 = texcoords[i1];
                Vector2 w2 = texcoords[i2];
                Vector2 w3 = texcoords[i3];

                float x1 = v2.x - v1.x;
                float x2 = v3.x - v1.x;
                float y1 = v2.y - v1.y;
                float y2 = v3.y - v1.y;
                float z1 = v2.z - v1.z;
                float z2 = v3.z - v1.z;

                float s1 = w2.x - w1.x;
                float s2 = w3.x - w1.x;
                float t1 = w2.y - w1.y;
                float t2 = w3.y - w1.y;

                // Inverse of the determinant of the 2x2 UV-delta matrix. Multiplying by it solves
                // for the edge directions in which u and v increase.
                float r = 1.0f / (s1 * t2 - s2 * t1);

                Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r,
                                (t2 * z1 - t1 * z2) * r);
                Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r,
                        (s1 * z2 - s2 * z1) * r);

                // The s direction is added to all three corners unnormalised, so larger triangles
                // weigh more in the shared result.
                tan1[i1] += sdir;
                tan1[i2] += sdir;
                tan1[i3] += sdir;

                tan2[i1] += tdir;
                tan2[i2] += tdir;
                tan2[i3] += tdir;

                tri += 3;
            }

            for (int i = 0; i < (vertexCount); i++)
            {
                // Uses the normals read at the start. When GenerateMountain calls this, those are
                // still all Vector3.up, because its normals are recalculated only afterwards.
                Vector3 n = normals[i];
                Vector3 t = tan1[i];

                // Gram-Schmidt orthogonalize
                Vector3.OrthoNormalize(ref n, ref t);
                // After OrthoNormalize, t is unit length and perpendicular to n. The w component
                // set next is +1 or -1, depending on whether cross(n, t) points the same way as
                // the summed t direction.
                tangents[i].x = t.x;
                tangents[i].y = t.y;
                tangents[i].z = t.z;

                // Calculate handedness
                tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
            }
            // The tangent array has exactly vertexCount entries, one per vertex, as Unity
            // requires.
            theMesh.tangents = tangents;
        }

        /// <summary>
        /// Welds the mountains.
        /// </summary>
        /// <param name="mesh">The mesh.</param>
        private void WeldMountains(Mesh mesh)
        {
            // Every change is made on a copy and written back only at the end. If any step throws,
            // for example on an index past the array, nothing reaches the mesh, but isWeld flags
            // already set on earlier centers stay set.
            try
            {
                Vector3[] vertices = mesh.vertices;

                // Centers are visited in collection order. Parts for neighbours 0, 1 and 5 act
                // only while the neighbour is not yet welded. Parts for neighbours 2, 3 and 4 act
                // only once it is, and some of them copy vertices from the neighbour's block. So
                // each shared side is shaped by whichever center comes first in the order.
                foreach (var c in centers)
                {
                    if (c.biome == Generator.BiomeEnum.Mountain)
                    {
                        // Neighbour slot k in this list selects which side of the tile each part
                        // below edits.
                        var neighbors = c.GetNeighborsHex();

                        var n = neighbors[0];
                        var nc = GetCenter(n.x, n.y);

                        #region Partie 1
                        // At L = 2, using the 61-vertex layout, this part rewrites relative
                        // indices 10 and 9, then 17, 16 and 15, then 25, 24 and 23, then 33 and
                        // 32. These are the trailing vertices of rows 1 to 4. With perc starting
                        // at 4, the heights come out as 4, 6, 6 and 4 (each plus or minus 1).
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {
                            var increment = (int)Mathf.Pow(2, world.tessellationLevel);
                            var multiplier = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            var divider = multiplier + 1;
                            // At L = 2: increment is 4, divider 6, and multiplier (5 * 2) = 10,
                            // which is the last vertex of row 1. divider then grows by one per
                            // row, so adding it steps to the last vertex of each following row
                            // (17, 25, 34).
                            multiplier *= 2;

                            multiplier += c.vertexIndex;

                            var sum = 2;
                            // The band is at most 2^(L-1) + 1 vertices wide. It starts at 2 and
                            // grows by one per row until it reaches that cap.
                            var maxSum = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;

                            int index = multiplier;
                            // This reads the middle vertex of the tile, provided
                            // numVerticesPerMountain equals the count GenerateMountain produced.
                            // At L = 2 there are 61 vertices (rows 5, 6, 7, 8, 9, 8, 7, 6, 5), and
                            // index 30 is the centre of the widest row.
                            // The start height is the centre height divided by 1.5 once for each
                            // level. With a centre height of 9 and L = 2, perc starts at 9 / 1.5 /
                            // 1.5 = 4. It is then multiplied by 1.5 per row moving inwards and
                            // divided on the way back out.
                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;

                            // Only when the neighbour has not yet been processed. Once it has,
                            // this side is left as the neighbour's pass made it.
                            if (!nc.isWeld)
                            {
                                for (int i = 1; i <= increment; i++)
                                {
                                    for (int j = 1; j <= sum; j++)
                                    {
                                        var v = vertices[index];
                                        // Only y changes, so the vertex keeps its x and z. Each
                                        // write draws a fresh value from _randomMountain, which
                                        // makes the result depend on how many draws came before
                                        // it.
                                        v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                        vertices[index] = v;

                                        index--;
                                    }

                                    if (sum < maxSum) sum++;

                                    divider++;
                                    multiplier += divider;
                                    index = multiplier;

                                    // Before the last row, the start moves one vertex left and the
                                    // band shrinks by one, so the final row skips the row's last
                                    // vertex.
                                    if (i == increment - 1)
                                    {
                                        index--;
                                        sum--;
                                    }

                                    // Height rises by a factor of 1.5 for the first L - 1 rows and
                                    // falls by 1.5 for the last L - 1 rows. Rows in between keep
                                    // their height.
                                    if (i < world.tessellationLevel)
                                        perc *= 1.5f;
                                    else if (i > increment - world.tessellationLevel)
                                    {
                                        perc /= 1.5f;
                                    }
                                }
                            }
                        }
                        #endregion


                        n = neighbors[1];
                        nc = GetCenter(n.x, n.y);

                        #region Partie 2
                        // At L = 2, multiplier starts at relative index 34, the last vertex of row
                        // 4. The writes cover 33 and 32, then 42, 41 and 40, then 49, 48 and 47,
                        // then 55, 54 and 53: the trailing vertices of rows 4 to 7. Heights are 4,
                        // 6, 6 and 6.
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {

                            var increment = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            // Half of 2^(L+1) is 2^L, so this is vertexIndex + 2^L + the middle
                            // index: the last vertex of the widest row. At L = 2 that is 4 + 30 =
                            // 34.
                            var multiplier = c.vertexIndex + ((int)Mathf.Pow(2, world.tessellationLevel + 1) / 2) + ((world.numVerticesPerMountain - 1) / 2);
                            var sum = (int)Mathf.Pow(2, world.tessellationLevel);

                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;


                            if (!nc.isWeld)
                            {
                                // The band width starts one below 2^(L-1) + 1. It grows once after
                                // the first row and shrinks on rows beyond that value.
                                var sum2 = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                                var sum2b = sum2 - 1;
                                var idx = multiplier - 1;

                                // Bottom-half rows shrink by one each time. Adding 2^(L+1) and
                                // then one less on each step moves to the last vertex of each next
                                // row, for example 34 + 8 = 42 and 42 + 7 = 49 at L = 2.
                                increment = (int)Mathf.Pow(2, world.tessellationLevel + 1);

                                for (int i = 1; i <= sum; i++)
                                {
                                    for (int j = 1; j <= sum2b; j++)
                                    {
                                        var v = vertices[idx];
                                        v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                        vertices[idx] = v;

                                        idx--;
                                    }

                                    multiplier += increment;
                                    increment--;

                                    idx = multiplier;
                                    if (i == 1)
                                        sum2b++;
                                    else if (i > sum2)
                                        sum2b--;

                                    // Both tests run separately, so a row can be scaled up and
                                    // then straight back down. At L = 2 only the final row
                                    // triggers the division, after its writes.
                                    if (i < world.tessellationLevel)
                                        perc *= 1.5f;

                                    if (i > sum - (world.tessellationLevel - 1))
                                        perc /= 1.5f;
                                }
                            }
                        }
                        #endregion

                        n = neighbors[2];
                        nc = GetCenter(n.x, n.y);

                        #region Partie 3
                        // Works from the tile's last row inwards. At L = 2, multiplier is 61 - 5 =
                        // 56, the start of row 8. The first pass copies the neighbour's relative
                        // vertices 1 to 3 into 57 to 59. The next passes write 51 to 54 and then
                        // 45 to 47 at height 6.
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {
                            var increment = (int)Mathf.Pow(2, world.tessellationLevel) + 2;
                            var multiplier = (increment) - 1;
                            // numVerticesPerMountain minus the last row's length (2^L + 1) gives
                            // the start of the tile's last row.
                            multiplier = (world.numVerticesPerMountain - multiplier);
                            multiplier += c.vertexIndex;

                            var sum = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            var sum2 = increment - 3;
                            var index = multiplier + 1;
                            int j = nc.vertexIndex + 1;
                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;

                            // Runs only when the neighbour was processed earlier, because its
                            // first-row vertices are copied across.
                            if (nc.isWeld)
                            {
                                for (int i = 1; i <= sum; i++)
                                {

                                    for (int q = 1; q <= sum2; q++)
                                    {
                                        if (i == 1)
                                        {
                                            // Copies the whole Vector3, including x and z, so the
                                            // two vertices end up at the same position, not merely
                                            // at the same height.
                                            vertices[index] = vertices[j];
                                            j++;
                                        }
                                        else
                                        {
                                            var v = vertices[index];
                                            v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                            vertices[index] = v;
                                        }

                                        index++;
                                    }

                                    if (i == 1)
                                        sum2++;
                                    else
                                        sum2--;

                                    // Going up one row: subtracting the current row length (6,
                                    // then 7 at L = 2) gives the start of the row above. Adding i
                                    // then skips the vertices on that row's left.
                                    multiplier -= increment;
                                    increment++;
                                    index = multiplier + i;

                                    if (i < world.tessellationLevel)
                                        perc *= 1.5f;
                                }
                            }
                        }
                        #endregion

                        n = neighbors[3];
                        nc = GetCenter(n.x, n.y);

                        #region Partie 4
                        // At L = 2, multiplier is vertexIndex + 26, the start of the widest row.
                        // Row 4 gets relative vertices 27 to 30 written at height 4. Rows 5, 6 and
                        // 7 each take their first vertex from the neighbour's relative 10, 17 and
                        // 25. Each then gets 4, 4 and 3 more written at heights 6, 6 and 4.
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {
                            var multiplier = c.vertexIndex - ((int)Mathf.Pow(2, world.tessellationLevel + 1) / 2) + ((world.numVerticesPerMountain - 1) / 2);
                            var index = multiplier + 1;
                            var sum = 4;
                            var increment = (int)Mathf.Pow(2, world.tessellationLevel);
                            var sum2 = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            var increment2 = (int)Mathf.Pow(2, world.tessellationLevel + 1);
                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;

                            if (nc.isWeld)
                            {
                                // (2^L + 1) * 2 is the last vertex of the neighbour's row 1
                                // (relative 10 at L = 2). d then grows from 2^L + 2 so that idx
                                // walks to the last vertex of each later row: 17, 25, 34.
                                var idx = (int)Mathf.Pow(2, world.tessellationLevel) + 1;

                                idx *= 2;
                                idx += nc.vertexIndex;

                                var d = increment + 2;
                                for (int i = 1; i <= increment; i++)
                                {
                                    for (int j = 1; j <= sum; j++)
                                    {
                                        // The first pass has no copy. Every later pass starts by
                                        // copying a neighbour vertex whole, and writes heights for
                                        // the rest.
                                        if (j == 1 && i > 1)
                                        {
                                            vertices[index] = vertices[idx];

                                            d++;
                                            idx += d;
                                        }
                                        else
                                        {
                                            var v = vertices[index];
                                            v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                            vertices[index] = v;
                                        }

                                        index++;
                                    }

                                    // The band widens once after the first row and narrows from
                                    // row 2^(L-1) + 1 onwards. At L = 2 the widths are 4, 5, 5 and
                                    // 4.
                                    if (i == 1)
                                        sum++;
                                    else if (i >= sum2)
                                        sum--;

                                    if (i == 1)
                                        increment2++;
                                    else
                                        increment2--;

                                    // The row stride first becomes 2^(L+1) + 1, which is the
                                    // widest row's length, and then drops by one. So multiplier
                                    // lands on the start of each next, shorter row.
                                    multiplier += increment2;
                                    index = multiplier;

                                    if (i < world.tessellationLevel)
                                        perc *= 1.5f;
                                    else if (i > increment - world.tessellationLevel)
                                    {
                                        perc /= 1.5f;
                                    }
                                }
                            }
                        }
                        #endregion

                        n = neighbors[4];
                        nc = GetCenter(n.x, n.y);

                        #region Partie 5
                        // At L = 2, this takes the neighbour's relative vertices 42, 49 and 55,
                        // the last ones of its rows 5 to 7. It copies them into this tile's 5, 11
                        // and 19. It writes height 4 at 6, and 6 at 12, 13 and 20.
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {
                            var decrement = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                            var increment = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            var incD = increment;

                            var increment2 = 2;
                            var maxIncrement2 = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;

                            increment += c.vertexIndex;
                            var index = increment;

                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;

                            if (nc.isWeld)
                            {
                                // The summed row lengths 5, 6, 7, 8 and 9 bring idx to the
                                // neighbour's row 5 start (35). Adding inc - 1 = 7 then reaches
                                // that row's last vertex (42).
                                var idx = nc.vertexIndex;
                                var inc = incD;
                                for (int i = 0; i < incD; i++)
                                {
                                    idx += inc;
                                    inc++;
                                }
                                inc -= 2;
                                idx += inc - 1;

                                for (int i = 1; i <= decrement; i++)
                                {
                                    for (int j = 1; j <= increment2; j++)
                                    {
                                        var v = vertices[index];
                                        // The first vertex of each row is copied whole from the
                                        // neighbour. The rest only get a new height.
                                        if (j == 1)
                                        {
                                            vertices[index] = vertices[idx];
                                        }
                                        else
                                        {
                                            v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                            vertices[index] = v;
                                        }

                                        index++;
                                    }

                                    increment2++;
                                    if (increment2 > maxIncrement2) increment2 = maxIncrement2;

                                    incD++;
                                    increment += incD;

                                    index = increment;

                                    // On the second-to-last row, the next row's start moves one
                                    // vertex right and the band shrinks by one. At L = 2 the third
                                    // pass therefore starts at 19, not 18.
                                    if (i == decrement - 1)
                                    {
                                        index++;
                                        increment2--;
                                    }


                                    if (i < world.tessellationLevel)
                                        perc *= 1.5f;

                                    if (i > decrement - (world.tessellationLevel - 1))
                                        perc /= 1.5f;

                                    // Bottom-half rows of the neighbour shrink by one each, so
                                    // stepping by a shrinking inc moves idx to the last vertex of
                                    // the next row.
                                    inc--;
                                    idx += inc;
                                }
                            }
                        }
                        #endregion

                        n = neighbors[5];
                        nc = GetCenter(n.x, n.y);

                        #region Partie 6
                        if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                        {
                            // rowLength is the length of the first row (2^L + 1). Each later row
                            // starts after rowLength vertices, and rowLength grows by one.
                            var rowLength = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            var bandWidth = rowLength - 2;
                            var rowStart = c.vertexIndex;
                            var index = rowStart + 1;

                            // At L = 2, this writes relative 1 to 3, then 6 to 9, then 13 to 15.
                            // These are the inner vertices of rows 0 to 2. Heights are 4, 6 and 6;
                            // the first and last vertex of row 0 are skipped.
                            var rowCount = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            var perc = vertices[c.vertexIndex + ((world.numVerticesPerMountain - 1) / 2)].y / 1.5f;

                            for (int i = 1; i < world.tessellationLevel; i++)
                                perc = perc / 1.5f;

                            if (!nc.isWeld)
                            {
                                for (int i = 0; i < rowCount; i++)
                                {
                                    for (int j = 1; j <= bandWidth; j++)
                                    {
                                        var v = vertices[index];
                                        v.y = perc + _randomMountain.NextFloatRange(-1, 1);
                                        vertices[index] = v;

                                        index++;
                                    }

                                    rowStart += rowLength;
                                    index = rowStart + i + 1;

                                    rowLength++;

                                    // The band widens after the first row and narrows after that.
                                    // The extra + i in the row start shifts it right by one per
                                    // row.
                                    if (i == 0)
                                        bandWidth++;
                                    else
                                        bandWidth--;

                                    if (i + 1 < world.tessellationLevel)
                                        perc *= 1.5f;
                                }
                            }
                        }
                        #endregion

                        // Set after all six sides, so later centers see this one as welded.
                        // Nothing resets the flag.
                        c.isWeld = true;
                    }
                }

                // Writes the edited copy back. Unity needs the array assigned as a whole for the
                // changes to take effect.
                mesh.vertices = vertices;
            }
            catch (System.Exception exc)
            {
                // Exceptions are logged with their stack trace and not rethrown, so the caller
                // continues with the mesh unchanged.
                string s = "HexMap - WeldMountains : " + exc.Message + "\r\n";
                s += exc.StackTrace;
                Global.WriteLog(s);
            }
        }

        /// <summary>
        /// Welds the mountains.
        /// </summary>
        private void WeldMountains(List<Vector3> vertices)
        {
            // Variant that edits a vertex list in place and has no exception handling. Only the
            // sides toward neighbours 1 and 4 do anything, and only heights are changed. It uses
            // and sets the same isWeld flags as the Mesh overload, so if it runs after that
            // overload, every mountain that pass processed already counts as welded.
            foreach (var c in centers)
            {
                if (c.biome == Generator.BiomeEnum.Mountain)
                {
                    var neighbors = c.GetNeighborsHex();
                    var n = neighbors[0];
                    var nc = GetCenter(n.x, n.y);

                    // Empty branches: sides 0, 2, 3 and 5 are left untouched by this overload.
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                    }

                    n = neighbors[1];
                    nc = GetCenter(n.x, n.y);
                    // At L = 2 this reaches relative 42, 49 and 55, the last vertices of rows 5 to
                    // 7. Each gets the mean height of the vertex to its left and two vertices of
                    // the row above. For 42 those are 41, 33 and 32.
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                        var sum = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                        var multiplier = c.vertexIndex;

                        var sum2 = sum;

                        for (int i = 0; i < sum2; i++)
                        {
                            multiplier += sum;
                            sum++;
                        }
                        // After the loop, sum is 10 at L = 2. Subtracting 3 gives 7, the length of
                        // row 6, so 35 + 7 = 42.
                        sum -= 3;

                        multiplier += sum;

                        var sum3 = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                        if (!nc.isWeld)
                        {
                            for (int i = 0; i < sum3; i++)
                            {
                                var v3 = vertices[multiplier - 1];
                                var v2 = vertices[multiplier - sum - 2];
                                var v1 = vertices[multiplier - sum - 3];
                                Vector3 v = vertices[multiplier];
                                // Each step uses the previous row's values: 49 averages 48, 41 and
                                // 40, which includes the height just set at 41's row.
                                v.y = (v3.y + v2.y + v1.y) / 3;
                                vertices[multiplier] = v;
                                multiplier += sum;
                                sum--;
                            }
                        }
                    }

                    n = neighbors[2];
                    nc = GetCenter(n.x, n.y);
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                    }

                    n = neighbors[3];
                    nc = GetCenter(n.x, n.y);
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                    }

                    n = neighbors[4];
                    nc = GetCenter(n.x, n.y);
                    // At L = 2, multiplier walks to the neighbour's relative 42 (its row 5 end).
                    // multiplier2 starts at this tile's 5 (its row 1 start) and then moves to 11
                    // and 18.
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                        var sum = (int)Mathf.Pow(2, world.tessellationLevel - 1);
                        if (sum <= 0) sum = 1;
                        var sum2 = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                        var sum3 = (int)Mathf.Pow(2, world.tessellationLevel) + 1;

                        var m = (int)System.Math.Pow(2, world.tessellationLevel) + 1;
                        var multiplier = nc.vertexIndex;

                        var sum4 = m;

                        for (int i = 0; i < sum3; i++)
                        {
                            multiplier += sum4;
                            sum4++;
                        }

                        sum4 -= 2;

                        // The loop adds 5, 6, 7, 8 and 9 to reach 35. sum4 then drops to 8, and
                        // adding 7 gives the last vertex of row 5.
                        multiplier += sum4 - 1;
                        m++;

                        sum3 += c.vertexIndex;
                        var multiplier2 = sum3;
                        // If the neighbour was processed first, this tile's vertices 5, 11 and 18
                        // take the y of the neighbour's 42, 49 and 55. Unlike the Mesh overload,
                        // it does not copy x and z.
                        if (nc.isWeld)
                        {
                            for (int i = 0; i < sum2; i++)
                            {
                                Vector3 v = vertices[multiplier2];
                                v.y = vertices[multiplier].y;
                                vertices[multiplier2] = v;
                                sum3 += m;
                                m++;
                                multiplier2 = sum3;
                                sum4--;
                                multiplier += sum4;
                            }
                        }
                        else
                        {
                            // Otherwise each first-of-row vertex gets the mean of its right
                            // neighbour and two vertices in the next row. For example, 5 averages
                            // 6, 12 and 13.
                            for (int i = 0; i < sum2; i++)
                            {
                                Vector3 v = vertices[multiplier2];
                                var vn1 = vertices[multiplier2 + 1];
                                var vn2 = vertices[multiplier2 + m + 1];
                                var vn4 = vertices[multiplier2 + m + 2];
                                v.y = (vn1.y + vn2.y + vn4.y) / 3;
                                vertices[multiplier2] = v;
                                sum3 += m;
                                m++;
                                multiplier2 = sum3;
                            }
                        }
                    }

                    n = neighbors[5];
                    nc = GetCenter(n.x, n.y);
                    if (nc != null && nc.biome == Generator.BiomeEnum.Mountain)
                    {
                    }

                    // Marks this mountain so later centers take the welded branch toward it.
                    c.isWeld = true;
                }
            }
        }


        /// <summary>
        /// Generates the mountain.
        /// </summary>
        /// <param name="vertexHeight">Height of the vertex.</param>
        /// <param name="tessellationLevel">The tessellation level.</param>
        /// <param name="heightTexture">The height texture.</param>
        /// <param name="c">C.</param>
        /// <param name="rotation">The rotation.</param>
        private Mesh GenerateMountain(float vertexHeight, int tessellationLevel, Texture2D heightTexture, Generator.Center c, float rotation)
        {
            // Each of the six neighbours must resolve to a center, because their biomes are read
            // below without a null test.
            var neighbors = c.GetNeighborsHex();
            HexPoint n1 = neighbors[0], n2 = neighbors[1], n3 = neighbors[2], n4 = neighbors[3], n5 = neighbors[4], n6 = neighbors[5];

            var t1 = GetCenter(n1.x, n1.y);
            var t2 = GetCenter(n2.x, n2.y);
            var t3 = GetCenter(n3.x, n3.y);
            var t4 = GetCenter(n4.x, n4.y);
            var t5 = GetCenter(n5.x, n5.y);
            var t6 = GetCenter(n6.x, n6.y);

            var m_uv = GetUVFromBiome(c.biome);
            var m_color = GetColorFromBiome(c.biome);

            var m_halfUV = GetHalfUVFromBiome(c.biome);
            var m_halfColor = GetHalfColorFromBiome(c.biome);

            // Each side's second UV and colour are the neighbour's half value added to this tile's
            // half value. Corners use the center's own per-corner arrays, and inner vertices use
            // the full biome value.
            var r1_halfUV = GetHalfUVFromBiome(t1.biome) + m_halfUV;
            var r2_halfUV = GetHalfUVFromBiome(t2.biome) + m_halfUV;
            var r3_halfUV = GetHalfUVFromBiome(t3.biome) + m_halfUV;
            var r4_halfUV = GetHalfUVFromBiome(t4.biome) + m_halfUV;
            var r5_halfUV = GetHalfUVFromBiome(t5.biome) + m_halfUV;
            var r6_halfUV = GetHalfUVFromBiome(t6.biome) + m_halfUV;

            var r1_halfColor = GetHalfColorFromBiome(t1.biome) + m_halfColor;
            var r2_halfColor = GetHalfColorFromBiome(t2.biome) + m_halfColor;
            var r3_halfColor = GetHalfColorFromBiome(t3.biome) + m_halfColor;
            var r4_halfColor = GetHalfColorFromBiome(t4.biome) + m_halfColor;
            var r5_halfColor = GetHalfColorFromBiome(t5.biome) + m_halfColor;
            var r6_halfColor = GetHalfColorFromBiome(t6.biome) + m_halfColor;

            // A negative level is treated as its absolute value.
            tessellationLevel = System.Math.Abs(tessellationLevel);

            // Horizontal step per vertex is half the tile width divided by 2^L. The vertical step
            // is _tile_s divided by 2^(L+1), and each top-half row moves down by two of these.
            var offsetX = _tile_w_med / Mathf.Pow(2f, tessellationLevel);
            var offsetY = _tile_s / Mathf.Pow(2f, tessellationLevel + 1);

            var start_pointx = 0f;
            var start_pointy = 0f;
            var point_x = 0f;
            var point_y = _tile_h_75;

            var point_x_uv = (point_x - start_pointx) / _tile_w;
            var point_y_uv = (point_y - start_pointy) / _tile_height;
            var currentPoint = new Vector3(point_x, vertexHeight, point_y);

            // At L = 2 there are 9 rows. The first row has 5 vertices, the widest (row 4) has 9,
            // and the tile has 61 vertices.
            var numLoop = (int)System.Math.Pow(2, tessellationLevel) * 2 + 1;
            var numPtVerticals = (int)System.Math.Pow(2, tessellationLevel);
            var numPt = (int)System.Math.Pow(2, tessellationLevel) + 1;

            // previousPos tracks where each row begins. Its y is never used.
            var previousPos = currentPoint;

            var worldHeight = 0f;
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var uv2 = new List<Vector2>();
            var colors = new List<Color>();
            var triangles = new List<int>();
            var normals = new List<Vector3>();

            var ind = -1;
            for (int i = 0; i < numLoop; i++)
            {
                for (int j = 0; j < numPt; j++)
                {
                    ind++;
                    // Each row begins at previousPos, and every later vertex moves one step along
                    // both x and z.
                    if (j == 0)
                    {
                        point_x = previousPos.x;
                        point_y = previousPos.z;
                    }
                    else
                    {
                        point_x += offsetX;
                        point_y += offsetY;
                    }

                    point_x_uv = (point_x - start_pointx) / _tile_w;
                    point_y_uv = (point_y - start_pointy) / _tile_height;
                    // Border vertices are all placed at vertexHeight, so neighbouring tiles meet
                    // at the same height.
                    if (j == 0 || i == 0 || j == (numPt - 1) || i == (numLoop - 1))
                        worldHeight = vertexHeight;
                    else
                    {
                        var poss = new Vector2(point_x_uv - 0.5f, point_y_uv - 0.5f);
                        // Rotates the tile UV around the tile centre (0.5, 0.5) by rotation
                        // degrees about z. This lets one height texture serve different
                        // orientations.
                        var newPos = (Vector2)(Quaternion.Euler(0f, 0f, rotation) * poss);
                        newPos.x += 0.5f; newPos.y += 0.5f;

                        // Points that rotate out of the open unit square also stay at
                        // vertexHeight.
                        if (newPos.x <= 0 || newPos.y <= 0 || newPos.x >= 1 || newPos.y >= 1)
                            worldHeight = vertexHeight;
                        else
                        {
                            var alpha = heightTexture.GetPixelBilinear(newPos.x, newPos.y).a - 0.5f;
                            alpha += _randomMountain.NextFloatRange(-0.03f, 0.03f);
                            // Height is the distance of alpha from 0.5, plus a random offset of up
                            // to 0.03, scaled by _tile_w. An alpha of 0.9 gives about 0.4 *
                            // _tile_w, and an alpha of 0.5 gives nearly zero.
                            worldHeight = System.Math.Abs(alpha) * _tile_w;
                        }
                    }

                    // Halved only after sampling, so the mesh UV covers half the range used for
                    // the height lookup.
                    point_x_uv /= 2;
                    point_y_uv /= 2;
                    vertices.Add(new Vector3(point_x, worldHeight, point_y));
                    uv.Add(new Vector2(point_x_uv, point_y_uv));

                    // Placeholder normals. They are replaced only when bump mapping triggers
                    // RecalculateNormals.
                    normals.Add(Vector3.up);

                    // First row: its ends take corners 5 and 0, and its inner vertices take the
                    // blend with neighbour slot 5.
                    if (i == 0)
                    {
                        if (j == 0)
                        {
                            uv2.Add(c.uvs[5]); colors.Add(c.colors[5]);
                        }
                        else if (j == (numPt - 1))
                        {
                            uv2.Add(c.uvs[0]); colors.Add(c.colors[0]);
                        }
                        else
                        {
                            uv2.Add(r6_halfUV); colors.Add(r6_halfColor);
                        }
                    }
                    else if (i == numPtVerticals)
                    {
                        // Widest row: corners 4 and 1. Its inner vertices use the plain biome
                        // values.
                        if (j == 0)
                        {
                            uv2.Add(c.uvs[4]); colors.Add(c.colors[4]);
                        }
                        else if (j == (numPt - 1))
                        {
                            uv2.Add(c.uvs[1]); colors.Add(c.colors[1]);
                        }
                        else
                        {
                            uv2.Add(m_uv); colors.Add(m_color);
                        }
                    }
                    else if (i == (numLoop - 1))
                    {
                        // Last row: corners 3 and 2, with the blend toward neighbour slot 2 in
                        // between.
                        if (j == 0)
                        {
                            uv2.Add(c.uvs[3]); colors.Add(c.colors[3]);
                        }
                        else if (j == (numPt - 1))
                        {
                            uv2.Add(c.uvs[2]); colors.Add(c.colors[2]);
                        }
                        else
                        {
                            uv2.Add(r3_halfUV); colors.Add(r3_halfColor);
                        }
                    }
                    else if (i <= numPtVerticals)
                    {
                        // Top-half rows: the left end blends with neighbour 4 and the right end
                        // with neighbour 0.
                        if (j == 0)
                        {
                            uv2.Add(r5_halfUV); colors.Add(r5_halfColor);
                        }
                        else if (j == (numPt - 1))
                        {
                            uv2.Add(r1_halfUV); colors.Add(r1_halfColor);
                        }
                        else
                        {
                            uv2.Add(m_uv); colors.Add(m_color);
                        }
                    }
                    else
                    {
                        // Bottom-half rows: the left end blends with neighbour 3 and the right end
                        // with neighbour 1.
                        if (j == 0)
                        {
                            uv2.Add(r4_halfUV); colors.Add(r4_halfColor);
                        }
                        else if (j == (numPt - 1))
                        {
                            uv2.Add(r2_halfUV); colors.Add(r2_halfColor);
                        }
                        else
                        {
                            uv2.Add(m_uv); colors.Add(m_color);
                        }
                    }

                    // In the top half the next row is one longer and starts directly below, so ind
                    // + numPt is the vertex under this one and ind + numPt + 1 is the next one
                    // along. This adds a down triangle, and an up triangle for every vertex except
                    // the last.
                    if (i < numPtVerticals)
                    {
                        triangles.Add(ind);
                        triangles.Add(ind + numPt + 1);
                        triangles.Add(ind + numPt);

                        if (j < numPt - 1)
                        {
                            triangles.Add(ind + 1);
                            triangles.Add(ind + numPt + 1);
                            triangles.Add(ind);
                        }
                    }
                    else if (i < (numLoop - 1))
                    {
                        // In the bottom half the next row is one shorter and shifted right, so ind
                        // + numPt is diagonally below-right. The first vertex adds one triangle,
                        // inner vertices add two, and the last vertex adds none. The last row adds
                        // none.
                        if (j == 0)
                        {
                            triangles.Add(ind + 1);
                            triangles.Add(ind + numPt);
                            triangles.Add(ind);
                        }
                        else if (j < numPt - 1)
                        {
                            triangles.Add(ind);
                            triangles.Add(ind + numPt);
                            triangles.Add(ind + numPt - 1);

                            triangles.Add(ind + 1);
                            triangles.Add(ind + numPt);
                            triangles.Add(ind);
                        }
                    }
                }

                // numPt counts this row, so the triangles above index into the next row before it
                // is resized here.
                if (i < numPtVerticals)
                {
                    numPt++;
                    previousPos.z -= offsetY * 2;
                }
                else
                {
                    previousPos.z -= offsetY;
                    previousPos.x += offsetX;
                    numPt--;
                }
            }

            // Vertices, colours, both UV sets and normals have one entry per vertex, as the Mesh
            // assignment requires.
            var mesh = new Mesh
            {
                vertices = vertices.ToArray(),
                triangles = triangles.ToArray(),
                uv = uv.ToArray(),
                uv2 = uv2.ToArray(),
                colors = colors.ToArray(),
                normals = normals.ToArray()
            };

            // Tangents are built while normals are still all Vector3.up, and the normals are
            // recalculated from the triangles afterwards.
            if (world.worldParam.bumpMapping)
            {
                CreateTangents(mesh);
                mesh.RecalculateNormals();
            }

            return mesh;
        }
    }
}
