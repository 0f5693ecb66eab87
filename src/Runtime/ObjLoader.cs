/*
 * Parses OBJ text into Unity meshes, one per object or group name, or a single mesh under the key
 * "*" when groups are merged. Load reads the text line by line and fills shared position, UV and
 * normal lists. It hands each face to AddFace, which resolves the corner references and asks the
 * active Group for a vertex index for each corner before fanning the corners into triangles. Each
 * Group keeps its own vertex lists, and Build turns them into a Mesh only after the whole text has
 * been read.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace FortnitePirateToken.Runtime
{
    // Minimal Wavefront OBJ importer. Comment lines are skipped, along with smoothing groups,
    // materials and any other unknown directive.
    //
    // OBJ indices are 1-based, or negative counts from the end when relative. Every distinct
    // (position, UV, normal) reference becomes its own mesh vertex.
    //
    // With mergeGroups, faces belong to one mesh no matter how many o/g directives the file has.
    internal static class ObjLoader
    {
        /// <summary>
        /// Returns one mesh per group key. With mergeGroups the only key is "*"; otherwise faces
        /// before any o/g line, or under an o/g line with no name, go to "mesh".
        /// </summary>
        public static Dictionary<string, Mesh> Load(string text, bool mergeGroups = false)
        {
            var positions = new List<Vector3>();
            var uvs = new List<Vector2>();
            var normals = new List<Vector3>();

            var groups = new Dictionary<string, Group>();
            Group active = null;

            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;

                // A null separator array splits on any whitespace. Blank lines were skipped above,
                // so tokens[0] always exists.
                var tokens = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                switch (tokens[0])
                {
                    case "v": positions.Add(new Vector3(ParseFloat(tokens[1]), ParseFloat(tokens[2]), ParseFloat(tokens[3]))); break;
                    case "vt": uvs.Add(new Vector2(ParseFloat(tokens[1]), ParseFloat(tokens[2]))); break;
                    case "vn": normals.Add(new Vector3(ParseFloat(tokens[1]), ParseFloat(tokens[2]), ParseFloat(tokens[3]))); break;
                    case "o":
                    case "g":
                        active = GetGroup(groups, mergeGroups ? "*" : tokens.Length > 1 ? tokens[1] : "mesh");
                        break;
                    case "f":
                        if (active == null) active = GetGroup(groups, mergeGroups ? "*" : "mesh");
                        // Indices are resolved against the list sizes at this point, so a negative
                        // reference depends on how many elements came before this face.
                        AddFace(active, tokens, positions, uvs, normals);
                        break;
                }
            }

            var meshes = new Dictionary<string, Mesh>();
            foreach (var kvp in groups) meshes[kvp.Key] = kvp.Value.Build();
            return meshes;
        }

        private static Group GetGroup(Dictionary<string, Group> groups, string name)
        {
            if (!groups.TryGetValue(name, out var group)) groups[name] = group = new Group(name);
            return group;
        }

        private static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static void AddFace(Group group, string[] parts, List<Vector3> positions, List<Vector2> uvs, List<Vector3> normals)
        {
            // "f 1/1/1 2/2/2 3/3/3 4/4/4" - possibly more than three corners.
            var indices = new int[parts.Length - 1];
            for (var i = 1; i < parts.Length; i++)
            {
                var refs = parts[i].Split('/');
                // Resolve example with five positions: 3 becomes 2, and -1 becomes 4. A 0 becomes
                // 5, which is past the end, so the list access in Vertex throws.
                var v = Resolve(int.Parse(refs[0], CultureInfo.InvariantCulture), positions.Count);
                // A "v//n" corner splits into an empty middle part, so the UV index is -1, which
                // Vertex treats as absent.
                var t = refs.Length > 1 && refs[1].Length > 0 ? Resolve(int.Parse(refs[1], CultureInfo.InvariantCulture), uvs.Count) : -1;
                var n = refs.Length > 2 && refs[2].Length > 0 ? Resolve(int.Parse(refs[2], CultureInfo.InvariantCulture), normals.Count) : -1;
                indices[i - 1] = group.Vertex(v, t, n, positions, uvs, normals);
            }

            // Fan triangulation around corner 0: a quad a b c d gives (a, c, b) and (a, d, c).
            // Each triangle reverses the file's corner order, which undoes the winding flip caused
            // by the X mirror. Faces with fewer than three corners add nothing.
            for (var i = 1; i < indices.Length - 1; i++)
            {
                group.Triangles.Add(indices[0]);
                group.Triangles.Add(indices[i + 1]);
                group.Triangles.Add(indices[i]);
            }
        }

        // Negative indices count back from the most recently declared element.
        private static int Resolve(int index, int count) => index > 0 ? index - 1 : count + index;

        private sealed class Group
        {
            public readonly string Name;
            public readonly List<int> Triangles = new List<int>();
            private readonly List<Vector3> _vertices = new List<Vector3>();
            private readonly List<Vector2> _uvs = new List<Vector2>();
            private readonly List<Vector3> _normals = new List<Vector3>();
            /// <summary>
            /// Maps a resolved (position, UV, normal) triple to its index within this group only,
            /// so the same triple used in another group gets its own vertex.
            /// </summary>
            private readonly Dictionary<(int, int, int), int> _lookup = new Dictionary<(int, int, int), int>();
            private bool _hasUv, _hasNormals;

            public Group(string name) { Name = name; }

            public int Vertex(int v, int t, int n, List<Vector3> positions, List<Vector2> uvs, List<Vector3> normals)
            {
                // Positions and normals are mirrored on X.
                var key = (v, t, n);
                if (_lookup.TryGetValue(key, out var existing)) return existing;

                var p = positions[v];
                _vertices.Add(new Vector3(-p.x, p.y, p.z));

                // A placeholder is added even when a corner has no UV, so the three lists stay the
                // same length. If any vertex in the group has a UV, these zeros are uploaded with
                // the rest.
                if (t >= 0)
                {
                    _hasUv = true;
                    _uvs.Add(uvs[t]);
                }
                else _uvs.Add(Vector2.zero);

                // Corners without a normal get up as a filler. This filler is kept whenever at
                // least one vertex in the group brought its own normal.
                if (n >= 0)
                {
                    _hasNormals = true;
                    var nrm = normals[n];
                    _normals.Add(new Vector3(-nrm.x, nrm.y, nrm.z));
                }
                else _normals.Add(Vector3.up);

                var index = _vertices.Count - 1;
                _lookup[key] = index;
                return index;
            }

            public Mesh Build()
            {
                var mesh = new Mesh { name = Name };
                // The index format must be switched before SetTriangles so that indices beyond the
                // 16-bit range can be stored.
                if (_vertices.Count > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                mesh.SetVertices(_vertices);
                if (_hasUv) mesh.SetUVs(0, _uvs);
                mesh.SetTriangles(Triangles, 0);
                // RecalculateNormals reads the triangles, so it has to run after SetTriangles.
                if (_hasNormals) mesh.SetNormals(_normals);
                else mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                return mesh;
            }
        }
    }
}
