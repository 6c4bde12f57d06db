/*
 * Draws a texture on a unit square centred on the origin in the XY plane, using a shader loaded
 * from a separate asset. LoadGraphicsContent loads the texture, builds the vertex buffer, the
 * index buffer and the vertex declaration, and loads the shader; all of this must happen before
 * Render. Render binds these resources inside each pass of the shader's current technique with
 * alpha blending and alpha testing on. Nothing is drawn in shadow mode.
 */
using Alrotec.XEngine.Rendering.Interfaces;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Rendering.Objects
{
    public class TexturedQuad: Entity, ILoadable, IRenderable
    {
        private string textureAsset;
        private string shaderAsset;
        private Texture2D texture;
        private Shader shader;
        private VertexBuffer myVertices;
        private IndexBuffer myIndices;
        private VertexDeclaration declaration;

        public Shader Shader
        {
            get { return shader; }
        }

        public TexturedQuad(string textureAsset, string shaderAsset)
        {
            this.textureAsset = textureAsset;
            this.shaderAsset = shaderAsset;
        }

        public void LoadGraphicsContent(GraphicsDevice myDevice, ContentManager myLoader)
        {
            texture = myLoader.Load<Texture2D>(textureAsset);

            // The corners sit at ±0.5, and the texture coordinates run from (0,0) at the top left
            // to (1,1) at the bottom right, so the image appears upright with V growing downward.
            VertexPositionTexture[] vertices =
            {
                new VertexPositionTexture(new Vector3( -0.5f,  0.5f, 0.0f), new Vector2(0.0f, 0.0f)),
                new VertexPositionTexture(new Vector3(  0.5f,  0.5f, 0.0f), new Vector2(1.0f, 0.0f)),
                new VertexPositionTexture(new Vector3( -0.5f, -0.5f, 0.0f), new Vector2(0.0f, 1.0f)),
                new VertexPositionTexture(new Vector3(  0.5f, -0.5f, 0.0f), new Vector2(1.0f, 1.0f))
            };

            // Triangles 0-1-2 and 1-3-2 share the diagonal from vertex 1 to vertex 2, and both
            // wind clockwise when seen from +Z.
            int[] indices = { 0, 1, 2, 1, 3, 2 };

            myVertices = new VertexBuffer(myDevice, typeof(VertexPositionTexture), 4, ResourceUsage.WriteOnly, ResourceManagementMode.Automatic);
            myVertices.SetData(vertices);

            // Indices are 32-bit because the buffer is typed as int to match the index array.
            myIndices = new IndexBuffer(myDevice, typeof(int), 6, ResourceUsage.WriteOnly, ResourceManagementMode.Automatic);
            myIndices.SetData(indices);

            declaration = new VertexDeclaration(myDevice, VertexPositionTexture.VertexElements);

            shader = new Shader(shaderAsset);
            shader.LoadGraphicsContent(myDevice, myLoader);
        }

        public void Render(Matrix worldMatrix, GraphicsDevice myDevice, bool isShadowMode)
        {
            if (!isShadowMode)
            {
                // Parameters are injected before Begin so that the passes start with this quad's
                // world matrix.
                shader.InjectParameters(worldMatrix);

                // SaveState makes End restore the device state, so the alpha settings below do not
                // carry over to later draws.
                shader.Effect.Begin(SaveStateMode.SaveState);
                myDevice.RenderState.AlphaBlendEnable = true;
                myDevice.RenderState.AlphaTestEnable = true;
                foreach (EffectPass pass in shader.Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    myDevice.VertexDeclaration = declaration;
                    myDevice.Textures[0] = texture;
                    myDevice.Vertices[0].SetSource(myVertices, 0, VertexPositionTexture.SizeInBytes);
                    myDevice.Indices = myIndices;

                    // The arguments are base vertex 0, minimum index 0, 4 vertices, start index 0
                    // and 2 triangles, which consume all 6 indices.
                    myDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                    pass.End();
                }
                shader.Effect.End();
            }
        }
    }
}
