// Stand-in for the host application's family indexer (assembly CCCBL), which the plug-in loads by
// name. The index lists the family's place in the library's table of contents and every word of its
// XML; the host application pointer is not needed here.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ManagedIndexer
{
    public static class Generator
    {
        static readonly char[] Separators = " \t\r\n.,;:()[]{}\"'/\\".ToCharArray();

        /// <summary>
        /// Empty when the family is not in the table of contents.
        /// </summary>
        public static string Generate(string familyXml, string toc, IntPtr application)
        {
            XmlDocument family = new XmlDocument();
            family.LoadXml(familyXml);
            string internalName = family.DocumentElement.GetAttribute("InternalName");
            XmlDocument tocDoc = new XmlDocument();
            tocDoc.LoadXml(toc);
            XmlElement entry = null;
            foreach (XmlElement candidate in tocDoc.GetElementsByTagName("Family"))
            {
                if (string.Equals(candidate.GetAttribute("InternalName"), internalName, StringComparison.OrdinalIgnoreCase))
                {
                    entry = candidate;
                    break;
                }
            }
            if (entry == null)
                return string.Empty;

            List<string> categories = new List<string>();
            for (XmlElement category = entry.ParentNode as XmlElement; category != null && category.Name == "Category"; category = category.ParentNode as XmlElement)
                categories.Insert(0, category.GetAttribute("Name"));

            SortedSet<string> terms = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode node in family.SelectNodes("//@* | //text()"))
                terms.UnionWith(node.Value.Split(Separators, StringSplitOptions.RemoveEmptyEntries));

            XmlDocument index = new XmlDocument();
            XmlElement root = index.CreateElement("FamilyIndex");
            root.SetAttribute("InternalName", internalName);
            root.SetAttribute("Category", string.Join("/", categories));
            foreach (string term in terms)
                root.AppendChild(index.CreateElement("Term")).InnerText = term;
            index.AppendChild(root);
            return index.OuterXml;
        }
    }
}
