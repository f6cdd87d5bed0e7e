/*
 * Builds a new T from XML by matching element names against registered rules and handing each
 * value to the rule's assign callback, so rules must be added before reading. In one forward pass,
 * simple rules read an element's text as a typed value and deserializing rules run an
 * XmlSerializer at once, while parallel rules only collect each matching element's outer XML.
 * After the pass each collected list is deserialized concurrently and assigned as one array in
 * document order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using PtxUtils.Progress;

namespace PtxUtils.Xml
{
	public class XmlParallelDeserializer<T> : IXmlParallelDeserializer<T>
								where T : class, new()
	{
		Dictionary<string, ParallelFieldDeserializer> _parallelFieldDeserializers = new Dictionary<string, ParallelFieldDeserializer>();
		Dictionary<string, FieldDeserializer> _fieldDeserializers = new Dictionary<string, FieldDeserializer>();
		Dictionary<string, FieldReader> _fieldReaders = new Dictionary<string, FieldReader>();

		class FieldReader
		{
			public Type type;
			public Action<T, object> assign;
		}

		class FieldDeserializer : FieldReader
		{
			/// <summary>
			/// Built with an XmlRootAttribute named after the field, so the element's own outer XML
			/// is the serializer's root.
			/// </summary>
			public XmlSerializer serializer;
			[SuppressMessage("Gendarme.Rules.BadPractice", "DisposeObjectsBeforeLosingScopeRule",
				Justification = "StringReader does not need to be disposed")]
			public object Deserialize(string str)
			{
				using (var strReader = new StringReader(str))
					return serializer.Deserialize(strReader);
			}
		}

		class ParallelFieldDeserializer : FieldDeserializer
		{
			/// <summary>
			/// Hides the base assign: a parallel rule receives all values of its field in one call.
			/// </summary>
			public new Action<T, object[]> assign;
		}

		public void AddParallelDeserializingRule<T1>(string field, Action<T, object[]> assign)
		{
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");
			_parallelFieldDeserializers.Add(field,
				new ParallelFieldDeserializer()
				{
					serializer = new XmlSerializer(typeof(T1), new XmlRootAttribute(field)),
					assign = assign,
					type = typeof(T1)
				}
			);
		}

		public void AddDeserializingRule<T1>(string field, Action<T, object> assign)
		{
			// This check does not look at simple rules; if one shares the name, FromReader uses
			// this rule because field deserializers are looked up first.
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");
			_fieldDeserializers.Add(field,
				new FieldDeserializer()
				{
					assign = assign,
					serializer = new XmlSerializer(typeof(T1), new XmlRootAttribute(field)),
					type = typeof(T1)
				}
			);
		}

		public void AddSimpleRule<T1>(string field, Action<T, object> assign)
		{
			// Duplicates among simple rules are still refused by Dictionary.Add, which throws
			// ArgumentException.
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");
			_fieldReaders.Add(field,
				new FieldReader()
				{
					assign = assign,
					type = typeof(T1)
				}
			);
		}

		public T FromFile(string filename)
		{
			using (var reader = XmlReader.Create(filename))
				return FromReader(reader);
		}

		public T FromXmlString(string xml)
		{
			using (var reader = XmlReader.Create(new StringReader(xml)))
				return FromReader(reader);
		}

		protected T FromReader(XmlReader xmlReader)
		{
			var toProcess = new Dictionary<string, List<string>>();
			var ret = new T();
			xmlReader.MoveToContent();
			// ReadOuterXml and ReadElementContentAs leave the reader on the next node already, so
			// the loop reads on only after a node that was not consumed.
			bool atNextNode = false;
			// The first Read moves past the root element, so the root is never matched; unmatched
			// elements are entered, so rules match at any depth.
			while (atNextNode || xmlReader.Read())
			{
				atNextNode = false;
				if (!xmlReader.IsStartElement())
					continue;
				ParallelFieldDeserializer um;
				var name = xmlReader.Name;
				if (_parallelFieldDeserializers.TryGetValue(name, out um))
				{
					List<string> elements;
					if (!toProcess.TryGetValue(name, out elements))
					{
						elements = toProcess[name] = new List<string>();
					}
					// ReadOuterXml moves past the whole element, so its descendants are never
					// matched on their own.
					elements.Add(xmlReader.ReadOuterXml());
					atNextNode = true;
				}
				else
				{
					FieldDeserializer fd;
					if (_fieldDeserializers.TryGetValue(xmlReader.Name, out fd))
					{
						fd.assign(
							ret,
							fd.Deserialize(xmlReader.ReadOuterXml())
						);
						atNextNode = true;
					}
					else
					{
						FieldReader r;
						if (_fieldReaders.TryGetValue(xmlReader.Name, out r))
						{
							// ReadElementContentAs converts the element's text to the rule's type
							// and throws if the element holds child elements.
							r.assign(ret, xmlReader.ReadElementContentAs(r.type, null));
							atNextNode = true;
						}
					}
				}
			}

			ProgressUtils.RunInParallel(
				_parallelFieldDeserializers.Keys,
				name =>
				{

					ParallelFieldDeserializer field = _parallelFieldDeserializers[name];
					List<string> xmlList;
					// A rule whose element does not occur is skipped, as the other kinds are.
					if (!toProcess.TryGetValue(name, out xmlList))
						return;

					object[] values = new object[xmlList.Count];
					// The index from Parallel.ForEach places each value at its element's position,
					// keeping document order.
					Parallel.ForEach(xmlList, (s, state, index) => values[index] = field.Deserialize(s));
					field.assign(ret, values);
				},
				null
			);
			return ret;
		}
	}
}
