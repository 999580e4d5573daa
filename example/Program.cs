// The host's part: logs in to the content server, sets the partition and the host application,
// then runs the back-patch and prints what it returned.
using System;
using CCServerProxies.KnowledgeLibrary;
using CCServerProxies.Security;
using Connectivity.Library.Client.ContentCenter.BackPatchIndexRestore;
using Connectivity.Library.Common.Windows;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example.exe STORE PARTITION");
            return 2;
        }
        SecurityContext sc = new SecurityContext(args[0]);
        KnowledgeLibraryServiceMethods.CurrentPartitionId = args[1];
        // A plain object stands for the host application.
        InvAppWrapper.Application = new object();
        Console.WriteLine(new RestoreIndexes().DoRestore(sc));
        return 0;
    }
}
