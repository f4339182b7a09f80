/*
 * Fills each hex center's seven uvs and colors slots from biome values, so that where biomes meet
 * a slot mixes them. Both methods apply one per-cell rule and differ only in how they walk
 * centers: one uses a running index over width times height cells, the other visits every element.
 * Slot k (0 to 5) depends on the center's biome and two neighbors from GetNeighborsHex, n(k-1) and
 * nk, with slot 0 pairing n5 and n0. Slot 6 is always the center's own biome. Neither method
 * writes biome; they write only uvs and colors.
 */
using DalreLor.Shared.Hex.Generator;
using UnityEngine;

#pragma warning disable 168
#pragma warning disable 219

namespace DalreLor.Shared.Hex {
    public partial class HexMap {

        /// <summary>
        /// Sets uvs of biomes (for generated maps)
        /// </summary>
        void SetTextureSplatting() {
            // Running position into centers. It advances once per inner iteration, so the loops
            // read entries 0 through width * height - 1. centers must hold at least that many
            // entries, in row-after-row order, or indexing fails.
            var index = 0;
            // Rows are the outer loop and columns the inner one, so index walks centers row after
            // row; with width 3 and height 2 it reads centers[0] through centers[5].
            for (var y = 0; y < height; y++) {
                for (var x = 0; x < width; x++) {
                    // The cell's uvs and colors arrays are written in place, so they must already
                    // exist with room for slots 0 to 6.
                    var center = centers[index];
                    // The slot logic below treats consecutive entries of this array as the two
                    // neighbors of a slot, and wraps entry 5 back to entry 0 for slot 0.
                    var neighborHexes = center.GetNeighborsHex();
                    // Each neighbor coordinate is resolved through GetCenter. A null result is
                    // tested in every slot below and means that side simply drops out of the
                    // blend, so it never has its biome read.
                    var n0 = GetCenter(neighborHexes[0].x, neighborHexes[0].y);
                    var n1 = GetCenter(neighborHexes[1].x, neighborHexes[1].y);
                    var n2 = GetCenter(neighborHexes[2].x, neighborHexes[2].y);
                    var n3 = GetCenter(neighborHexes[3].x, neighborHexes[3].y);
                    var n4 = GetCenter(neighborHexes[4].x, neighborHexes[4].y);
                    var n5 = GetCenter(neighborHexes[5].x, neighborHexes[5].y);

                    // 0
                    if (n5 != null && n0 != null) {
                        // Slot 0 with both n5 and n0 present. The tests run in this order, so the
                        // full center biome wins when all three agree, halves are used when
                        // exactly one neighbor agrees, and thirds are used otherwise.
                        if (center.biome == n0.biome && center.biome == n5.biome) {
                            // Uniform case: the full uv and full color of the center's biome, the
                            // same values slot 6 always gets.
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n0.biome) {
                            // Only n0 matches the center, so the other half comes from n5. With
                            // center A, n0 A and n5 B, the slot is GetHalfUVFromBiome(A) +
                            // GetHalfUVFromBiome(B).
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                        } else if (center.biome == n5.biome) {
                            // Mirror case: n5 matches, so n0 supplies the other half. If n0 and n5
                            // match each other but not the center, neither half branch fires and
                            // control reaches the thirds branch.
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                        } else {
                            // Neither neighbor shares the center's biome, so three thirds are
                            // summed. The neighbors may still share a biome between them: with
                            // center A and n0 = n5 = B, the slot gets A's third once and B's third
                            // twice.
                            center.uvs[0] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n0.biome) +
                                            GetThirdUVFromBiome(n5.biome);
                            // Colors go through the same branch as uvs, with the matching color
                            // helpers. This keeps uvs[0] and colors[0] on the same biome mix, so
                            // any edit to one line of a branch needs the matching edit to the
                            // other.
                            center.colors[0] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n0.biome) +
                                               GetThirdColorFromBiome(n5.biome);
                        }
                    } else if (n0 != null) {
                        // n5 is null and only n0 exists. A matching biome keeps the center whole;
                        // otherwise the center and n0 are mixed by halves, because there is no
                        // third biome to add.
                        if (center.biome == n0.biome) {
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        } else {
                            // With center A and n0 B, this gives GetHalfUVFromBiome(A) +
                            // GetHalfUVFromBiome(B), the same result as the both-present case
                            // where n5 matched the center.
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                        }
                    } else if (n5 != null) {
                        // n0 is null and only n5 exists. The same two-way rule applies, with n5 in
                        // place of n0.
                        if (center.biome == n5.biome) {
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                        }
                    } else {
                        // Both neighbors are missing, so there is nothing to blend against and the
                        // slot falls back to the center's own biome.
                        center.uvs[0] = GetUVFromBiome(center.biome);
                        center.colors[0] = GetColorFromBiome(center.biome);
                    }
                    // 1
                    if (n0 != null && n1 != null) {
                        // Slot 1 repeats the slot 0 rule with the pair n0 and n1. Each later slot
                        // k shifts the pair to n(k-1) and nk, so every neighbor feeds two adjacent
                        // slots; for example, n0 feeds slots 0 and 1.
                        if (center.biome == n0.biome && center.biome == n1.biome) {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n0.biome) {
                            // Only n0 agrees with the center, so n1's biome fills the other half.
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                        } else if (center.biome == n1.biome) {
                            // Only n1 agrees with the center, so n0's biome fills the other half.
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                        } else {
                            // Neither n0 nor n1 matches the center. With center A, n0 B and n1 C,
                            // each of the three biomes contributes one third.
                            center.uvs[1] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n0.biome) +
                                            GetThirdUVFromBiome(n1.biome);
                            center.colors[1] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n0.biome) +
                                               GetThirdColorFromBiome(n1.biome);
                        }
                    } else if (n0 != null) {
                        // n1 is null, so only n0 can blend into slot 1.
                        if (center.biome == n0.biome) {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                        }
                    } else if (n1 != null) {
                        // n0 is null, so only n1 can blend into slot 1.
                        if (center.biome == n1.biome) {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                        }
                    } else {
                        // No neighbor on either side of slot 1 exists, so the center's biome fills
                        // it alone.
                        center.uvs[1] = GetUVFromBiome(center.biome);
                        center.colors[1] = GetColorFromBiome(center.biome);
                    }
                    // 2
                    if (n1 != null && n2 != null) {
                        // Slot 2 pairs n1 and n2. It shares n1 with slot 1, so a biome change in
                        // n1 shows up in both slots.
                        if (center.biome == n1.biome && center.biome == n2.biome) {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n1.biome) {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                        } else if (center.biome == n2.biome) {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                        } else {
                            // This is the thirds case for slot 2. As in slot 0, it counts a shared
                            // neighbor biome twice when n1 and n2 match each other but not the
                            // center.
                            center.uvs[2] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n1.biome) +
                                            GetThirdUVFromBiome(n2.biome);
                            center.colors[2] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n1.biome) +
                                               GetThirdColorFromBiome(n2.biome);
                        }
                    } else if (n1 != null) {
                        if (center.biome == n1.biome) {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                        }
                    } else if (n2 != null) {
                        if (center.biome == n2.biome) {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                        }
                    } else {
                        center.uvs[2] = GetUVFromBiome(center.biome);
                        center.colors[2] = GetColorFromBiome(center.biome);
                    }
                    // 3
                    if (n2 != null && n3 != null) {
                        // Slot 3 pairs n2 and n3, with the same four-way branch order as the slots
                        // before it.
                        if (center.biome == n2.biome && center.biome == n3.biome) {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n2.biome) {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                        } else if (center.biome == n3.biome) {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                        } else {
                            center.uvs[3] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n2.biome) +
                                            GetThirdUVFromBiome(n3.biome);
                            center.colors[3] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n2.biome) +
                                               GetThirdColorFromBiome(n3.biome);
                        }
                    } else if (n2 != null) {
                        if (center.biome == n2.biome) {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                        }
                    } else if (n3 != null) {
                        if (center.biome == n3.biome) {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                        }
                    } else {
                        center.uvs[3] = GetUVFromBiome(center.biome);
                        center.colors[3] = GetColorFromBiome(center.biome);
                    }
                    // 4
                    if (n3 != null && n4 != null) {
                        // Slot 4 pairs n3 and n4.
                        if (center.biome == n3.biome && center.biome == n4.biome) {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n3.biome) {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                        } else if (center.biome == n4.biome) {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                        } else {
                            center.uvs[4] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n3.biome) +
                                            GetThirdUVFromBiome(n4.biome);
                            center.colors[4] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n3.biome) +
                                               GetThirdColorFromBiome(n4.biome);
                        }
                    } else if (n3 != null) {
                        if (center.biome == n3.biome) {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                        }
                    } else if (n4 != null) {
                        if (center.biome == n4.biome) {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                        }
                    } else {
                        center.uvs[4] = GetUVFromBiome(center.biome);
                        center.colors[4] = GetColorFromBiome(center.biome);
                    }
                    // 5
                    if (n4 != null && n5 != null) {
                        // Slot 5 pairs n4 and n5, which closes the ring: n5 is also the first
                        // neighbor checked for slot 0.
                        if (center.biome == n4.biome && center.biome == n5.biome) {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        } else if (center.biome == n4.biome) {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                        } else if (center.biome == n5.biome) {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                        } else {
                            center.uvs[5] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n4.biome) +
                                            GetThirdUVFromBiome(n5.biome);
                            center.colors[5] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n4.biome) +
                                               GetThirdColorFromBiome(n5.biome);
                        }
                    } else if (n4 != null) {
                        if (center.biome == n4.biome) {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                        }
                    } else if (n5 != null) {
                        if (center.biome == n5.biome) {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        } else {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                        }
                    } else {
                        // If every neighbor were null, all six slots would reach their fallback
                        // branches and the cell would carry only its own biome in every slot.
                        center.uvs[5] = GetUVFromBiome(center.biome);
                        center.colors[5] = GetColorFromBiome(center.biome);
                    }

                    // Slot 6 takes no neighbor input and is always the center's full biome uv and
                    // color, whatever surrounds it.
                    center.uvs[6] = GetUVFromBiome(center.biome);
                    center.colors[6] = GetColorFromBiome(center.biome);
                    // Advance only after all seven slots are written. The next inner step reads
                    // the following entry of centers, and after the last column the next row
                    // continues from where this one ended.
                    index++;
                }
            }
        }

        /// <summary>
        /// Sets uvs of biomes (for custom generated maps)
        /// </summary>
        void SetTextureSplattingForCustomMap() {
            // Walks every element of centers instead of a width-by-height range, so the number of
            // cells processed is the size of centers, not width * height, and no index is needed.
            foreach (var center in centers) {
                // From here on, the per-cell work matches SetTextureSplatting line for line: the
                // same neighbor lookup, slot pairing and branch order. A change to the blend rule
                // has to be made in both methods, or generated and custom maps will diverge.
                var neighborHexes = center.GetNeighborsHex();
                // As in the generated-map pass, a null neighbor from GetCenter is never
                // dereferenced; every branch below tests for it before reading biome.
                var n0 = GetCenter(neighborHexes[0].x, neighborHexes[0].y);
                var n1 = GetCenter(neighborHexes[1].x, neighborHexes[1].y);
                var n2 = GetCenter(neighborHexes[2].x, neighborHexes[2].y);
                var n3 = GetCenter(neighborHexes[3].x, neighborHexes[3].y);
                var n4 = GetCenter(neighborHexes[4].x, neighborHexes[4].y);
                var n5 = GetCenter(neighborHexes[5].x, neighborHexes[5].y);

                // 0
                if (n5 != null && n0 != null) {
                    // Slot 0, with both n5 and n0 present: the full center biome when all three
                    // agree, halves when exactly one neighbor agrees, and thirds otherwise.
                    if (center.biome == n0.biome && center.biome == n5.biome) {
                        center.uvs[0] = GetUVFromBiome(center.biome);
                        center.colors[0] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n0.biome) {
                        // With center A, n0 A and n5 B, only n5 differs, so the slot sums the half
                        // helpers for A and B.
                        center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                        center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                    } else if (center.biome == n5.biome) {
                        // Only n5 agrees with the center here, so n0's biome fills the other half.
                        center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                        center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                    } else {
                        // Thirds are summed even when n0 and n5 share a biome that differs from
                        // the center; that shared biome's third is then added twice.
                        center.uvs[0] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n0.biome) +
                                        GetThirdUVFromBiome(n5.biome);
                        center.colors[0] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n0.biome) +
                                           GetThirdColorFromBiome(n5.biome);
                    }
                } else if (n0 != null) {
                    // n5 is null, so the two-way rule applies with n0 only.
                    if (center.biome == n0.biome) {
                        center.uvs[0] = GetUVFromBiome(center.biome);
                        center.colors[0] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                        center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                    }
                } else if (n5 != null) {
                    // n0 is null, so the two-way rule applies with n5 only.
                    if (center.biome == n5.biome) {
                        center.uvs[0] = GetUVFromBiome(center.biome);
                        center.colors[0] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                        center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                    }
                } else {
                    // Neither n5 nor n0 exists, so slot 0 is the center's biome alone.
                    center.uvs[0] = GetUVFromBiome(center.biome);
                    center.colors[0] = GetColorFromBiome(center.biome);
                }
                // 1
                if (n0 != null && n1 != null) {
                    // Slot 1 pairs n0 and n1.
                    if (center.biome == n0.biome && center.biome == n1.biome) {
                        center.uvs[1] = GetUVFromBiome(center.biome);
                        center.colors[1] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n0.biome) {
                        center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                        center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                    } else if (center.biome == n1.biome) {
                        center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                        center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                    } else {
                        center.uvs[1] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n0.biome) +
                                        GetThirdUVFromBiome(n1.biome);
                        center.colors[1] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n0.biome) +
                                           GetThirdColorFromBiome(n1.biome);
                    }
                } else if (n0 != null) {
                    // n1 is null, so only n0 blends into slot 1.
                    if (center.biome == n0.biome) {
                        center.uvs[1] = GetUVFromBiome(center.biome);
                        center.colors[1] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n0.biome);
                        center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n0.biome);
                    }
                } else if (n1 != null) {
                    if (center.biome == n1.biome) {
                        center.uvs[1] = GetUVFromBiome(center.biome);
                        center.colors[1] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                        center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                    }
                } else {
                    center.uvs[1] = GetUVFromBiome(center.biome);
                    center.colors[1] = GetColorFromBiome(center.biome);
                }
                // 2
                if (n1 != null && n2 != null) {
                    // Slot 2 pairs n1 and n2.
                    if (center.biome == n1.biome && center.biome == n2.biome) {
                        center.uvs[2] = GetUVFromBiome(center.biome);
                        center.colors[2] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n1.biome) {
                        center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                        center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                    } else if (center.biome == n2.biome) {
                        center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                        center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                    } else {
                        center.uvs[2] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n1.biome) +
                                        GetThirdUVFromBiome(n2.biome);
                        center.colors[2] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n1.biome) +
                                           GetThirdColorFromBiome(n2.biome);
                    }
                } else if (n1 != null) {
                    // n2 is null, so only n1 blends into slot 2.
                    if (center.biome == n1.biome) {
                        center.uvs[2] = GetUVFromBiome(center.biome);
                        center.colors[2] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n1.biome);
                        center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n1.biome);
                    }
                } else if (n2 != null) {
                    if (center.biome == n2.biome) {
                        center.uvs[2] = GetUVFromBiome(center.biome);
                        center.colors[2] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                        center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                    }
                } else {
                    center.uvs[2] = GetUVFromBiome(center.biome);
                    center.colors[2] = GetColorFromBiome(center.biome);
                }
                // 3
                if (n2 != null && n3 != null) {
                    // Slot 3 pairs n2 and n3.
                    if (center.biome == n2.biome && center.biome == n3.biome) {
                        center.uvs[3] = GetUVFromBiome(center.biome);
                        center.colors[3] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n2.biome) {
                        center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                        center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                    } else if (center.biome == n3.biome) {
                        center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                        center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                    } else {
                        center.uvs[3] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n2.biome) +
                                        GetThirdUVFromBiome(n3.biome);
                        center.colors[3] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n2.biome) +
                                           GetThirdColorFromBiome(n3.biome);
                    }
                } else if (n2 != null) {
                    // n3 is null, so only n2 blends into slot 3.
                    if (center.biome == n2.biome) {
                        center.uvs[3] = GetUVFromBiome(center.biome);
                        center.colors[3] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n2.biome);
                        center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n2.biome);
                    }
                } else if (n3 != null) {
                    if (center.biome == n3.biome) {
                        center.uvs[3] = GetUVFromBiome(center.biome);
                        center.colors[3] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                        center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                    }
                } else {
                    center.uvs[3] = GetUVFromBiome(center.biome);
                    center.colors[3] = GetColorFromBiome(center.biome);
                }
                // 4
                if (n3 != null && n4 != null) {
                    // Slot 4 pairs n3 and n4.
                    if (center.biome == n3.biome && center.biome == n4.biome) {
                        center.uvs[4] = GetUVFromBiome(center.biome);
                        center.colors[4] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n3.biome) {
                        center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                        center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                    } else if (center.biome == n4.biome) {
                        center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                        center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                    } else {
                        center.uvs[4] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n3.biome) +
                                        GetThirdUVFromBiome(n4.biome);
                        center.colors[4] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n3.biome) +
                                           GetThirdColorFromBiome(n4.biome);
                    }
                } else if (n3 != null) {
                    // n4 is null, so only n3 blends into slot 4.
                    if (center.biome == n3.biome) {
                        center.uvs[4] = GetUVFromBiome(center.biome);
                        center.colors[4] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n3.biome);
                        center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n3.biome);
                    }
                } else if (n4 != null) {
                    if (center.biome == n4.biome) {
                        center.uvs[4] = GetUVFromBiome(center.biome);
                        center.colors[4] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                        center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                    }
                } else {
                    center.uvs[4] = GetUVFromBiome(center.biome);
                    center.colors[4] = GetColorFromBiome(center.biome);
                }
                // 5
                if (n4 != null && n5 != null) {
                    // Slot 5 pairs n4 and n5, wrapping around to the n5 side that slot 0 also
                    // uses.
                    if (center.biome == n4.biome && center.biome == n5.biome) {
                        center.uvs[5] = GetUVFromBiome(center.biome);
                        center.colors[5] = GetColorFromBiome(center.biome);
                    } else if (center.biome == n4.biome) {
                        center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                        center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                    } else if (center.biome == n5.biome) {
                        center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                        center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                    } else {
                        // With center A, n4 B and n5 C, all three biomes contribute a third each.
                        // With n4 = n5 = B, B's third is added twice.
                        center.uvs[5] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(n4.biome) +
                                        GetThirdUVFromBiome(n5.biome);
                        center.colors[5] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(n4.biome) +
                                           GetThirdColorFromBiome(n5.biome);
                    }
                } else if (n4 != null) {
                    if (center.biome == n4.biome) {
                        center.uvs[5] = GetUVFromBiome(center.biome);
                        center.colors[5] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n4.biome);
                        center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n4.biome);
                    }
                } else if (n5 != null) {
                    if (center.biome == n5.biome) {
                        center.uvs[5] = GetUVFromBiome(center.biome);
                        center.colors[5] = GetColorFromBiome(center.biome);
                    } else {
                        center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(n5.biome);
                        center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(n5.biome);
                    }
                } else {
                    // Both of slot 5's neighbors are missing, so the slot keeps the center's
                    // biome.
                    center.uvs[5] = GetUVFromBiome(center.biome);
                    center.colors[5] = GetColorFromBiome(center.biome);
                }

                // Slot 6 again ignores neighbors and takes the center's own biome. No index
                // advance follows, because foreach supplies the next center directly.
                center.uvs[6] = GetUVFromBiome(center.biome);
                center.colors[6] = GetColorFromBiome(center.biome);
            }
        }
    }
}
