using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using PtxUtils;
using PtxUtils.Files;

namespace NetLoc
{
	/// <summary>
	/// A data structure representing the localization options for a single language.
	/// Used for serializing to and from disk.
	/// </summary>
	[XmlRoot("Language")]
	public class LocLanguage
	{
		/// <summary>e.g. "en", "id"</summary>
		public string Id;

		/// <summary>e.g. "English", "Indonesian"</summary>
		public string Name;

		/// <summary>Layout direction</summary>
		public bool RightToLeft;

		/// <summary>
		/// Map keys are identical to what is in Path (used by LocLanguageEntry).
		/// </summary>
		private Dictionary<string, string> entryMap = new Dictionary<string, string>();

		/// <summary>
		/// Built once in the static constructor and shared by every Save and Load.
		/// </summary>
		private static XmlSerializer ser;

		static LocLanguage()
		{
			try
			{
				ser = new XmlSerializer(typeof (LocLanguage));
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// This changes the current directory for the whole process before the single
				// retry. A second failure escapes the static constructor and leaves the type
				// unusable.
				System.Environment.CurrentDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				// And now, try again.
				ser = new XmlSerializer(typeof(LocLanguage));
			}
		}

		public void Save(string path)
		{
			BackupFileUtils.WriteFileCreatingBackup(path, filePath =>
			{
				// Written as UTF-8 to match the encoding that Load reads with.
				using TextWriter w = new StreamWriter(filePath, false, System.Text.Encoding.UTF8);
				ser.Serialize(w, this);
			});
		}

		/// <summary>
		/// Gets a LocLanguage as read from the specified text reader.
		/// </summary>
		public static LocLanguage Load(TextReader r)
		{
			return (LocLanguage)ser.Deserialize(r);
		}

		/// <summary>
		/// Opens the specified XML file and deserializes the LocLanguage data from it.
		/// Returns null if the file cannot be read.
		/// </summary>
		public static LocLanguage Load(string path)
		{
			try
			{
				using (TextReader r = new StreamReader(path, Encoding.UTF8))
					return Load(r);
			}
			catch (Exception)
			{
				// Any failure, such as a missing file or malformed XML, shows an alert and yields
				// null rather than throwing, so callers must check for null.
				Alert.Show(string.Format(Localizer.Str("LocLanguage_1", "Unable to load localization file: \n{0}"), path),
					Localizer.Str("LocLanguage_2", "Paratext"));
			}
			return null;
		}

		/// <summary>The key-values comprising the bulk of this structure.</summary>
		[XmlElement("Entry", typeof(LocLanguageEntry))]
		public LocLanguageEntry[] Entries
		{
			// Builds a new array on every read, so changing the returned array leaves the entries
			// untouched.
			get
			{
				var leList = new List<LocLanguageEntry>();
				foreach (var entry in entryMap)
					leList.Add(new LocLanguageEntry(entry.Key, entry.Value));
				return leList.ToArray();
			}
			set
			{
				// Replaces all entries. A null array leaves the language empty, and for duplicate
				// paths the last value wins.
				entryMap.Clear();
				if (value != null)
				{
					foreach (var item in value)
						entryMap[item.Path] = item.Value;
				}
			}
		}

		[XmlIgnore]
		public string this[string path]
		{
			get
			{
				// Tabs become spaces on both get and set, so "a\tb" and "a b" name the same entry.
				path = path.Replace('\t', ' ');
				string val;
				if (entryMap.TryGetValue(path, out val))
					return val;
				return null;
			}
			set
			{
				path = path.Replace('\t', ' ');
				// Assigning null removes the entry. A missing path reads back as null.
				if (value != null)
					entryMap[path] = value;
				else
					entryMap.Remove(path);
			}
		}
	}

	/// <summary>
	/// A localization entry (an item to be localized).
	/// </summary>
	public class LocLanguageEntry
	{
		/// <summary>This could have been a "Key" member, but that name could have confused
		/// the XML serializer with what it names on loading.</summary>
		[XmlAttribute]
		public string Path;

		/// <summary>
		/// Serialized as &lt;Entry Path="Menu.Save"&gt;Save&lt;/Entry&gt;: Path is an attribute and
		/// Value is the element text.
		/// </summary>
		[XmlText]
		public string Value;

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create entries when
		/// loading.
		/// </summary>
		public LocLanguageEntry()
		{
		}

		public LocLanguageEntry(string path, string value)
		{
			Path = path;
			Value = value;
		}

		/// <summary>Returns a string that represents the current object.</summary>
		/// <returns>A string that represents the current object.</returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString()
		{
			return "Path==" + Path + "; Value==" + Value;
		}
	}

	/// <summary>
	/// A link entry, where a secondary path has a link to a primary path.
	/// </summary>
	public class LocLinkEntry
	{
		[XmlAttribute]
		public string PrimaryPath;

		[XmlText]
		public string SecondaryPath;

		public LocLinkEntry()
		{
		}

		public LocLinkEntry(string primaryPath, string seondaryPath)
		{
			PrimaryPath = primaryPath;
			SecondaryPath = seondaryPath;
		}
	}
}
