// Stand-in for the content server's knowledge-library proxy: libraries are found in the store file
// that the SecurityContext loaded.
using System.Collections.Generic;
using System.Xml;
using CCServerProxies.Security;

namespace CCServerProxies.KnowledgeLibrary
{
    public class KnowledgeLibrary
    {
        public string Name { get; set; }
    }

    public static class KnowledgeLibraryServiceMethods
    {
        /// <summary>
        /// The partition the host works in; the host sets it after logging in.
        /// </summary>
        public static string CurrentPartitionId { get; set; }

        public static KnowledgeLibrary[] FindKnowledgeLibrariesByPartitionId(SecurityContext sc, string partitionId)
        {
            List<KnowledgeLibrary> libs = new List<KnowledgeLibrary>();
            foreach (XmlElement lib in sc.Libraries)
            {
                if (lib.GetAttribute("Partition") == partitionId)
                    libs.Add(new KnowledgeLibrary { Name = lib.GetAttribute("Name") });
            }
            return libs.ToArray();
        }
    }
}
