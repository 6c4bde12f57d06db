// Stand-in for XNA Game Studio 1.0's renderer (Microsoft.Xna.Framework.Graphics), written from XEngine's calls.
// Nothing is rendered: the device keeps a plain list of what it was asked to draw (DrawList), each item with
// the render target it went to, which a run or a test reads and empties. Effects are placeholders that answer
// every parameter and technique name and keep the values set on them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum CompareFunction { LessEqual }
    public enum TextureAddressMode { Wrap }
    public enum PrimitiveType { TriangleList }
    public enum ResourceUsage { WriteOnly }
    public enum ResourceManagementMode { Automatic }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Immediate = 1 }
    public enum SaveStateMode { SaveState = 1 }
    public enum SpriteEffects { None }

    /// <summary>One thing the device was asked to draw: Kind is Clear, Sprite, String, Mesh or Primitives.</summary>
    public class DrawnItem
    {
        public string Kind;
        public RenderTarget2D Target;
        public Color Color;
        public Texture2D Texture;
        public Rectangle Destination;
        public string Text;
        public Vector2 Position;
        public Effect Effect;
        public string Technique;
    }

    public class DisplayMode
    {
        private int width, height;
        internal DisplayMode(int width, int height) { this.width = width; this.height = height; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
    }

    public class GraphicsAdapter
    {
        private static GraphicsAdapter defaultAdapter = new GraphicsAdapter();
        /// <summary>
        /// The mode is fixed at 1920 by 1080, and SupportedDisplayModes gives only that one, unlike
        /// XNA, which reports the adapter's real current and supported modes.
        /// </summary>
        private DisplayMode mode = new DisplayMode(1920, 1080);

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }
        public DisplayMode CurrentDisplayMode { get { return mode; } }
        public IEnumerable<DisplayMode> SupportedDisplayModes { get { return new DisplayMode[] { mode }; } }
    }

    public struct Viewport
    {
        public int Width, Height;
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CompareFunction DepthBufferFunction { get; set; }
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { }
    }

    public class GraphicsDevice
    {
        private Viewport viewport;
        private RenderState renderState = new RenderState();
        private SamplerState[] samplerStates = { new SamplerState() };
        private VertexStream[] vertices = { new VertexStream() };
        private Texture2D[] textures = new Texture2D[1];
        private RenderTarget2D renderTarget;
        private List<DrawnItem> drawList = new List<DrawnItem>();

        internal GraphicsDevice(int width, int height)
        {
            viewport.Width = width;
            viewport.Height = height;
        }

        public Viewport Viewport { get { return viewport; } }
        public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }
        public RenderState RenderState { get { return renderState; } }
        public SamplerState[] SamplerStates { get { return samplerStates; } }
        public Texture2D[] Textures { get { return textures; } }
        public VertexStream[] Vertices { get { return vertices; } }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>What the device was asked to draw, in order; empty it with Clear().</summary>
        public List<DrawnItem> DrawList { get { return drawList; } }

        public void SetRenderTarget(int index, RenderTarget2D target) { renderTarget = target; }
        /// <summary>
        /// Resolving does nothing here, unlike XNA 1.0, where it copies the target's contents into
        /// the texture that GetTexture returns.
        /// </summary>
        public void ResolveRenderTarget(int index) { }

        public void Clear(Color color)
        {
            Record(new DrawnItem { Kind = "Clear", Color = color });
        }

        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            Record(new DrawnItem { Kind = "Primitives", Texture = textures[0] });
        }

        internal void Record(DrawnItem item)
        {
            item.Target = renderTarget;
            drawList.Add(item);
        }
    }

    public class Texture2D
    {
        private int width, height;
        internal Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
    }

    public class RenderTarget2D
    {
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice device, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(width, height);
        }

        public Texture2D GetTexture() { return texture; }

        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public struct VertexElement
    {
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public const int SizeInBytes = 20;
        /// <summary>
        /// The two elements are empty defaults, unlike XNA, whose elements describe the position
        /// and the texture coordinate.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[2];

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { }
    }

    /// <summary>Keeps the bytes set on it.</summary>
    public class VertexBuffer
    {
        private byte[] data = new byte[0];

        public VertexBuffer(GraphicsDevice device, Type vertexType, int elementCount, ResourceUsage usage, ResourceManagementMode mode) { }
        internal VertexBuffer() { }

        public void SetData<T>(T[] values) where T : struct
        {
            data = MemoryMarshal.AsBytes(values.AsSpan()).ToArray();
        }

        /// <summary>Reads elementCount elements, one every vertexStride bytes from offsetInBytes on.</summary>
        public void GetData<T>(int offsetInBytes, T[] values, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            for (int i = 0; i < elementCount; i++)
                values[startIndex + i] = MemoryMarshal.Read<T>(data.AsSpan(offsetInBytes + i * vertexStride, size));
        }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice device, Type indexType, int elementCount, ResourceUsage usage, ResourceManagementMode mode) { }
        /// <summary>
        /// The indices are dropped, unlike XNA, which stores them in the buffer.
        /// </summary>
        public void SetData<T>(T[] values) where T : struct { }
    }

    public class SpriteFont
    {
        private int lineSpacing;
        internal SpriteFont(int lineSpacing) { this.lineSpacing = lineSpacing; }
        public int LineSpacing { get { return lineSpacing; } }
    }

    public class SpriteBatch
    {
        private GraphicsDevice device;
        public SpriteBatch(GraphicsDevice device) { this.device = device; }
        public void Dispose() { }

        /// <summary>
        /// Begin and End keep no state, so Draw works here without Begin; XNA throws if Draw comes
        /// before Begin.
        /// </summary>
        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        public void Draw(Texture2D texture, Rectangle destination, Rectangle? source, Color color)
        {
            device.Record(new DrawnItem { Kind = "Sprite", Texture = texture, Destination = destination, Color = color });
        }

        public void Draw(Texture2D texture, Rectangle destination, Rectangle? source, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            // Rotation, origin, effects and layer depth are dropped and the item is recorded as
            // the plain Draw records it; both overloads ignore the source rectangle, which XNA
            // uses to crop the texture.
            Draw(texture, destination, source, color);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            device.Record(new DrawnItem { Kind = "String", Text = text, Position = position, Color = color });
        }
    }

    public class EffectParameter
    {
        private object value;

        public void SetValue(float value) { this.value = value; }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Texture2D value) { this.value = value; }

        public float GetValueSingle() { return (float)value; }
        public Vector3 GetValueVector3() { return (Vector3)value; }
        public Vector4 GetValueVector4() { return (Vector4)value; }
        public Matrix GetValueMatrix() { return (Matrix)value; }
        public Texture2D GetValueTexture2D() { return (Texture2D)value; }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                // XNA gives null for a parameter name the effect does not have.
                if (!parameters.ContainsKey(name))
                    parameters[name] = new EffectParameter();
                return parameters[name];
            }
        }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        private string name;
        private EffectPass[] passes = { new EffectPass() };
        internal EffectTechnique(string name) { this.name = name; }
        public string Name { get { return name; } }
        public EffectPass[] Passes { get { return passes; } }
    }

    public class EffectTechniqueCollection
    {
        private List<EffectTechnique> techniques = new List<EffectTechnique>();

        internal EffectTechniqueCollection() { techniques.Add(new EffectTechnique("Default")); }

        public EffectTechnique this[int index] { get { return techniques[index]; } }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique = techniques.Find(t => t.Name == name);
                // XNA gives null for an unknown technique name instead of adding it.
                if (technique == null)
                {
                    technique = new EffectTechnique(name);
                    techniques.Add(technique);
                }
                return technique;
            }
        }
    }

    public class Effect
    {
        private EffectParameterCollection parameters = new EffectParameterCollection();
        private EffectTechniqueCollection techniques = new EffectTechniqueCollection();

        internal Effect() { CurrentTechnique = techniques[0]; }

        public EffectParameterCollection Parameters { get { return parameters; } }
        public EffectTechniqueCollection Techniques { get { return techniques; } }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void End() { }
    }

    public class ModelMeshPart
    {
        private int numVertices;
        internal ModelMeshPart(int numVertices, Effect effect) { this.numVertices = numVertices; Effect = effect; }
        /// <summary>
        /// The stride of 12 and the zero offsets are fixed here; XNA takes these from the loaded
        /// model.
        /// </summary>
        public int VertexStride { get { return 12; } }
        public int StreamOffset { get { return 0; } }
        public int BaseVertex { get { return 0; } }
        public int NumVertices { get { return numVertices; } }
        public Effect Effect { get; set; }
    }

    public class ModelMesh
    {
        private GraphicsDevice device;
        private VertexBuffer vertexBuffer;
        private List<ModelMeshPart> meshParts = new List<ModelMeshPart>();

        internal ModelMesh(GraphicsDevice device, VertexBuffer vertexBuffer, ModelMeshPart part)
        {
            this.device = device;
            this.vertexBuffer = vertexBuffer;
            meshParts.Add(part);
        }

        public VertexBuffer VertexBuffer { get { return vertexBuffer; } }
        public List<ModelMeshPart> MeshParts { get { return meshParts; } }
        public List<Effect> Effects { get { return meshParts.ConvertAll(p => p.Effect); } }

        public void Draw()
        {
            foreach (ModelMeshPart part in meshParts)
                device.Record(new DrawnItem { Kind = "Mesh", Effect = part.Effect, Technique = part.Effect.CurrentTechnique.Name });
        }
    }

    public class Model
    {
        private List<ModelMesh> meshes = new List<ModelMesh>();
        internal Model(ModelMesh mesh) { meshes.Add(mesh); }
        public List<ModelMesh> Meshes { get { return meshes; } }
    }
}
