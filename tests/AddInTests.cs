/*
 * Drives the add-in classes through the same Initialize, Launch, Uninitialize sequence each host's
 * Main uses, against a Mono registry and shell scripts kept under one temporary folder. Each test
 * registers AppPath values under the native or Wow6432Node key, launches an add-in, then polls a
 * record file that every script appends its own path to. It compares that record with the script
 * the test expects to start. The instance constructor clears the registry and the record before
 * each test, so tests share nothing but the scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AlvoLia.TotalMediaTheatre;
using Microsoft.MediaCenter;
using Microsoft.Win32;
using Xunit;
using Old = Microsoft.MediaCenter.AddIn;
using New = Microsoft.MediaCenter.Hosting;

// Each test launches an add-in as its host does and waits for the wanted player script to record
// its start. The registry and scripts live in one temporary folder.
public class AddInTests
{
    const string Native = @"Software\Alvolia\", Wow = @"Software\Wow6432Node\Alvolia\";
    const string TotalMedia = "TotalMedia Theatre", Digital = "Digital Theatre";
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "mcedt-" + Guid.NewGuid().ToString("N"));
    static readonly string Record = Path.Combine(Dir, "started");
    /// <summary>
    /// Static initializers run in textual order, so Dir and Record must be declared above this
    /// line, because Player uses both.
    /// </summary>
    static readonly string OnPath = Player("path");

    static AddInTests()
    {
        // Mono keeps its emulated registry in this folder, so Registry.LocalMachine writes stay
        // inside Dir. Prepending OnPath to PATH lets a launch by plain name find the "path"
        // scripts before any other copy.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Environment.SetEnvironmentVariable("PATH", OnPath + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    public AddInTests()
    {
        // xUnit builds a new instance for each test, so this clears registrations made by earlier
        // tests; false avoids an exception when Software does not exist yet.
        Registry.LocalMachine.DeleteSubKeyTree("Software", false);
        File.Delete(Record);
    }

    // Writes player scripts, in a folder of Dir, that append their own path to the record.
    static string Player(string folder)
    {
        folder = Path.Combine(Dir, folder);
        Directory.CreateDirectory(folder);
        foreach (string name in new[] { "MMCEDT.exe", "MMCEDT3.exe" })
        {
            string script = Path.Combine(folder, name);
            // "$0" is the path the script was started by, and the record's path is single-quoted
            // for the shell.
            File.WriteAllText(script, "#!/bin/sh\necho \"$0\" >> '" + Record + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();
        }
        return folder;
    }

    // Registers a subkey of the app's key, with an AppPath when one is given.
    static void Register(string root, string app, string subKey, string appPath)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + app + @"\" + subKey))
            if (appPath != null)
                key.SetValue("AppPath", appPath);
    }

    static void AssertStarted(string folder, string name = "MMCEDT.exe")
    {
        string started = "";
        // Polls up to 100 times at 50 ms, about five seconds, because the record can appear after
        // Launch returns.
        for (int i = 0; i < 100 && started == ""; i++)
        {
            Thread.Sleep(50);
            started = File.Exists(Record) ? File.ReadAllText(Record) : "";
        }
        // Trim drops the newline that echo adds; two recorded lines would fail the comparison.
        Assert.Equal(Path.Combine(Dir, folder, name), started.Trim());
        // Deleting the record lets a second launch in the same test wait for its own entry.
        File.Delete(Record);
    }

    static void LaunchOld(object addIn, Old.MediaExperience experience)
    {
        ((Old.IAddInModule)addIn).Initialize(new Hashtable(), new Hashtable());
        ((Old.IAddInEntryPoint)addIn).Launch(new Old.AddInHost { CurrentExperience = experience });
        ((Old.IAddInModule)addIn).Uninitialize();
    }

    static void LaunchNew(MediaExperience experience)
    {
        object addIn = new MCEDTAddIn();
        ((New.IAddInModule)addIn).Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
        ((New.IAddInEntryPoint)addIn).Launch(new New.AddInHost { MediaCenterEnvironment = new MediaCenterEnvironment { MediaExperience = experience } });
        ((New.IAddInModule)addIn).Uninitialize();
    }

    static float PlayRateAfterLaunch(float rate)
    {
        MediaTransport transport = new MediaTransport { PlayRate = rate };
        LaunchNew(new MediaExperience { Transport = transport });
        // For example, a rate of 2 is expected to become 0, while a rate of 1 stays 1.
        return transport.PlayRate;
    }

    [Fact]
    public void OlderHostLaunchesMCEDTAddIn3WithNoExperienceOrTransport()
    {
        // Covers both a null experience and one whose Transport is null.
        foreach (Old.MediaExperience experience in new[] { null, new Old.MediaExperience() })
        {
            LaunchOld(new MCEDTAddIn3(), experience);
            AssertStarted("path", "MMCEDT3.exe");
        }
    }

    [Fact]
    public void OlderHostLaunchesMCEDTAddIn()
    {
        LaunchOld(new MCEDTAddIn(), new Old.MediaExperience { Transport = new Old.MediaTransport { PlayRate = 2f } });
        AssertStarted("path");
    }

    [Fact]
    public void NewerHostStopsFastPlayAndStartsTheRegisteredPlayer()
    {
        Register(Native, TotalMedia, "1", Player("tm"));
        Assert.Equal(0f, PlayRateAfterLaunch(2f));
        AssertStarted("tm");
    }

    [Fact]
    public void NormalRateIsLeftAndThePlainNameStartsWhenNothingIsRegisteredOrPlaying()
    {
        Assert.Equal(1f, PlayRateAfterLaunch(1f));
        AssertStarted("path");
        foreach (MediaExperience experience in new[] { null, new MediaExperience() })
        {
            LaunchNew(experience);
            AssertStarted("path");
        }
    }

    [Fact]
    public void FirstAppNameWinsOverTheSecond()
    {
        // Digital Theatre is registered first, yet TotalMedia Theatre is expected, so registration
        // order does not decide which player starts.
        Register(Native, Digital, "1", Player("dt"));
        Register(Native, TotalMedia, "1", Player("tm"));
        LaunchNew(null);
        AssertStarted("tm");
    }

    [Fact]
    public void SecondAppNameIsUsedFromTheWow6432NodeKey()
    {
        Register(Wow, Digital, "1", Player("dt"));
        LaunchNew(null);
        AssertStarted("dt");
    }

    [Fact]
    public void FirstListedSubkeyHoldingAnAppPathWins()
    {
        foreach (string subKey in new[] { "a", "b", "c" })
            Register(Native, TotalMedia, subKey, null);
        // The subkey enumeration order is read back rather than assumed; listed[0] keeps no
        // AppPath, so listed[1] should win over listed[2].
        string[] listed = Registry.LocalMachine.OpenSubKey(Native + TotalMedia).GetSubKeyNames();
        Register(Native, TotalMedia, listed[1], Player("second"));
        Register(Native, TotalMedia, listed[2], Player("third"));
        LaunchNew(null);
        AssertStarted("second");
    }
}
