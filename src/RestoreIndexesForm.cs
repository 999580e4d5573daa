/*
 * Runs the family index restore for a list of libraries on a background thread while a modal
 * window shows progress. RestoreIndexesForm starts RestoreIndexesCmd when it loads and acts as its
 * IProgressingHandler. Each callback from the worker is marshalled to the UI thread with Invoke,
 * and the worker polls Canceled before each library and each family. For each family, the command
 * fetches the stored package and builds an index payload from its family XML and the library's
 * table of contents, using a generator loaded by reflection. It then writes the payload into the
 * package and publishes it. The window refuses to close until the worker ends, then closes itself,
 * with Abort if the worker threw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Connectivity.Library.Common.ContentCenter.Objects;
using Connectivity.Library.Common.Windows;
using CCServerProxies.Security;
using CCServerProxies.Content;
using CCServerProxies.KnowledgeLibrary;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;
using System.Drawing.Imaging;
using System.Reflection;
using System.Xml;
using System.Runtime.InteropServices;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Connectivity.Library.Client.ContentCenter.BackPatchIndexRestore
{
    /// <summary>
    /// Progress callbacks that the restore command makes from its worker thread. Implementations
    /// must accept calls from a thread other than the UI thread.
    /// </summary>
    public interface IProgressingHandler 
    {
        void InitProgressBar(int FamiliesCount);
        void SetLibraryInfoInList(string LibDisplayName, int FamilyCount);
        void SetMigratingFamilyInfo(string FamilyDisplayName, int Index, bool Status);
        void UpdateFamilyStep();
        /// <summary>
        /// Polled before each library and each family. Setting it does not interrupt a family that
        /// is already being processed.
        /// </summary>
        bool Canceled { get; set; }
    }

    public partial class RestoreIndexesForm : Form, IProgressingHandler
    {
        #region Variables
        List<LibraryInfo> m_restoreLibs = null;
        SecurityContext m_sc;
        RestoreIndexesCmd m_restoreCmd;
        /// <summary>
        /// Written on the UI thread by Cancel_Click and read on the worker thread through Canceled.
        /// </summary>
        bool m_canceled;
        /// <summary>
        /// Becomes true only once the worker has finished. Until then, FormClosing refuses every
        /// attempt to close.
        /// </summary>
        bool m_formClosing = false;
        #endregion

        public RestoreIndexesForm(List<LibraryInfo> libs, SecurityContext sc)
        {
            m_restoreLibs = libs;
            m_sc = sc;
            m_restoreCmd = new RestoreIndexesCmd();
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            FontUtil.SetControlFont(this, InvAppWrapper.CurrentFont);
        }

        private void RestoreIndexesForm_Load(object sender, EventArgs e)
        {
            // Runs the restore on a thread-pool thread so the window keeps painting. RestoreDone
            // is called on that thread when the work ends, with the invoker as its state.
            MethodInvoker methodInvoker = new MethodInvoker(RestoreFamilyIndexes);
            methodInvoker.BeginInvoke(new AsyncCallback(RestoreDone), methodInvoker);
        }

        private void RestoreFamilyIndexes()
        {
            // Enables Cancel from the worker thread once work begins; SetButtonEnabled moves the
            // call to the UI thread.
            SetButtonEnabled(true);
            // The command's return value is discarded. Only an exception changes the window's
            // result, when EndInvoke rethrows it in RestoreDone.
            m_restoreCmd.DoRestore(this, m_sc, m_restoreLibs);
        }

        delegate void SetEnabledDelegate(bool Value);
        void SetButtonEnabled(bool value)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run this method with the same value, so
                // the worker continues only after the button is updated.
                Invoke(new SetEnabledDelegate(SetButtonEnabled), new object[] { value });
                return;
            }
            this.btnCancel.Enabled = value;
        }
        
        /// <summary>
        /// The callback arrives on the pool thread, so closing is marshalled to the UI thread.
        /// m_formClosing is set before Close so that FormClosing lets it through. If the worker
        /// threw, EndInvoke rethrows it here and the window closes with Abort.
        /// </summary>
        void RestoreDone(IAsyncResult result)
        {
            if (this.InvokeRequired)
            {
                Invoke(new AsyncCallback(RestoreDone), new object[] { result });
                return;
            }
            m_formClosing = true;
            try
            {
                ((MethodInvoker)result.AsyncState).EndInvoke(result);
            }
            catch (System.Exception)
            {
                this.DialogResult = DialogResult.Abort;
            }
            this.Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            // Only raises the flag. Because the button's DialogResult is Cancel, the click also
            // tries to close the window, which FormClosing refuses while work runs.
            m_canceled = true;
        }

        private void RestoreIndexesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close from the title bar, the Escape key or the Cancel button is refused while the
            // worker runs. When Cancel is enabled, the attempt is also treated as a cancel
            // request.
            e.Cancel = !m_formClosing;
            if (!m_formClosing && this.btnCancel.Enabled)
                this.Cancel_Click(null, null);
        }

        delegate void SetLibraryInfoInListDelegate(string LibDisplayName, int FamilyCount);
        public void SetLibraryInfoInList(string LibDisplayName, int FamilyCount)
        {
            if (this.InvokeRequired)
            {
                Invoke(new SetLibraryInfoInListDelegate(SetLibraryInfoInList), 
                           new object[]{LibDisplayName, FamilyCount});
                return;
            }
            // Set Library info
            string strLibraryItem = string.Format(m_res.GetString("RestoreIndex.Library"), LibDisplayName);
            // Adds two lines per library, its name and its family count, each formatted from a
            // resource string. Each new line is selected so the list scrolls to it.
            listBox1.SelectedIndex = listBox1.Items.Add(strLibraryItem);
            // Set total families count
            string strFamiliesItem = string.Format(m_res.GetString("RestoreIndex.Families"), FamilyCount.ToString());
            listBox1.SelectedIndex = listBox1.Items.Add(strFamiliesItem);
        }

        delegate void SetMigratingFamilyInfoDelegate(string FamilyDisplayName, int index, bool Status);
        public void SetMigratingFamilyInfo(string FamilyDisplayName, int index, bool Status)
        {
            if (this.InvokeRequired)
            {
                Invoke(new SetMigratingFamilyInfoDelegate(SetMigratingFamilyInfo),
                           new object[]{ FamilyDisplayName, index, Status});
                return;
            }
            // For index 3 and the name "Bolt", the line becomes "3.Bolt:......" followed by the OK
            // or Failed resource text.
            string strItem = index.ToString();
            strItem += "."; 
            string contentDisplayStatus = null;
            if (Status)
                contentDisplayStatus = m_res.GetString("RestoreIndex.OK");
            else
                contentDisplayStatus = m_res.GetString("RestoreIndex.Failed");

            contentDisplayStatus = contentDisplayStatus.Insert(0, ":......");
            FamilyDisplayName = strItem + FamilyDisplayName + contentDisplayStatus;

            // Set family info
            listBox1.SelectedIndex = listBox1.Items.Add(FamilyDisplayName);
        }
        #region IProgressingHandler Members
        delegate void InitProgressBarDelegate(int Count);
        public void InitProgressBar(int families)
        {
            if (this.InvokeRequired)
            {
                Invoke(new InitProgressBarDelegate(InitProgressBar), new object[] { families });
                return;
            }
            // This runs once per library, so the bar restarts for each library.
            this.progressBar1.Minimum = 0;
            if (families > 0)
            {
                // Each UpdateFamilyStep then advances one family; for example, 40 families take 40
                // steps to fill the bar.
                this.progressBar1.Maximum = families;
                this.progressBar1.Value = 0;
            }
            else
            {
                // With no families, the bar shows full (1 of 1) rather than empty.
                this.progressBar1.Maximum = 1;
                this.progressBar1.Value = 1;
            }
        }

        delegate void VoidDelegate();
        public void UpdateFamilyStep()
        {
            if (this.InvokeRequired)
            {
                Invoke(new VoidDelegate(UpdateFamilyStep));
                return;
            }
            this.progressBar1.Step = 1;
            this.progressBar1.PerformStep();
            // Refresh repaints the bar at once instead of waiting for the next paint message.
            this.progressBar1.Refresh();
        }

        public bool Canceled
        {
            get
            {
                return m_canceled;
            }
            set
            {
                m_canceled = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Restores libraries in order and reports each step to an IProgressingHandler. The handler and
    /// context are kept in fields, so DoRestore must set them before the other methods run.
    /// </summary>
    class RestoreIndexesCmd
    {
        SecurityContext m_sc;
        IProgressingHandler m_processHandler;
        public RestoreIndexesCmd()
        {
        }

        public bool DoRestore(IProgressingHandler iHandler, SecurityContext sc, List<LibraryInfo> libs)
        {
            // Returns false before any work when either argument is missing; no handler method is
            // called.
            if ((iHandler == null) || (sc == null))
                return false;
            m_processHandler = iHandler;

            m_sc = sc;

            // Results from MigrateLibrary are ignored, so a failed library does not stop the loop.
            // After a cancel, each remaining library returns at once.
            foreach (LibraryInfo libInfo in libs)
            {
                MigrateLibrary(libInfo);
            }
            return true;
        }

        bool IsStandardLibrary(string libraryId)
        {
            List<string> ids = new List<string>();
            ids.Add("7c4b738e-bdd6-4b6b-8700-5bf288a284c0");
            ids.Add("8b22eb12-e4e8-449b-a97b-ae3d5bbbfd12");
            ids.Add("4367dfbc-f228-49f6-b4da-1a8b0df49d3f");
            ids.Add("5d735970-f300-11db-8314-0800200c9a66");
            ids.Add("2558d7ef-04ac-43eb-8a44-e3748e516d14");
            ids.Add("42d3d0d7-3c4b-4ae9-970d-954ebb779482");
            ids.Add("271cc27b-14af-45c8-8686-bc036143cde5");
            ids.Add("e759e04d-3827-4431-81a2-046642bff133");
            ids.Add("92f6856b-8619-4dbf-ac8b-636b5161eabb");
            ids.Add("0ec56ebe-3a6e-11dc-8314-0800200c9a66");
            ids.Add("80c7fd87-89ed-408a-9a85-933a3cb4e779");
            // The id is lower-cased before lookup and every stored entry is lower case, so case
            // does not matter. Any other format, such as braces, does not match.
            return ids.Contains(libraryId.ToLower());
        }

        private bool MigrateLibrary(LibraryInfo libInfo)
        {
            // A cancel seen before a library starts skips it and leaves it unmarked.
            if (m_processHandler.Canceled)
                return false;
  
            TableOfContents toc2 = null;
            string libName = libInfo.LibraryName;
            try
            {
                // A failure to get the table of contents skips the library without touching the
                // progress display.
                toc2 = ContentServiceMethods.GetTableOfContents2(m_sc, libName, "en-US");
            }
            catch (System.Exception )
            {
                return false;
            }
        
            TOCFamily[] innerFamilies = toc2.Families;
           
            // With no family array, the library is neither listed nor marked restored, yet the
            // method still returns true.
            if (innerFamilies != null)
            {
                int families = innerFamilies.Length;
                m_processHandler.InitProgressBar(families);
                m_processHandler.SetLibraryInfoInList(libInfo.DisplayName, families);

                // The table-of-contents text is fetched once and reused for every family. If it is
                // empty, the library stops after its header lines were already listed.
                string toc = GetToc(m_sc, libName);
                if (string.IsNullOrEmpty(toc))
                    return false;

                int familyIndex = 0;
                foreach (TOCFamily tocFamily in innerFamilies)
                {
                    // The cancel check runs before familyIndex is incremented, so familyIndex
                    // counts only the families actually visited.
                    if (m_processHandler.Canceled)
                        break;
                     
                    familyIndex++;
                    
                    Package package = GetFamilyPackage(tocFamily.InternalName, libName);
                    bool migrateStatus = false;
                    // A package that cannot be read leaves migrateStatus false, so the family is
                    // listed as Failed but still counted as visited.
                    if (package != null)
                    {
                        // If this family is already restored , jump to next family.
                        if (LibraryUtils.IsFamilyIndexRestored(package))
                        {
                            migrateStatus = true;
                        }
                        else
                        {
                            // The restored flag is set before publishing so the published copy
                            // carries it. If publishing throws, the exception is dropped and the
                            // family is listed as Failed.
                            if (UpdateIndexAspect(ref package, toc))
                            {
                                LibraryUtils.SetFamilyIndexRestored(ref package);
                                try
                                {
                                    ContentServiceMethods.PublishPackage(m_sc, libName, "en-US", PackageMarshaler.ToProxyObject(package), true);
                                    migrateStatus = true;

                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                    // Every visited family gets one list line and one progress step, whatever the
                    // outcome.
                    m_processHandler.SetMigratingFamilyInfo(tocFamily.DisplayName, familyIndex, migrateStatus);
                    m_processHandler.UpdateFamilyStep();
                }
                // The library is marked restored whenever every family was visited, even if some
                // failed. With 5 families and a cancel seen before the third, familyIndex is 2 and
                // nothing is marked.
                if (familyIndex == families)
                    LibraryUtils.SetLibrary2IndexRestored(m_sc, libName, libInfo, true);
            }
            return true;
        }

        private Package GetFamilyPackage(Guid famGuid, string libName)
        {
            // A service or conversion error becomes null, which the caller reports as a failed
            // family.
            Package package = null;
            try
            {
                package = PackageMarshaler.FromProxyObject(ContentServiceMethods.GetAllObjectData(m_sc, libName, famGuid, "http://www.autodesk.com/msd/plm/schema/library", "Family", null));
            }
            catch (System.Exception )
            {
                return null;
            }
            return package;
        }

        private string GetToc(SecurityContext sc, string libName)
        {
            bool bNoChange;
            string versionText;
            try
            {
                // versionText and bNoChange are not used. An error returns an empty string, which
                // makes MigrateLibrary stop that library.
                return ContentServiceMethods.GetTOC2(sc, libName, "en-US", string.Empty, out versionText, out bNoChange);
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get new family XML from package, for each "Family" (ObjectType) aspect--"NewFamilyXML"(Packet),
        /// and combine the info from all the packets with the aspect "FamilyStrings" into NewFamilyXML.
        /// </summary>
        private bool GetNewFamilyXML(Package package, out XmlDocument newFamilyXML)
        {
            // Only the first object's first object type is read. An empty Objects or ObjectTypes
            // list throws here, and UpdateIndexAspect's catch turns that into false.
            PackageObjectType packageObjectType = package.Objects[0].ObjectTypes[0];
            if (packageObjectType == null)
            {
                newFamilyXML = null;
                return false;
            }
            PackagePacket packetFamilyXML = packageObjectType.GetPacket("NewFamilyXML", "http://www.autodesk.com/msd/plm/schema/library");
            if (packetFamilyXML == null)
            {
                newFamilyXML = null;
                return false;
            }
            newFamilyXML = packetFamilyXML.Data.GetDataXML();
            if (newFamilyXML == null)
            {
                return false;
            }
            XmlElement familyElement = newFamilyXML.DocumentElement;
            if (familyElement == null)
            {
                return false;
            }
            // Each packet whose aspect is exactly "FamilyStrings" (case-sensitive) has its root
            // element deep-copied and appended as the last child of the family root, in packet
            // order.
            ArrayList packets = packageObjectType.PacketsRef;
            int count = packets.Count;
            for (int j = 0; j < count; j++)
            {
                PackagePacket packet = (PackagePacket)packets[j];
                if (string.Compare(packet.PacketAspect, "FamilyStrings", false) == 0)
                {
                    XmlDocument familyStringsNode = packet.Data.GetDataXML();
                    if (familyStringsNode != null)
                    {
                        XmlElement familyStringsElem = familyStringsNode.DocumentElement;
                        if (familyStringsElem != null)
                        {
                            // ImportNode is required because a node owned by another XmlDocument
                            // cannot be appended directly.
                            XmlNode importedNode = newFamilyXML.ImportNode(familyStringsElem, true);
                            if (importedNode != null)
                            {
                                familyElement.AppendChild(importedNode);
                            }
                        }
                    }
                }
            }
            return true;
        }

        private bool UpdateIndexAspect(ref Package package, string toc)
        {
            try
            {
                XmlDocument newFamilyXML;
                if (!GetNewFamilyXML(package, out newFamilyXML))
                    return false;

                string indexingPayload = null;
                // GetIUnknownForObject adds a COM reference to the application, which the finally
                // block releases whether the generator returns or throws.
                IntPtr pUnk = Marshal.GetIUnknownForObject(InvAppWrapper.Application);
                try
                {
                    // The generator is found by name at run time: the static Generate(string,
                    // string, IntPtr) on ManagedIndexer.Generator in CCCBL. It takes the family
                    // XML, the table of contents and the application pointer.
                    Assembly indexerAssembly = Assembly.Load("CCCBL");
                    Type generatorType = indexerAssembly.GetType("ManagedIndexer.Generator");

                    Type[] pts = new Type[3];
                    pts[0] = Type.GetType("System.String");
                    pts[1] = Type.GetType("System.String");
                    // pUnk is an IntPtr, so this type matches the generator's third parameter.
                    pts[2] = pUnk.GetType();
                    object[] pars = new Object[3];
                    pars[0] = newFamilyXML.OuterXml;
                    pars[1] = toc;
                    pars[2] = pUnk;

                    // If the assembly, the type or the method is not found, the calls below throw
                    // and the outer catch returns false.
                    MethodInfo method = generatorType.GetMethod("Generate",pts);
                    indexingPayload = (string)method.Invoke(null, pars);
                }
                finally
                {
                    Marshal.Release(pUnk);
                }

                // A null or empty payload counts as failure, so the package is neither marked nor
                // published.
                if (!string.IsNullOrEmpty(indexingPayload))
                {
                    // Writes the payload into the package's "FamilyIndex" packet; because package
                    // is passed by ref, the caller publishes the updated copy.
                    DeltaPublisher.UpdatePacket(ref package, "FamilyIndex", null, indexingPayload);
                }
                else
                    return false;
            }
            catch (System.Exception )
            {
                // Any error here, including one from reflection or the generator, makes the family
                // report Failed.
                return false;
            }
            return true;
        }
    }
}
