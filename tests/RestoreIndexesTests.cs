using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CCServerProxies.KnowledgeLibrary;
using CCServerProxies.Security;
using Connectivity.Library.Client.ContentCenter.BackPatchIndexRestore;
using Connectivity.Library.Common.Windows;
using Xunit;

// Windows Forms under Mono keeps one UI thread: tests that open windows run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RestoreIndexesTests : IDisposable
{
    readonly string m_store = Path.GetTempFileName();

    public RestoreIndexesTests()
    {
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store.xml"), m_store, true);
        KnowledgeLibraryServiceMethods.CurrentPartitionId = "Main";
        InvAppWrapper.Application = new object();
    }

    public void Dispose()
    {
        File.Delete(m_store);
    }

    [Fact]
    public void ScanFailsWithoutContextAndShowsNothingWhenPartitionIsRestored()
    {
        Assert.False(new RestoreIndexes().DoRestore(null));

        // The library of the other partition still needs restoring and is left alone.
        XmlDocument store = Load();
        ((XmlElement)store.SelectSingleNode("//Library[@Name='UserFasteners']")).SetAttribute("IndexRestored", "true");
        store.Save(m_store);
        Timer prompt = WhenShown<PreRestoreForm>(form => form.Close());
        Assert.True(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Assert.True(prompt.Enabled, "a window was shown");
        prompt.Dispose();
    }

    [Fact]
    public void PromptLaterRunsNothing()
    {
        string before = File.ReadAllText(m_store);
        Timer prompt = WhenShown<PreRestoreForm>(form => Press(form, "btnLater"));
        Assert.True(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Assert.False(prompt.Enabled, "the prompt was not shown");
        Assert.Equal(before, File.ReadAllText(m_store));
    }

    /// <summary>
    /// Acts on the first visible window of that type, once, from the message loop of the dialog
    /// that the code under test opens. The timer stays enabled when no such window shows.
    /// </summary>
    static Timer WhenShown<TForm>(Action<TForm> act) where TForm : Form
    {
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is TForm && form.Visible)
                {
                    timer.Stop();
                    act((TForm)form);
                    return;
                }
            }
        };
        timer.Start();
        return timer;
    }

    static void Press(Form form, string button)
    {
        ((Button)form.Controls[button]).PerformClick();
    }

    XmlDocument Load()
    {
        XmlDocument store = new XmlDocument();
        store.Load(m_store);
        return store;
    }
}
