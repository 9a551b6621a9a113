/*
 * Each test works in its own HallsRun, which gives it a fresh working folder and sets the real
 * relay folder aside until disposal. The test starts halls with one argument per Run call and then
 * checks three things: the dialog titles gathered so far, the frames logged per COM port, and the
 * files halls leaves in the folder. Dialogs and the port logs build up across the Run calls of one
 * HallsRun, so later counts include earlier runs.
 */
using Xunit;

// Each command of halls, run through stubs/halls in a fresh working folder.
public class HallsTests
{
    [Fact]
    public void RelayCommandsReachTheLineRoomTxtAndTheDailyHistory()
    {
        using var halls = new HallsRun();
        // The argument reads as card, relay, state, name. "01011hallA" appears in history as
        // 01-01-1 under HALLA, and its frame is card byte 01, 06, 00, relay 01, then 01 for state
        // 1.
        Assert.Equal(0, halls.Run("01011hallA"));
        // State 0 puts 02 in the fifth byte. Relay 08 gives 00 08.
        Assert.Equal(0, halls.Run("03080hallb"));
        Assert.Empty(halls.Dialogs);
        // The port log holds lowercase bytes separated by spaces, while room.txt and history hold
        // the same bytes as uppercase hex with no spaces.
        Assert.Equal(new[] { "01 06 00 01 01 00 d9 9a", "03 06 00 08 02 00 08 8a" }, halls.Sent());
        // Only the last frame sent is left in room.txt.
        Assert.Equal("030600080200088A", File.ReadAllLines(HallsRun.Relay + "room.txt")[0]);
        var daily = halls.Lines(HallsRun.Today);
        // History gets one line per command, in the order they ran.
        Assert.Equal(2, daily.Length);
        Assert.StartsWith("HALLA= 01-01-1 <<010600010100D99A>>  ", daily[0]);
        Assert.StartsWith("HALLB= 03-08-0 <<030600080200088A>>  ", daily[1]);
    }

    [Fact]
    public void PortThatCannotOpenShowsTheCableDialogAndWritesTheErrorFileOnly()
    {
        using var halls = new HallsRun();
        // Running halls.exe under mono bypasses stubs/halls, so no COM1 can open.
        Assert.Equal(0, halls.Run("01011hallA", line: false));
        Assert.Equal(new[] { "Error.." }, halls.Dialogs);
        // The error file is named by month and year, not by day.
        var error = halls.Lines("Halls/ERR " + DateTime.Now.ToString("MM-yyyy") + ".txt");
        Assert.StartsWith("ERROR COM1 --> HALLA= 01-01-1 <<010600010100D99A>>  ", Assert.Single(error));
        Assert.Empty(halls.Lines(HallsRun.Today));
    }

    [Fact]
    public void UnknownCodeIsAppendedAsTemplateThenSentFromItsFilledLine()
    {
        using var halls = new HallsRun();
        // Card 06 has no line in Interface.txt, so halls appends a template line for 06011 with
        // zeros, shows one dialog and sends nothing.
        Assert.Equal(0, halls.Run("06011hallc"));
        Assert.Single(halls.Dialogs);
        Assert.Equal(new[] { "CCRRO,D07,D08,0000000000000000", "06011,000,000,0000000000000000" }, halls.Lines("Halls/Interface.txt"));
        Assert.Empty(halls.Sent());

        // The decimal columns supply the last two bytes: 123 becomes 7b and 045 becomes 2d, which
        // replace the AB CD of the stored hex. Card 10 is sent as 0a.
        File.WriteAllLines(halls.File("Halls/Interface.txt"), new[] { "CCRRO,D07,D08,0000000000000000", "06011,123,045,060600010100ABCD", "10011,216,225,0A0600010100D8E1" });
        Assert.Equal(0, halls.Run("06011hallc"));
        Assert.Equal(0, halls.Run("10011halld"));
        // The count is still one from the first run, so the filled runs showed no dialog.
        Assert.Single(halls.Dialogs);
        Assert.Equal(new[] { "06 06 00 01 01 00 7b 2d", "0a 06 00 01 01 00 d8 e1" }, halls.Sent());
        Assert.StartsWith("HALLD= 10-01-1 <<0A0600010100D8E1>>  ", halls.Lines(HallsRun.Today).Last());
    }

    [Fact]
    public void CardFourCodeTakesItsLastTwoBytesFromTheInterfaceLine()
    {
        using var halls = new HallsRun();
        Directory.CreateDirectory(halls.File("Halls"));
        // The last two bytes come out as 29 cf, from 041 and 207.
        File.WriteAllLines(halls.File("Halls/Interface.txt"), new[] { "CCRRO,D07,D08,0000000000000000", "04021,041,207,04060002010029CF" });
        Assert.Equal(0, halls.Run("04021hall"));
        Assert.Empty(halls.Dialogs);
        Assert.Equal(new[] { "04 06 00 02 01 00 29 cf" }, halls.Sent());
    }

    [Fact]
    public void TestRunsSwitchRelaysWithASummaryAndHistoryLinePerStep()
    {
        using var halls = new HallsRun();
        // test0102 switches card 01, relay 02 on and then off, with one dialog and one history
        // line per step.
        Assert.Equal(0, halls.Run("test0102"));
        Assert.Equal(2, halls.Dialogs.Count);
        Assert.Equal(new[] { "01 06 00 02 01 00 29 9a", "01 06 00 02 02 00 29 6a" }, halls.Sent());
        var daily = halls.Lines(HallsRun.Today);
        Assert.StartsWith("TEST= 01-02-1 <<010600020100299A>>", daily[0]);
        Assert.StartsWith("TEST= 01-02-0 <<010600020200296A>>", daily[1]);

        Assert.Equal(0, halls.Run("test01"));
        // test01 adds 16 dialogs, one per step, bringing the total from 2 to 18.
        Assert.Equal(18, halls.Dialogs.Count);
        var card = halls.Sent().Skip(2).ToArray();
        Assert.Equal(16, card.Length);
        for (int i = 0; i < 16; i++)
        {
            // Each of relays 1 to 8 is switched on first and then off. For example, i=9 gives
            // relay 02 with state byte 02.
            Assert.StartsWith($"01 06 00 {i % 8 + 1:x2} {i / 8 + 1:x2} 00", card[i]);
        }
        Assert.Equal(18, halls.Lines(HallsRun.Today).Length);

        // A trailing state digit makes a single step, here relay 02 off, bringing the port log to
        // 19 frames.
        Assert.Equal(0, halls.Run("test01020"));
        Assert.Equal("01 06 00 02 02 00 29 6a", halls.Sent().Last());
        Assert.Equal(19, halls.Sent().Length);
        Assert.StartsWith("TEST= 01-02-0 ", halls.Lines(HallsRun.Today).Last());
    }

    [Fact]
    public void IniSummaryIncompleteArgumentAndHelpEachShowOneDialogAndSendNothing()
    {
        using var halls = new HallsRun();
        // A null argument starts halls with no argument. Return alone does not answer yes on the
        // help dialog, so no chrome.log appears.
        foreach (var arg in new[] { "?", "ab", null })
        {
            Assert.Equal(0, halls.Run(arg));
        }
        Assert.Equal(3, halls.Dialogs.Count);
        Assert.Empty(halls.Sent());
        Assert.False(File.Exists(halls.File("chrome.log")));
    }

    [Fact]
    public void FirstStartSeedsItsFilesAndALaterStartKeepsThem()
    {
        using var halls = new HallsRun();
        Assert.Equal(0, halls.Run("?"));
        Assert.Equal(new[] { "2  2=Ctrl_Relay,Other=Serialcon.exe", "1  COM1-6 Default=1" }, halls.Lines("halls.ini").Take(2));
        Assert.Equal("Cmd", halls.Lines("hallsbat.bat").Last());
        Assert.Equal(new[] { "CCRRO,D07,D08,0000000000000000" }, halls.Lines("Halls/Interface.txt"));

        // On a later start halls leaves the existing Interface.txt as it is, with the appended
        // line still there.
        File.AppendAllLines(halls.File("Halls/Interface.txt"), new[] { "04021,041,207,04060002010029CF" });
        Assert.Equal(0, halls.Run("?"));
        Assert.Equal(2, halls.Lines("Halls/Interface.txt").Length);
    }

    [Fact]
    public void StartUpBacksUpTheRelayFolderAndUsesTheNamedFoldersAndComPort()
    {
        using var halls = new HallsRun();
        // Any real relay folder was already set aside by HallsRun, so this one is fresh and gets
        // deleted on disposal.
        Directory.CreateDirectory(HallsRun.Relay);
        File.WriteAllText(HallsRun.Relay + "a.txt", "relay a");
        File.WriteAllText(HallsRun.Relay + "b.txt", "relay b");
        File.WriteAllText(halls.File("b.txt"), "mine");
        Directory.CreateDirectory(halls.File("net1"));
        Directory.CreateDirectory(halls.File("net2"));
        // REPOPOK.TXT names the backup target and repotxt.txt names the history folder.
        File.WriteAllText(halls.File("REPOPOK.TXT"), halls.File("net1/") + "\n");
        File.WriteAllText(halls.File("repotxt.txt"), halls.File("net2/") + "\n");
        File.WriteAllLines(halls.File("halls.ini"), new[] { "2  2=Ctrl_Relay,Other=Serialcon.exe", "3  COM1-6 Default=1" });

        Assert.Equal(0, halls.Run("01011hallA"));
        Assert.Equal("relay b", File.ReadAllText(halls.File("net1/BackupHalls/b.txt")));
        Assert.Equal("relay a", File.ReadAllText(halls.File("a.txt")));
        // Files already in the working folder are not overwritten by relay copies.
        Assert.Equal("mine", File.ReadAllText(halls.File("b.txt")));
        Assert.False(Directory.Exists(halls.File("BackupHalls")));
        Assert.StartsWith("HALLA= 01-01-1 ", Assert.Single(halls.Lines("net2/" + HallsRun.Today)));
        Assert.Equal(new[] { "01 06 00 01 01 00 d9 9a" }, halls.Sent("COM3"));
    }

    [Fact]
    public void SerialconInTheRelayFolderReplacesAWorkingCopyOfAnotherTime()
    {
        using var halls = new HallsRun();
        Directory.CreateDirectory(HallsRun.Relay);
        File.WriteAllText(HallsRun.Relay + "serialcon.exe", "relay copy");
        File.WriteAllText(halls.File("serialcon.exe"), "working copy");
        // The working copy is dated a day earlier so its time differs from the relay copy.
        File.SetLastWriteTime(halls.File("serialcon.exe"), DateTime.Now.AddDays(-1));
        Directory.CreateDirectory(halls.File("BackupHalls"));

        Assert.Equal(0, halls.Run("?"));
        Assert.Equal(3, halls.Dialogs.Count);
        Assert.Equal("relay copy", File.ReadAllText(halls.File("serialcon.exe")));
        Assert.Equal("relay copy", File.ReadAllText(halls.File("halls2.exe")));
        Assert.Equal("relay copy", File.ReadAllText(halls.File("BackupHalls/serialcon.exe")));
    }

    [Fact]
    public void CardAddressSendsTheBroadcastFrameForCardsOneToFiveOnly()
    {
        using var halls = new HallsRun();
        Assert.Equal(0, halls.Run("card03"));
        Assert.Empty(halls.Dialogs);
        // The broadcast frame addresses card 00 and carries the card number in its sixth byte.
        Assert.Equal(new[] { "00 06 40 00 00 03 dd da" }, halls.Sent());
        Assert.Matches("^CARD= 03-.* <<000640000003DDDA>>  ", Assert.Single(halls.Lines(HallsRun.Today)));

        Assert.Equal(0, halls.Run("card09"));
        // Card 09 is outside 1 to 5, so it gets one dialog and no new frame.
        Assert.Single(halls.Dialogs);
        Assert.Single(halls.Sent());
    }

    [Fact]
    public void ProcedureOneNeedsSerialconWhichSendsTheFrameOfRoomTxt()
    {
        using var halls = new HallsRun();
        File.WriteAllLines(halls.File("halls.ini"), new[] { "1  2=Ctrl_Relay,Other=Serialcon.exe", "1  COM1-6 Default=1" });
        Assert.Equal(0, halls.Run("02021hallx"));
        Assert.Single(halls.Dialogs);
        Assert.Empty(halls.Sent());

        File.Copy(Path.Combine(HallsRun.Repo, "stubs/serialcon/bin/Debug/net48/serialcon.exe"), halls.File("serialcon.exe"));
        Assert.Equal(0, halls.Run("02021hallx"));
        Assert.Single(halls.Dialogs);
        Assert.Equal(new[] { "02 06 00 02 01 00 29 a9" }, halls.Sent());
        // Both runs wrote a history line, including the first one, which sent nothing.
        Assert.Equal(2, halls.Lines(HallsRun.Today).Length);
    }

    [Fact]
    public void YesOnTheHelpDialogStartsHallsbatAndTheManual()
    {
        using var halls = new HallsRun();
        // Tab moves the focus to Yes, so halls starts hallsbat and the manual, which is logged to
        // chrome.log.
        Assert.Equal(0, halls.Run(null, "Tab Return"));
        Assert.Single(halls.Dialogs);
        Assert.Equal(new[] { "manual.example/pdf/halls.pdf" }, halls.Lines("chrome.log"));
    }
}
