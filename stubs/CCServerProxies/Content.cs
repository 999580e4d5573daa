// Stand-in for the content server's content proxy: libraries, their tables of contents and their
// object packages live in the store file that the SecurityContext loaded; saving a library's info or
// publishing a package writes that file.
using System;
using System.Collections.Generic;
using System.Xml;
using CCServerProxies.Security;

namespace CCServerProxies.Content
{
    public class LibraryInfo
    {
        public string LibraryName { get; set; }
        public string DisplayName { get; set; }
        public bool IndexRestored { get; set; }
    }

    public class TableOfContents
    {
        public TOCFamily[] Families { get; set; }
    }

    public class TOCFamily
    {
        public Guid InternalName { get; set; }
        public string DisplayName { get; set; }
    }

    public static class ContentServiceMethods
    {
        public static LibraryInfo GetLibraryInfo(SecurityContext sc, string libName)
        {
            XmlElement lib = sc.FindLibrary(libName);
            return new LibraryInfo
            {
                LibraryName = libName,
                DisplayName = lib.GetAttribute("DisplayName"),
                IndexRestored = XmlConvert.ToBoolean(lib.GetAttribute("IndexRestored"))
            };
        }

        public static void UpdateLibraryInfo(SecurityContext sc, string libName, LibraryInfo info)
        {
            XmlElement lib = sc.FindLibrary(libName);
            lib.SetAttribute("DisplayName", info.DisplayName);
            lib.SetAttribute("IndexRestored", XmlConvert.ToString(info.IndexRestored));
            sc.Save();
        }

        public static TableOfContents GetTableOfContents2(SecurityContext sc, string libName, string locale)
        {
            List<TOCFamily> families = new List<TOCFamily>();
            foreach (XmlElement family in FindToc(sc, libName).GetElementsByTagName("Family"))
            {
                families.Add(new TOCFamily
                {
                    InternalName = new Guid(family.GetAttribute("InternalName")),
                    DisplayName = family.GetAttribute("DisplayName")
                });
            }
            return new TableOfContents { Families = families.ToArray() };
        }

        /// <summary>
        /// The TOC's XML, or an empty string when the client already holds the current version.
        /// </summary>
        public static string GetTOC2(SecurityContext sc, string libName, string locale, string clientVersion, out string versionText, out bool noChange)
        {
            XmlElement toc = FindToc(sc, libName);
            versionText = toc.GetAttribute("Version");
            noChange = clientVersion == versionText;
            return noChange ? string.Empty : toc.OuterXml;
        }

        /// <summary>
        /// A &lt;Package&gt; holding a copy of the stored object. An unknown object throws.
        /// </summary>
        public static XmlElement GetAllObjectData(SecurityContext sc, string libName, Guid objectId, string schema, string objectTypeName, string[] aspects)
        {
            XmlElement stored = FindObject(sc.FindLibrary(libName), objectId);
            if (stored == null)
                throw new ArgumentException("Unknown object: " + objectId);
            XmlDocument doc = new XmlDocument();
            XmlElement package = doc.CreateElement("Package");
            package.AppendChild(doc.ImportNode(stored, true));
            doc.AppendChild(package);
            return package;
        }

        /// <summary>
        /// Replaces the stored objects of the same Id with the package's objects, then saves the store.
        /// </summary>
        public static void PublishPackage(SecurityContext sc, string libName, string locale, XmlElement package, bool overwrite)
        {
            XmlElement lib = sc.FindLibrary(libName);
            foreach (XmlElement obj in package.SelectNodes("Object"))
            {
                XmlNode copy = lib.OwnerDocument.ImportNode(obj, true);
                XmlElement stored = FindObject(lib, new Guid(obj.GetAttribute("Id")));
                if (stored != null)
                    lib.ReplaceChild(copy, stored);
                else
                    lib.AppendChild(copy);
            }
            sc.Save();
        }

        static XmlElement FindToc(SecurityContext sc, string libName)
        {
            return (XmlElement)sc.FindLibrary(libName).SelectSingleNode("TOC");
        }

        static XmlElement FindObject(XmlElement lib, Guid id)
        {
            foreach (XmlElement obj in lib.SelectNodes("Object"))
            {
                if (new Guid(obj.GetAttribute("Id")) == id)
                    return obj;
            }
            return null;
        }
    }
}
