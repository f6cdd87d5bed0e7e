/*
 * Pairs a namespace URI with a local name as a value compared field by field with ordinal string
 * equality; the hash XORs both parts' hashes, so equal names hash alike.
 */
namespace PtxUtils.Tenuto
{
	public struct XmlName
	{
		public readonly string uri;
		public readonly string local;
		
		public XmlName( string uri, string local ) {
			this.uri = uri;
			this.local = local;
		}
		
		public override bool Equals(object rhs) {
			if(!(rhs is XmlName))	return false;
			return this==(XmlName)rhs;
		}
		public override int GetHashCode() {
			return uri.GetHashCode() ^ local.GetHashCode();
		}
		
		public static bool operator == (XmlName lhs, XmlName rhs) {
			return lhs.uri == rhs.uri && lhs.local == rhs.local;
		}
		public static bool operator != (XmlName lhs, XmlName rhs) {
			return !(lhs==rhs);
		}
	}
}
