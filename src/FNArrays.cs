/*
 * Builds geometry in managed lists and draws it straight from client memory. The lists hold two
 * floats of position and four of colour for each vertex, two texture coordinates when the shader
 * is textured, and 16-bit indices. Alloc or AllocRects empties the lists and reserves room.
 * AddVertex appends vertices and returns their indices, which AddRectIndices turns into triangles.
 * Draw then copies each list to an array, pins it, points a shader attribute at it and issues one
 * draw call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Vertices, texture coordinates, colours and indices kept in managed memory and drawn from
    /// client memory with a shader.
    /// </summary>
    public class FNArrays : IDisposable
    {
        /// <summary>
        /// Its Textured flag decides whether texture coordinates are reserved, bound and sent.
        /// </summary>
        protected FNShader shader;
        /// <summary>
        /// Cast to PrimitiveType when drawing.
        /// </summary>
        protected BeginMode mode;
        protected List<float> vertices, texCoords, colors;
        /// <summary>
        /// 16-bit indices can only reach vertices 0 to 65535.
        /// </summary>
        protected List<ushort> indices;

        /// <summary>
        /// capacity counts vertices; the lists reserve two or four floats for each.
        /// </summary>
        protected FNArrays(FNShader shader, BeginMode mode, int capacity)
        {
            this.shader = shader;
            this.mode = mode;
            vertices = new List<float>(capacity * 2);
            texCoords = new List<float>(shader.Textured ? capacity * 2 : 0);
            colors = new List<float>(capacity * 4);
            indices = new List<ushort>();
        }

        public static FNArrays Create(FNShader shader, BeginMode mode, int capacity)
        {
            return new FNArrays(shader, mode, capacity);
        }

        /// <summary>
        /// The texture drawn with the texture shader.
        /// </summary>
        internal FNBitmap Texture { get; set; }

        /// <summary>
        /// Empties the arrays and makes room for the given numbers of elements.
        /// </summary>
        public void Alloc(int vertexCount, int texCoordCount, int colorCount, int indexCount)
        {
            // Clears first, and capacity only ever grows, so one array can be refilled each frame
            // without shrinking.
            Clear();
            vertices.Capacity = Math.Max(vertices.Capacity, vertexCount * 2);
            texCoords.Capacity = Math.Max(texCoords.Capacity, texCoordCount * 2);
            colors.Capacity = Math.Max(colors.Capacity, colorCount * 4);
            indices.Capacity = Math.Max(indices.Capacity, indexCount);
        }

        /// <summary>
        /// Empties the arrays and makes room for the given number of rectangles, four vertices and
        /// six indices each.
        /// </summary>
        public void AllocRects(int rects, bool withTexCoords, bool withColors)
        {
            // Example: 3 rectangles reserve 12 vertices and 18 indices.
            Alloc(rects * 4, withTexCoords ? rects * 4 : 0, withColors ? rects * 4 : 0, rects * 6);
        }

        /// <summary>
        /// Adds a vertex and returns its index.
        /// </summary>
        public uint AddVertex(float x, float y, Color color)
        {
            vertices.Add(x);
            vertices.Add(y);
            // Colour bytes become 0..1 floats; an alpha of 255 becomes 1.0.
            colors.Add(color.R / 255f);
            colors.Add(color.G / 255f);
            colors.Add(color.B / 255f);
            colors.Add(color.A / 255f);
            // The new pair's index: after the first vertex the list holds 2 floats, giving 0.
            return (uint)(vertices.Count / 2 - 1);
        }

        /// <summary>
        /// Adds a textured vertex and returns its index.
        /// </summary>
        internal uint AddVertex(float x, float y, float u, float v, Color color)
        {
            // Added before the position, so the nth coordinate pair matches the nth vertex as long
            // as every vertex of a textured array goes through this overload.
            texCoords.Add(u);
            texCoords.Add(v);
            return AddVertex(x, y, color);
        }

        /// <summary>
        /// Adds the two triangles of the rectangle whose four vertices start at baseIndex.
        /// </summary>
        public void AddRectIndices(uint baseIndex)
        {
            var b = (ushort)baseIndex;
            // For base 4 this gives 4,5,6 and 4,6,7: two triangles sharing the diagonal, provided
            // the four vertices were added in order around the rectangle.
            indices.AddRange(new ushort[] { b, (ushort)(b + 1), (ushort)(b + 2), b, (ushort)(b + 2), (ushort)(b + 3) });
        }

        public void Clear()
        {
            vertices.Clear();
            texCoords.Clear();
            colors.Clear();
            indices.Clear();
        }

        internal int VertexCount
        {
            get { return vertices.Count / 2; }
        }

        public void Draw(Matrix4 modelViewMatrix)
        {
            // Does nothing when the array is empty, or when a textured shader has no texture to
            // bind.
            if (VertexCount == 0 || (shader.Textured && Texture == null)) return;
            shader.Use(modelViewMatrix);
            if (shader.Textured)
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                Texture.Bind();
            }
            // GL reads client memory during the draw call, so each array stays pinned until the
            // finally block frees it.
            var handles = new List<GCHandle>();
            try
            {
                SetAttribute(FNShader.PositionAttribute, 2, vertices.ToArray(), handles);
                SetAttribute(FNShader.ColorAttribute, 4, colors.ToArray(), handles);
                if (shader.Textured) SetAttribute(FNShader.TexCoordAttribute, 2, texCoords.ToArray(), handles);
                // With indices, triangles come from DrawElements; without them, the vertices are
                // drawn in order with DrawArrays.
                if (indices.Count > 0)
                {
                    var handle = GCHandle.Alloc(indices.ToArray(), GCHandleType.Pinned);
                    handles.Add(handle);
                    GL.DrawElements((PrimitiveType)mode, indices.Count, DrawElementsType.UnsignedShort, handle.AddrOfPinnedObject());
                }
                else
                {
                    GL.DrawArrays((PrimitiveType)mode, 0, VertexCount);
                }
            }
            finally
            {
                // All three attributes are disabled, even the texture one when it was never
                // enabled, so the next draw starts with none enabled.
                GL.DisableVertexAttribArray(FNShader.PositionAttribute);
                GL.DisableVertexAttribArray(FNShader.ColorAttribute);
                GL.DisableVertexAttribArray(FNShader.TexCoordAttribute);
                foreach (var handle in handles) handle.Free();
            }
        }

        private static void SetAttribute(int index, int size, float[] values, List<GCHandle> handles)
        {
            var handle = GCHandle.Alloc(values, GCHandleType.Pinned);
            handles.Add(handle);
            GL.EnableVertexAttribArray(index);
            // A stride of 0 means the values are tightly packed, size floats per vertex.
            GL.VertexAttribPointer(index, size, VertexAttribPointerType.Float, false, 0, handle.AddrOfPinnedObject());
        }

        public void Dispose()
        {
            // Only empties the lists and drops the texture reference.
            Clear();
            Texture = null;
        }
    }
}
