using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CCServerProxies.Content;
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
        Library(store).SetAttribute("IndexRestored", "true");
        store.Save(m_store);
        Timer prompt = WhenShown<PreRestoreForm>(form => form.Close());
        Assert.True(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Assert.True(prompt.Enabled, "a window was shown");
        prompt.Dispose();
    }

    [Fact]
    public void PromptLaterRunsNothingAndRestoreNowRestores()
    {
        string before = File.ReadAllText(m_store);
        Timer prompt = WhenShown<PreRestoreForm>(form => Press(form, "btnLater"));
        Assert.True(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Assert.False(prompt.Enabled, "the prompt was not shown");
        Assert.Equal(before, File.ReadAllText(m_store));

        WhenShown<PreRestoreForm>(form => Press(form, "btnNow"));
        Assert.True(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Assert.Equal("true", Library(Load()).GetAttribute("IndexRestored"));
    }

    [Fact]
    public void RestoreIndexesPlainFamilyAndLeavesTheOthers()
    {
        // A throw in the worker, here from marking a library that the server cannot save, ends
        // the run as failed.
        XmlDocument before = Load();
        WhenShown<PreRestoreForm>(prompt =>
        {
            File.Delete(m_store);
            Directory.CreateDirectory(m_store);
            Press(prompt, "btnNow");
        });
        Assert.False(new RestoreIndexes().DoRestore(new SecurityContext(m_store)));
        Directory.Delete(m_store);
        before.Save(m_store);

        RestoreIndexesForm form = NewRestoreForm();
        form.ShowDialog();

        Assert.Equal(new object[] { "Library: User Fasteners", "Families: 3", "1.Hex Bolt:......OK",
            "2.Plain Washer:......OK", "3.Hex Nut:......Failed" }, ListLines(form));
        XmlDocument after = Load();
        Assert.Equal("true", Library(after).GetAttribute("IndexRestored"));
        XmlElement bolt = Family(after, 0);
        Assert.Contains("Hexagon", Packet(bolt, "FamilyIndex").InnerXml);
        Assert.NotNull(Packet(bolt, "FamilyIndexRestored"));
        Assert.Equal(Family(before, 1).OuterXml, Family(after, 1).OuterXml);
        Assert.Equal(Family(before, 2).OuterXml, Family(after, 2).OuterXml);
    }

    [Fact]
    public void CancelStopsAfterTheCurrentFamilyAndLeavesTheLibraryUnmarked()
    {
        // Raised before the run: nothing is listed or touched, and the window still closes.
        string before = File.ReadAllText(m_store);
        RestoreIndexesForm form = NewRestoreForm();
        form.Canceled = true;
        form.ShowDialog();
        Assert.Empty(ListLines(form));
        Assert.Equal(before, File.ReadAllText(m_store));

        // Raised once the first family is listed, by the title-bar close (Mono queues it, so the
        // test lets it through at once) or the Cancel button: no other family is visited.
        Assert.Equal(3, CancelAtFirstFamily(f => { f.Close(); Application.DoEvents(); }).Length);
        Assert.Equal(3, CancelAtFirstFamily(f => Press(f, "btnCancel")).Length);
        XmlDocument after = Load();
        Assert.NotNull(Packet(Family(after, 0), "FamilyIndexRestored"));
        Assert.Equal("false", Library(after).GetAttribute("IndexRestored"));
    }

    object[] CancelAtFirstFamily(Action<Form> cancel)
    {
        RestoreIndexesForm form = NewRestoreForm();
        ListBox list = (ListBox)form.Controls["listBox1"];
        list.SelectedIndexChanged += (s, e) => { if (list.Items.Count == 3) cancel(form); };
        form.ShowDialog();
        return ListLines(form);
    }

    RestoreIndexesForm NewRestoreForm()
    {
        SecurityContext sc = new SecurityContext(m_store);
        return new RestoreIndexesForm(new List<LibraryInfo> { ContentServiceMethods.GetLibraryInfo(sc, "UserFasteners") }, sc);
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

    static object[] ListLines(Form form)
    {
        ListBox list = (ListBox)form.Controls["listBox1"];
        object[] lines = new object[list.Items.Count];
        list.Items.CopyTo(lines, 0);
        return lines;
    }

    XmlDocument Load()
    {
        XmlDocument store = new XmlDocument();
        store.Load(m_store);
        return store;
    }

    static XmlElement Library(XmlDocument store)
    {
        return (XmlElement)store.SelectSingleNode("//Library[@Name='UserFasteners']");
    }

    static XmlElement Family(XmlDocument store, int index)
    {
        return (XmlElement)Library(store).SelectNodes("Object")[index];
    }

    static XmlElement Packet(XmlElement family, string aspect)
    {
        return (XmlElement)family.SelectSingleNode("ObjectType/Packet[@Aspect='" + aspect + "']");
    }
}
