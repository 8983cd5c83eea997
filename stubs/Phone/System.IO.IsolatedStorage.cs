// Stands in for the phone's IsolatedStorageSettings: the app's settings, kept by Save in a file of
// the app's isolated store (the framework's own IsolatedStorageFile), so they last between launches.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings mApplicationSettings;
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (mApplicationSettings == null)
                    mApplicationSettings = Load();
                return mApplicationSettings;
            }
        }

        public object this[string key]
        {
            get { return mValues[key]; }
            set { mValues[key] = value; }
        }

        public void Add(string key, object value)
        {
            mValues.Add(key, value);
        }

        public bool Contains(string key)
        {
            return mValues.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return mValues.Remove(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            if (mValues.TryGetValue(key, out object found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        // Each value is kept with its type, so a Guid comes back as a Guid.
        public void Save()
        {
            var stored = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> pair in mValues)
                stored[pair.Key] = new[] { pair.Value.GetType().AssemblyQualifiedName, JsonConvert.SerializeObject(pair.Value) };
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
                writer.Write(JsonConvert.SerializeObject(stored));
        }

        /// <summary>
        /// Drops the loaded settings, so the next read of ApplicationSettings loads the file again
        /// as a fresh launch would; the phone's class has no such member.
        /// </summary>
        internal static void Forget()
        {
            mApplicationSettings = null;
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return settings;
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    var stored = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(reader.ReadToEnd());
                    foreach (KeyValuePair<string, string[]> pair in stored)
                        settings.mValues[pair.Key] = JsonConvert.DeserializeObject(pair.Value[1], Type.GetType(pair.Value[0]));
                }
            }
            return settings;
        }
    }
}
