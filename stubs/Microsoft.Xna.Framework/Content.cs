// Stand-in for XNA Game Studio 1.0's content pipeline (Microsoft.Xna.Framework.Content), written from XEngine's calls.
// Load<T>(asset) opens <asset>.xnb under the program's folder and hands it to the ContentTypeReader<T> found for T
// in the loaded assemblies. Stand-in payloads, no XNB header: XmlDocument - the XML text; Texture2D and Effect -
// an empty file (blank placeholder art); SpriteFont - its line spacing; Model - one vertex position "x y z" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ContentReader : BinaryReader
    {
        private GraphicsDevice device;
        internal ContentReader(Stream input, GraphicsDevice device) : base(input, Encoding.UTF8) { this.device = device; }
        internal GraphicsDevice GraphicsDevice { get { return device; } }
    }

    public abstract class ContentTypeReader<T>
    {
        protected internal abstract T Read(ContentReader input, T existingInstance);
    }

    public class ContentManager
    {
        private IServiceProvider services;
        private Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider services) { this.services = services; }

        public T Load<T>(string assetName)
        {
            object asset;
            if (loaded.TryGetValue(assetName, out asset))
                return (T)asset;

            string path = Path.Combine(AppContext.BaseDirectory, assetName.Replace('\\', '/') + ".xnb");
            FileStream stream;
            try
            {
                stream = File.OpenRead(path);
            }
            catch (IOException e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.", e);
            }

            GraphicsDeviceManager manager = (GraphicsDeviceManager)services.GetService(typeof(GraphicsDeviceManager));
            using (ContentReader reader = new ContentReader(stream, manager == null ? null : manager.GraphicsDevice))
                asset = FindReader<T>().Read(reader, default(T));
            loaded[assetName] = asset;
            return (T)asset;
        }

        /// <summary>
        /// Only forgets the cached assets; XNA's Unload also disposes the disposable assets it
        /// loaded.
        /// </summary>
        public void Unload() { loaded.Clear(); }

        private static Dictionary<Type, object> readers = new Dictionary<Type, object>();

        private static ContentTypeReader<T> FindReader<T>()
        {
            object reader;
            if (readers.TryGetValue(typeof(T), out reader))
                return (ContentTypeReader<T>)reader;
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                    if (type != null && !type.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(type))
                    {
                        readers[typeof(T)] = reader = Activator.CreateInstance(type, true);
                        return (ContentTypeReader<T>)reader;
                    }
            }
            throw new ContentLoadException("No ContentTypeReader for " + typeof(T).Name, null);
        }
    }

    internal class Texture2DReader : ContentTypeReader<Texture2D>
    {
        /// <summary>
        /// The file's bytes are ignored and a 0 by 0 texture is returned, unlike XNA, which builds
        /// the texture from the data in the file.
        /// </summary>
        protected internal override Texture2D Read(ContentReader input, Texture2D existingInstance) { return new Texture2D(0, 0); }
    }

    internal class EffectReader : ContentTypeReader<Effect>
    {
        /// <summary>
        /// Ignores the file and returns an empty Effect, unlike XNA, which builds the effect from
        /// the compiled code stored in the file.
        /// </summary>
        protected internal override Effect Read(ContentReader input, Effect existingInstance) { return new Effect(); }
    }

    internal class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected internal override SpriteFont Read(ContentReader input, SpriteFont existingInstance)
        {
            return new SpriteFont(int.Parse(new StreamReader(input.BaseStream).ReadToEnd().Trim(), CultureInfo.InvariantCulture));
        }
    }

    internal class ModelReader : ContentTypeReader<Model>
    {
        protected internal override Model Read(ContentReader input, Model existingInstance)
        {
            List<Vector3> positions = new List<Vector3>();
            StreamReader text = new StreamReader(input.BaseStream);
            string line;
            while ((line = text.ReadLine()) != null)
            {
                string[] xyz = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (xyz.Length == 3)
                    positions.Add(new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture),
                        float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture)));
            }

            VertexBuffer vertices = new VertexBuffer();
            vertices.SetData(positions.ToArray());
            return new Model(new ModelMesh(input.GraphicsDevice, vertices, new ModelMeshPart(positions.Count, new Effect())));
        }
    }
}
