/*
 * Deletes a node's element children, listing them first so deleting does not disturb the
 * iteration.
 */
using System.Xml.XPath;
using System.Linq;

namespace PtxUtils.Xml
{
	public static class XPathNavigatorExtensions
	{
		public static void DeleteChildren(this XPathNavigator t)
		{
			foreach (var n in t.SelectChildren(XPathNodeType.Element).Cast<XPathNavigator>().ToList())
			{
				n.DeleteSelf();
			}
		}
	}
}
