/*
 * Tracks restore state at two levels: a library-wide flag in LibraryInfo, saved through the
 * content proxy, and a per-family marker packet in the family's package. The marker has the
 * FamilyIndexRestored aspect and no schema.
 */
using CCServerProxies.Content;
using CCServerProxies.Security;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;

namespace Connectivity.Library.Common.ContentCenter.Objects
{
    public static class LibraryUtils
    {
        /// <summary>
        /// The aspect of the marker packet that a restored family carries.
        /// </summary>
        const string FamilyIndexRestoredAspect = "FamilyIndexRestored";

        /// <summary>
        /// Reads only the flag already held in info, so the result reflects its state when info was
        /// fetched or last set here.
        /// </summary>
        public static bool IsLibraryNeedsRestore(SecurityContext sc, LibraryInfo info)
        {
            return !info.IndexRestored;
        }

        /// <summary>
        /// Saves the flag on the server.
        /// </summary>
        public static void SetLibrary2IndexRestored(SecurityContext sc, string libName, LibraryInfo info, bool restored)
        {
            // The caller's info is updated first so that it matches what UpdateLibraryInfo sends
            // to the server.
            info.IndexRestored = restored;
            ContentServiceMethods.UpdateLibraryInfo(sc, libName, info);
        }

        public static bool IsFamilyIndexRestored(Package package)
        {
            foreach (PackageObject obj in package.Objects)
            {
                foreach (PackageObjectType type in obj.ObjectTypes)
                {
                    // A marker on any object type of any object counts, but only one with a null
                    // schema.
                    if (type.GetPacket(FamilyIndexRestoredAspect, null) != null)
                        return true;
                }
            }
            return false;
        }

        public static void SetFamilyIndexRestored(ref Package package)
        {
            // The marker is stored in the first object's first type with the text "True". That
            // text is not XML, so its presence alone carries the meaning.
            DeltaPublisher.UpdatePacket(ref package, FamilyIndexRestoredAspect, null, bool.TrueString);
        }
    }
}
