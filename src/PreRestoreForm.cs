/*
 * Asks whether to run the index restore now or later and returns Yes or No through DialogResult.
 * It also offers a link that opens a download page. The address is the first line of a text file
 * next to the application, or a built-in address when that line is not an absolute http or https
 * address.
 */
using System;
using System.Windows.Forms;
using Connectivity.Library.Common.Windows;
using Connectivity.Library.Common.ContentCenter.Objects;
using System.Drawing;
using System.IO;

namespace Connectivity.Library.Client.ContentCenter.BackPatchIndexRestore
{
    public partial class PreRestoreForm : Form
    {
        const string DownloadLink_FILENAME = "LibraryDownloadLink.txt";
        const string DefaultLink = "http://support.example/getdoc.asp?id=DL14550729";
        public PreRestoreForm()
        {
            InitializeComponent();
        }

        private void PreRestoreForm_Load(object sender, EventArgs e)
        {
            InitializeControls();
        }

        private void InitializeControls()
        {

            FontUtil.SetControlFont(this, InvAppWrapper.CurrentFont);
            this.pictureBox1.Visible = true;
            Image img = SystemIcons.Question.ToBitmap();
            if (img != null)
                this.pictureBox1.Image = img;
        }

        private void MigrateNow_Click(object sender, EventArgs e)
        {
            // Yes is the only answer the caller acts on. btnLater and the Escape key give No, and
            // the title-bar close gives Cancel.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void MigrateLater_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
            this.Close();
        }

        private void DownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string link = ReadLinkFromFile();
            // An empty file yields null and a failed read yields an empty string. Both fail this
            // check, so the built-in address is used.
            if (!IsWebLink(link))
                link = DefaultLink;

            System.Diagnostics.Process.Start(link);
        }

        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private string ReadLinkFromFile()
        {
            try
            {
                string fullPath = Path.Combine(System.Windows.Forms.Application.StartupPath, DownloadLink_FILENAME);
                using (StreamReader sr = new StreamReader(fullPath))
                {
                    // Only the first line is read; any later lines are ignored.
                    return sr.ReadLine();
                }

            }
            catch (System.Exception )
            {
                // Any failure, including a missing file, becomes an empty string instead of an
                // exception.
                return string.Empty;
            }

        }

    }
}
