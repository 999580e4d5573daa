// Stand-in for the content server and its client proxies: the server runs in process and keeps its
// content in an XML store file (see stubs/store.xml). Logging in loads the store.
using System;
using System.Xml;

namespace CCServerProxies.Security
{
    public class SecurityContext
    {
        readonly string m_storePath;
        readonly XmlDocument m_store = new XmlDocument { PreserveWhitespace = true };

        public SecurityContext(string storePath)
        {
            m_storePath = storePath;
            m_store.Load(storePath);
        }

        internal XmlNodeList Libraries
        {
            get { return m_store.DocumentElement.SelectNodes("Library"); }
        }

        /// <summary>
        /// An unknown library throws, as a server fault would.
        /// </summary>
        internal XmlElement FindLibrary(string libName)
        {
            foreach (XmlElement lib in Libraries)
            {
                if (lib.GetAttribute("Name") == libName)
                    return lib;
            }
            throw new ArgumentException("Unknown library: " + libName);
        }

        internal void Save()
        {
            m_store.Save(m_storePath);
        }
    }
}
