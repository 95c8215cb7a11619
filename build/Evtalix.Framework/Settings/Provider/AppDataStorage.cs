/*
 * Stores each settings group as an indented JSON file named key.settings in FolderName, and keeps
 * parsed dictionaries in an in-memory cache per key. Save removes the key's cache entry and then
 * writes the file. Load returns the cached dictionary if there is one; otherwise it reads and
 * parses the file and caches what it finds. Load accepts both a JSON object and an older
 * list-of-pairs layout, and rewrites the older layout as an object. Errors are logged rather than
 * thrown, and a failed Load returns an empty dictionary.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Evtalix.Framework.Settings.Provider
{
	public class AppDataStorage : ISettingsStorage
	{
		private static readonly Logger _logger = LogManager.GetLogger("AppDataStorage");
		/// <summary>
		/// Keyed by settings key; Load returns these same dictionary instances to its callers.
		/// </summary>
		ConcurrentDictionary<string, Dictionary<string, string>> _cache = new ConcurrentDictionary<string, Dictionary<string,string>>();
		public string FolderName { get; }

		private JsonSerializer _serializer;

		public AppDataStorage(string folderName)
		{
			FolderName = folderName;

			_serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings() {Formatting = Formatting.Indented});
		}

		protected void WriteTextFile(string filename, string fileContents)
		{
			var sn = FolderName;
			
			// The folder is created on the first write; Directory.CreateDirectory also creates any
			// missing parent folders.
			if (!Directory.Exists(sn))
			{
				_logger.Trace($"Folder created at {sn}");
				Directory.CreateDirectory(sn);
			}

			File.WriteAllText(Path.Combine(sn, filename), fileContents);
		}

		protected string ReadTextFile(string filename)
		{
			var filePath = Path.Combine(FolderName, filename);

			if (File.Exists(filePath))
			{
				return File.ReadAllText(filePath);
			}

			// A missing file yields null, which Load treats as "no settings" and answers with an
			// empty dictionary.
			_logger.Trace($"No settings found at {filePath}");

			return null;
		}

		public void Save(string key, Dictionary<string, string> settings)
		{
			var filename = $"{key}.settings";

			try
			{
				Dictionary<string, string> cachedValue;
				// The cache entry is removed before the write, so the next Load rereads the file,
				// even if the write below fails.
				_cache.TryRemove(key, out cachedValue);
			
				var fileContents = JsonConvert.SerializeObject(settings, Formatting.Indented);
				WriteTextFile(filename, fileContents);
			}
			catch (System.Exception e)
			{
				_logger.Error(e, $"Error while serializing '{key}' settings.");
			}
		}

		public Dictionary<string, string> Load(string key)
		{
			Dictionary<string, string> cachedValue;
			
			try
			{
				if (_cache.TryGetValue(key, out cachedValue))
				{
					return cachedValue;
				}
				
				var text = ReadTextFile($"{key}.settings");

				if (!string.IsNullOrEmpty(text))
				{
					// try to Deserialize using a Dictionary structure first.
					try
					{
						var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);

						// An empty object such as {} gives Count 0, is not cached here, and falls
						// through to the list parse below.
						if (dict.Count > 0)
						{
							_cache[key] = dict;
								
							return dict;
						}
					}
					catch(JsonSerializationException)
					{
						_logger.Warn($"Failed to deserialize {key} settings using dictionary format.");
					}

					// if that failed because we had the old format
					// deserialize it into a List first then convert that into
					// a Dictionary since that is the format expected by SettingsProvider.
					_logger.Debug($"Using key-value format to deserialize {key} settings.");
					
					// The old layout is a JSON array of Key/Value objects: for example,
					// [{"Key":"A","Value":"1"}] becomes the dictionary {A: 1}.
					var list = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(text);

					var retDict = new Dictionary<string, string>();

					foreach (var item in list)
					{
						// If a key appears twice, the later pair overwrites the earlier one.
						retDict[item.Key] = item.Value;
					}

					// finally resave them using the new format.
					Save(key, retDict);

					// The cache must be set after Save, because Save removes this key's cache
					// entry.
					_cache[key] = retDict;
						
					return retDict;
				}
			}
			catch (System.Exception e)
			{
				_logger.Error(e, $"Error while deserializing {key} settings.");
			}

			// Any path that found nothing or failed clears the key's cache entry and hands back a
			// fresh empty dictionary, which is not cached.
			_cache.TryRemove(key, out cachedValue);
			
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// After this call, the next Load of every key reads its file again.
		/// </summary>
		internal void ClearCache()
		{
			_cache.Clear();
		}
	}
}
