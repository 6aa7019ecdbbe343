// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Content): loads plain-text placeholder .xnb files.
// Formats: Texture2D, SpriteFont = empty file; SoundEffect, Video = duration in seconds (invariant culture);
// Effect = one line per pass; any other type = one asset name per line, loaded into its [ContentSerializer] dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Content
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerAttribute : Attribute { }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; } = "";

        public ContentManager(IServiceProvider serviceProvider) { ServiceProvider = serviceProvider; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            lock (loaded) if (loaded.TryGetValue(assetName, out asset)) return (T)asset;
            string[] lines;
            string path = Path.Combine(StorageContainer.TitleLocation, RootDirectory, assetName.Replace('\\', '/') + ".xnb");
            try { lines = File.ReadAllLines(path); }
            catch (Exception e) { throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.", e); }
            lines = lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            asset = Read(typeof(T), assetName, lines);
            lock (loaded) loaded[assetName] = asset;
            return (T)asset;
        }

        object Read(Type type, string assetName, string[] lines)
        {
            // Textures and fonts carry no data here and effects only a pass count, whereas XNA
            // reads pixels, glyphs and shader code from the binary .xnb files.
            if (type == typeof(Texture2D)) return new Texture2D { Name = assetName };
            if (type == typeof(SpriteFont)) return new SpriteFont();
            if (type == typeof(SoundEffect)) return new SoundEffect(Seconds(lines));
            if (type == typeof(Video)) return new Video(assetName, Seconds(lines));
            if (type == typeof(Effect))
            {
                var effect = new Effect();
                foreach (string l in lines) effect.CurrentTechnique.Passes.Add(new EffectPass());
                return effect;
            }
            // As XNA's reflective reader: fill the [ContentSerializer] dictionary with the named assets.
            object obj = Activator.CreateInstance(type);
            // Only fields marked [ContentSerializer] are filled, each taken as a two-argument
            // generic dictionary keyed by asset name; XNA's reader instead deserializes the type's
            // members from the binary file.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (!f.IsDefined(typeof(ContentSerializerAttribute), false)) continue;
                Type itemType = f.FieldType.GetGenericArguments()[1];
                IDictionary items = (IDictionary)Activator.CreateInstance(f.FieldType);
                MethodInfo load = typeof(ContentManager).GetMethod("Load").MakeGenericMethod(itemType);
                foreach (string name in lines)
                {
                    try { items[name] = load.Invoke(this, new object[] { name }); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                }
                f.SetValue(obj, items);
            }
            return obj;
        }

        static TimeSpan Seconds(string[] lines)
        {
            return TimeSpan.FromSeconds(lines.Length == 0 ? 0 : double.Parse(lines[0], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only drops the cache; XNA's Unload also disposes the loaded assets.
        /// </summary>
        public virtual void Unload() { lock (loaded) loaded.Clear(); }
        public void Dispose() { Unload(); }
    }
}
