/*
 * Finds the libraries in the current partition that need their family indexes restored. If there
 * are any, it asks the user through PreRestoreForm and then runs RestoreIndexesForm over them. The
 * public DoRestore stores the security context in m_sc before the private overload runs, because
 * that overload passes m_sc to the progress window.
 */
using System.Collections.Generic;
using CCServerProxies.Content;
using Connectivity.Library.Common.ContentCenter.Objects;
using System.Windows.Forms;
using CCServerProxies.KnowledgeLibrary;
using CCServerProxies.Security;

namespace Connectivity.Library.Client.ContentCenter.BackPatchIndexRestore
{
    public class RestoreIndexes
    {
        #region Variables
        SecurityContext m_sc;
        #endregion

        public RestoreIndexes()
        {
        }

        /// <summary>
        /// False for a null context, any error while scanning, or a restore that ended on an error.
        /// True otherwise, including when nothing needs restoring or the user declines.
        /// </summary>
        public bool DoRestore(SecurityContext sc) 
        {
            m_sc = sc;
            if (m_sc == null)
                return false;
            try
            {
                // Each library is fetched again by name to get the LibraryInfo that both the
                // restore check and the restore itself need.
                KnowledgeLibrary[] libs = KnowledgeLibraryServiceMethods.FindKnowledgeLibrariesByPartitionId(m_sc, KnowledgeLibraryServiceMethods.CurrentPartitionId);

                List<LibraryInfo> libsCheckList = new List<LibraryInfo>();
                foreach (KnowledgeLibrary lib in libs)
                {
                    LibraryInfo libInfo = ContentServiceMethods.GetLibraryInfo(sc, lib.Name);
                    if (LibraryUtils.IsLibraryNeedsRestore(m_sc, libInfo))
                    {
                        libsCheckList.Add(libInfo);
                    }
                }

                // When no library needs work, no dialog is shown and the result is true.
                if (libsCheckList.Count > 0)
                    return DoRestore(libsCheckList);
            }
            catch
            {
                // An error from any lookup ends the whole scan before a dialog appears.
                return false;
            }
            return true;
        }

        private bool DoRestore(List<LibraryInfo> libInfos)
        {
            if (libInfos.Count == 0)
                return true;
            using (PreRestoreForm preForm = new PreRestoreForm())
            {
                // Only Yes starts the restore. No or Cancel leaves every library unchanged and
                // still returns true.
                if (preForm.ShowDialog() == DialogResult.Yes)
                {
                    using (RestoreIndexesForm restoreForm = new RestoreIndexesForm(libInfos, m_sc))
                    {
                        // The progress window closes with Abort when the worker threw.
                        if (restoreForm.ShowDialog() == DialogResult.Abort)
                            return false;
                    }
                }
            }
            return true;
        }
    }

}
