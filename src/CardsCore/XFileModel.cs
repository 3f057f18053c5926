using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Utilities;

namespace CardsCore
{
    /// <summary>
    /// A textured model read from a DirectX .x file (text format): its mesh, texture coordinates
    /// and texture, drawn in the world with the current transform.
    /// </summary>
    public class XFileModel
    {
        public class XFileOptions
        {
            /// <summary>Axes kept as read; an axis set to false is mirrored.</summary>
            public BVector3d BNa = new BVector3d(true, true, true);
        }

        /// <summary>Gives the path of a texture file the model names but that is not found.</summary>
        public delegate string XFileProgressCallback(XFileModel xfile, int context, string precedingPath, string missingFile);

        private readonly DisplayProfile profile;
        private Mesh mesh;
        private Texture texture;
        private Vector3[][] triangles;
        private Vector2[][] coords;

        public XFileModel(DisplayProfile displayProfile)
        {
            profile = displayProfile;
        }

        /// <summary>
        /// Reads folder/file: the vertices (scaled, mirrored per options), the faces (as triangle
        /// fans), the texture coordinates and the texture the file names.
        /// </summary>
        public bool A(string folder, string file, Vector3 scale, XFileOptions options, bool alphaBlend, Texture.RenderPass pass, XFileProgressCallback resolveTexture)
        {
            C();
            string path = folder == null ? file : Path.Combine(folder, file ?? "");
            if (file == null || !File.Exists(path))
            {
                Log2.LogStep("No model file " + path);
                return false;
            }
            string text = File.ReadAllText(path);
            int meshAt = IndexOfBlock(text, "Mesh");
            if (meshAt < 0)
            {
                Log2.LogStep("No mesh in " + path);
                return false;
            }
            List<float> numbers = ReadNumbers(text, meshAt);
            int at = 0;
            int vertexCount = (int)numbers[at++];
            Vector3 mirror = new Vector3(options?.BNa.X == false ? -1f : 1f, options?.BNa.Y == false ? -1f : 1f, options?.BNa.Z == false ? -1f : 1f);
            Vector3[] vertices = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                vertices[i] = new Vector3(numbers[at], numbers[at + 1], numbers[at + 2]) * scale * mirror;
                at += 3;
            }
            List<int[]> triangles = new List<int[]>();
            int faceCount = (int)numbers[at++];
            for (int f = 0; f < faceCount; f++)
            {
                int corners = (int)numbers[at++];
                for (int c = 2; c < corners; c++)
                {
                    triangles.Add(new[] { (int)numbers[at], (int)numbers[at + c - 1], (int)numbers[at + c] });
                }
                at += corners;
            }
            Vector2[] uvs = null;
            int uvAt = IndexOfBlock(text, "MeshTextureCoords");
            if (uvAt >= 0)
            {
                List<float> uvNumbers = ReadNumbers(text, uvAt);
                uvs = new Vector2[(int)uvNumbers[0]];
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(uvNumbers[1 + i * 2], uvNumbers[2 + i * 2]);
                }
            }
            Match name = Regex.Match(text, "TextureFilename\\s*\\{\\s*\"([^\"]*)\"");
            if (name.Success)
            {
                string textureFile = Path.Combine(Path.GetDirectoryName(path) ?? "", name.Groups[1].Value);
                if (!File.Exists(textureFile) && resolveTexture != null)
                {
                    textureFile = resolveTexture(this, 0, folder, Path.GetFileName(name.Groups[1].Value));
                }
                SetTexture(0, textureFile, alphaBlend, pass, true);
            }
            this.triangles = new Vector3[triangles.Count][];
            this.coords = new Vector2[triangles.Count][];
            for (int t = 0; t < triangles.Count; t++)
            {
                int[] tri = triangles[t];
                this.triangles[t] = new[] { vertices[tri[0]], vertices[tri[1]], vertices[tri[2]] };
                if (uvs != null && tri[0] < uvs.Length && tri[1] < uvs.Length && tri[2] < uvs.Length)
                {
                    this.coords[t] = new[] { uvs[tri[0]], uvs[tri[1]], uvs[tri[2]] };
                }
            }
            BuildMesh();
            return true;
        }

        /// <summary>Loads the texture the model is drawn with (the model has one, index 0).</summary>
        public bool SetTexture(int index, string file, bool alphaBlend, Texture.RenderPass pass, bool replace)
        {
            if (index != 0)
            {
                Log2.LogStep("Bad texture index " + index);
                return false;
            }
            if (texture != null && !replace)
            {
                return true;
            }
            Texture loaded = new Texture(profile);
            if (!loaded.A(file, alphaBlend, pass))
            {
                return false;
            }
            texture?.Dispose();
            texture = loaded;
            BuildMesh();
            return true;
        }

        private void BuildMesh()
        {
            if (triangles == null)
            {
                return;
            }
            mesh?.Release();
            mesh = new Mesh(profile, Mesh.MeshKind.Triangles, triangles.Length, texture);
            for (int t = 0; t < triangles.Length; t++)
            {
                mesh.a(t, triangles[t][0], triangles[t][1], triangles[t][2]);
                if (coords[t] != null)
                {
                    mesh.A(t, coords[t][0], coords[t][1], coords[t][2]);
                }
            }
        }

        /// <summary>Draws the model in the world.</summary>
        public void B()
        {
            mesh?.D();
        }

        /// <summary>Frees the mesh and texture.</summary>
        public void C()
        {
            mesh?.Release();
            mesh = null;
            texture?.Dispose();
            texture = null;
            triangles = null;
            coords = null;
        }

        /// <summary>Where the first data block of that kind starts (template declarations are skipped).</summary>
        private static int IndexOfBlock(string text, string block)
        {
            foreach (Match m in Regex.Matches(text, "(template\\s+)?\\b" + block + "(\\s+\\w+)?\\s*\\{"))
            {
                if (!m.Groups[1].Success)
                    return m.Index + m.Length;
            }
            return -1;
        }

        /// <summary>The numbers of a block, up to its closing brace (nested blocks end it).</summary>
        private static List<float> ReadNumbers(string text, int start)
        {
            List<float> numbers = new List<float>();
            int end = text.IndexOfAny(new[] { '{', '}' }, start);
            string body = end < 0 ? text.Substring(start) : text.Substring(start, end - start);
            foreach (Match m in Regex.Matches(body, "-?\\d+(\\.\\d+)?([eE][-+]?\\d+)?"))
            {
                numbers.Add(float.Parse(m.Value, CultureInfo.InvariantCulture));
            }
            return numbers;
        }
    }
}
