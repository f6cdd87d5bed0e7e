using System;

namespace PtxUtils.Xml
{
	/// <summary>
	/// Builds an object of type T from XML by rules keyed by element name (see XmlParallelDeserializer).
	/// </summary>
	public interface IXmlParallelDeserializer<T> where T : class, new()
	{
		void AddParallelDeserializingRule<T1>(string field, Action<T, object[]> assign);

		void AddDeserializingRule<T1>(string field, Action<T, object> assign);

		void AddSimpleRule<T1>(string field, Action<T, object> assign);

		T FromFile(string filename);

		T FromXmlString(string xml);
	}
}
