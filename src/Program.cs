/*
 * Drives relay cards over a serial port from a command-line argument such as 01031, made of a
 * card, a relay and an action, and keeps local and shared copies of its support files. Main
 * prepares folders, seed files and the serialcon.exe copies, reads halls.ini for the mode and COM
 * port, then splits the argument into the static c* fields that the command methods read. MainOpen
 * maps the five-character code to a 16-character frame text and saves it to room.txt. It then
 * either builds and sends eight bytes through Ctrl_Relay and SendCom or starts serialcon.exe.
 * SaveHistory writes results to dated log files, and nError carries a failure from the sending
 * methods back to MainOpen and CardAddress so that a failed command skips the normal daily line.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace halls {
    static class Program {
        /// <summary>
        /// Debug switch. A value of 1, set by Main when a marker file exists, makes Ctrl_Relay show
        /// its byte values and matching Interface.txt lines. A value of 9 sends SaveHistory output
        /// to check.txt and shows extra messages in Main and BackupHalls. A value of 0 keeps all of
        /// these off.
        /// </summary>
        static int insource = 0;
        /// <summary>
        /// Failure flag shared across methods. MainOpen clears it to 0 before each dispatch,
        /// SendCom and Ctrl_Relay set it to 1, and MainOpen and CardAddress test it afterwards to
        /// decide whether to write the normal log line.
        /// </summary>
        static int nError = 0;
        /// <summary>
        /// Port name used by SendCom. Main replaces it with COM plus the first character of the
        /// second halls.ini line, so only single-digit ports 1 to 9 can be chosen, and a 0 or a
        /// blank keeps COM1.
        /// </summary>
        static string cCom = "COM1";
        /// <summary>
        /// The path starts with a slash, so it resolves against the root of the current drive
        /// (the file system's root under Mono), not the working folder.
        /// </summary>
        static string fHalls = @"/ctrl_relay_serial/";
        /// <summary>
        /// Backup folder for the files in fHalls. It is relative to the working folder unless Main
        /// finds the folder named on the first line of REPOPOK.TXT. That name is joined by plain
        /// concatenation, so it must end with a separator.
        /// </summary>
        static string bHalls = "BackupHalls/";
        /// <summary>
        /// Folder prefix for the log files. Main sets it to an optional folder from repotxt.txt and
        /// then appends Halls/, so by default the logs land in the same Halls folder as
        /// Interface.txt.
        /// </summary>
        static string fBackupTxt = "";
        /// <summary>
        /// Mode taken from the first two characters of halls.ini, trimmed. "2" makes MainOpen send
        /// through Ctrl_Relay; any other value, including this default, makes it start
        /// serialcon.exe.
        /// </summary>
        static String cSelect = "0";

        /// <summary>
        /// The first argument, trimmed and upper-cased. The TEST and CARD prefixes select TestHalls
        /// and CardAddress; anything else is read as a card-relay-action code.
        /// </summary>
        static string cHalls;
        /// <summary>
        /// Two-character card number, the first part of cProcess and of each log line.
        /// </summary>
        static string cCard;
        /// <summary>
        /// Two-character relay number, the middle part of cProcess.
        /// </summary>
        static string cReley;
        /// <summary>
        /// One-character action, the last part of cProcess; the tables hold entries for 1 and 0
        /// only.
        /// </summary>
        static string cActive;
        /// <summary>
        /// Label written first on each log line. It holds the argument text after the fifth
        /// character (empty when the argument is exactly five characters long), or TEST, or CARD.
        /// </summary>
        static string cRoom;
        /// <summary>
        /// Five-character key, card + relay + action, that selects the entries in MainOpen, in
        /// Ctrl_Relay and in Interface.txt; for example 01 + 03 + 1 gives 01031.
        /// </summary>
        static string cProcess;
        /// <summary>
        /// Sixteen hex characters of the frame for the current command. MainOpen or CardAddress
        /// fills it, Ctrl_Relay may replace it from Interface.txt, and it is written to room.txt
        /// and to the log line.
        /// </summary>
        static string cInterface;

        // void Braralix_Mess
        static void Braralix_Mess(String cfWord)
        {
            // Modal box with an empty caption and the hand icon. It blocks until OK is pressed,
            // which is what paces the repeated steps in TestHalls. The three trailing new lines
            // only add space under the text.
            System.Windows.Forms.MessageBox.Show(cfWord + Environment.NewLine + Environment.NewLine + Environment.NewLine, ""
              , System.Windows.Forms.MessageBoxButtons.OK
              , System.Windows.Forms.MessageBoxIcon.Hand
              );
        }
        /// <summary>
        /// Answers the ? argument. It shows the halls.ini layout together with the mode now in
        /// cSelect, the procedure that mode selects (Ctrl_Relay() for 2, serialcon.exe otherwise)
        /// and the port in cCom, all as Main has already read them.
        /// </summary>
        static void HallsReadMe()
        {
            string rData = "";
            switch (cSelect)
            {
                case "2":
                    rData = "Ctrl_Relay()";
                    break;
                default:
                    rData = "serialcon.exe";
                    break;
            }
            System.Windows.Forms.MessageBox.Show("รูปแบบคำสั่ง halls.ini" + Environment.NewLine + Environment.NewLine + cSelect + " = PROCEDURE : " + rData + Environment.NewLine + "COM       : " + cCom);
        }
        /// <summary>
        /// Shown when no argument is given: a help box with the program's last-write time and the
        /// command forms, plus a Yes/No choice whose default button is No.
        /// </summary>
        static void HallsWEBRead()
        {
            string rxTime = "";
            // Looked up by name in the working folder; when the file is absent, the date part of
            // the message stays empty.
            if (File.Exists("halls.exe"))
            {
                rxTime = File.GetLastWriteTime("halls.exe").ToString();
            }

            System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show("วันที่โปรแกรม " + rxTime + Environment.NewLine + Environment.NewLine
                + "halls ccrra สั่งไฟการ์ด cc รีเลย์ rr สถานะ(0=ปิด 1=เปิด)" + Environment.NewLine
                + "halls testcc ทดสอบการ์ด cc เปิด/ปิด 8 รีเลย" + Environment.NewLine
                + "halls testccrr ทดสอบการ์ด cc เปิด/ปิด รีเลย์ rr" + Environment.NewLine
                + "halls testccrra ทดสอบการ์ด cc เปิด/ปิด รีเลย์ rr ตามเงื่อนไข a" + Environment.NewLine
                + Environment.NewLine + "เลือก Yes เพื่อเข้า DOS และ เวบ"
                , ""
              , System.Windows.Forms.MessageBoxButtons.YesNo
              , System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button2
              );
            // Yes opens a command prompt through hallsbat.bat, which Main has seeded, and opens
            // the manual in Chrome through OpenWebSite.
            if (res == System.Windows.Forms.DialogResult.Yes)
            {
                System.Diagnostics.Process.Start("hallsbat.bat");
                OpenWebSite("manual.example/pdf/halls.pdf");
            }
        }


        // void Ctrl_Relay
        static void Ctrl_Relay()
        {
            // The first six bytes come from cInterface as MainOpen left it. Each is the second
            // digit of one of the first six two-character pairs, parsed as decimal. That digit
            // equals the pair's byte value only because every first digit in MainOpen's table is
            // 0. For 010600010100D99A this gives 1,6,0,1,1,0.
            int cHex0 = int.Parse(cInterface.Substring(1, 1));
            int cHex1 = int.Parse(cInterface.Substring(3, 1));
            int cHex2 = int.Parse(cInterface.Substring(5, 1));
            int cHex3 = int.Parse(cInterface.Substring(7, 1));
            int cHex4 = int.Parse(cInterface.Substring(9, 1));
            int cHex5 = int.Parse(cInterface.Substring(11, 1));
            // The last two bytes come from the switch below, keyed by cProcess. Both stay 0 for a
            // code with no entry or with an entry of zeros, and that sends the lookup on to
            // Interface.txt.
            int cHex6 = 0;
            int cHex7 = 0;
            // Literals such as 090 are plain decimal in C#, which has no octal literals, so 090 is
            // ninety. Example: 01011 gives 217 and 154, sent as the seventh and eighth bytes.
            switch (cProcess)
            {
                case "01011":
                    cHex6 = 217;
                    cHex7 = 154;
                    break;
                case "01010":
                    cHex6 = 217;
                    cHex7 = 106;
                    break;
                case "01021":
                    cHex6 = 41;
                    cHex7 = 154;
                    break;
                case "01020":
                    cHex6 = 41;
                    cHex7 = 106;
                    break;
                case "01031":
                    cHex6 = 120;
                    cHex7 = 090;
                    break;
                case "01030":
                    cHex6 = 120;
                    cHex7 = 170;
                    break;
                case "01041":
                    cHex6 = 201;
                    cHex7 = 155;
                    break;
                case "01040":
                    cHex6 = 201;
                    cHex7 = 107;
                    break;
                case "01051":
                    cHex6 = 152;
                    cHex7 = 091;
                    break;
                case "01050":
                    cHex6 = 152;
                    cHex7 = 171;
                    break;
                case "01061":
                    cHex6 = 104;
                    cHex7 = 091;
                    break;
                case "01060":
                    cHex6 = 104;
                    cHex7 = 171;
                    break;
                case "01071":
                    cHex6 = 57;
                    cHex7 = 155;
                    break;
                case "01070":
                    cHex6 = 57;
                    cHex7 = 107;
                    break;
                case "01081":
                    cHex6 = 9;
                    cHex7 = 152;
                    break;
                case "01080":
                    cHex6 = 9;
                    cHex7 = 104;
                    break;
                //---
                case "02011":
                    cHex6 = 217;
                    cHex7 = 169;
                    break;
                case "02010":
                    cHex6 = 217;
                    cHex7 = 089;
                    break;
                case "02021":
                    cHex6 = 41;
                    cHex7 = 169;
                    break;
                case "02020":
                    cHex6 = 41;
                    cHex7 = 089;
                    break;
                case "02031":
                    cHex6 = 120;
                    cHex7 = 105;
                    break;
                case "02030":
                    cHex6 = 120;
                    cHex7 = 153;
                    break;
                case "02041":
                    cHex6 = 201;
                    cHex7 = 168;
                    break;
                case "02040":
                    cHex6 = 201;
                    cHex7 = 088;
                    break;
                case "02051":
                    cHex6 = 152;
                    cHex7 = 104;
                    break;
                case "02050":
                    cHex6 = 152;
                    cHex7 = 152;
                    break;
                case "02061":
                    cHex6 = 104;
                    cHex7 = 104;
                    break;
                case "02060":
                    cHex6 = 104;
                    cHex7 = 152;
                    break;
                case "02071":
                    cHex6 = 57;
                    cHex7 = 168;
                    break;
                case "02070":
                    cHex6 = 57;
                    cHex7 = 088;
                    break;
                case "02081":
                    cHex6 = 9;
                    cHex7 = 171;
                    break;
                case "02080":
                    cHex6 = 9;
                    cHex7 = 091;
                    break;
                //---
                case "03011":
                    cHex6 = 216;
                    cHex7 = 120;
                    break;
                case "03010":
                    cHex6 = 216;
                    cHex7 = 136;
                    break;
                case "03021":
                    cHex6 = 40;
                    cHex7 = 120;
                    break;
                case "03020":
                    cHex6 = 40;
                    cHex7 = 136;
                    break;
                case "03031":
                    cHex6 = 121;
                    cHex7 = 184;
                    break;
                case "03030":
                    cHex6 = 121;
                    cHex7 = 072;
                    break;
                case "03041":
                    cHex6 = 200;
                    cHex7 = 121;
                    break;
                case "03040":
                    cHex6 = 200;
                    cHex7 = 137;
                    break;
                case "03051":
                    cHex6 = 153;
                    cHex7 = 185;
                    break;
                case "03050":
                    cHex6 = 153;
                    cHex7 = 073;
                    break;
                case "03061":
                    cHex6 = 105;
                    cHex7 = 185;
                    break;
                case "03060":
                    cHex6 = 105;
                    cHex7 = 073;
                    break;
                case "03071":
                    cHex6 = 56;
                    cHex7 = 121;
                    break;
                case "03070":
                    cHex6 = 56;
                    cHex7 = 137;
                    break;
                case "03081":
                    cHex6 = 8;
                    cHex7 = 122;
                    break;
                case "03080":
                    cHex6 = 8;
                    cHex7 = 138;
                    break;
                //---
                case "04011":
                    cHex6 = 217;
                    cHex7 = 207;
                    break;
                case "04010":
                    cHex6 = 217;
                    cHex7 = 063;
                    break;
                // From here on, through all of card 05, every entry is 0 and 0. These codes are
                // therefore sent only after their last two bytes are set in Interface.txt.
                case "04021":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "04020":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "04031":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "04030":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "04041":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "04040":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04051":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04050":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04061":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04060":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04071":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04070":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04081":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "04080":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                //---
                case "05011":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05010":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05021":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05020":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05031":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05030":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05041":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;
                case "05040":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05051":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05050":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05061":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05060":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05071":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05070":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05081":
                    cHex6 = 0;
                    cHex7 = 0;

                    break;
                case "05080":
                    cHex6 = 0;
                    cHex7 = 0;
                    break;

            }
            // Debug view of the values before any Interface.txt lookup, so a later replacement
            // from the file isn't shown here.
            if (insource == 1)
            {
                Braralix_Mess("cInterface : " + cInterface + Environment.NewLine
                    + cHex0.ToString() + "," + cHex1.ToString() + "," + cHex2.ToString() + "," + cHex3.ToString() + "," + cHex4.ToString() + "," + cHex5.ToString()
                    + "," + cHex6.ToString() + "," + cHex7.ToString());
            }
            // Fallback for codes without table bytes. Each line of Halls/Interface.txt is laid out
            // as code,nnn,nnn,16 hex characters, like the seed line Main writes, so a matching
            // line must be at least 30 characters long. Contains matches the code anywhere in the
            // line, and the loop doesn't stop at a match, so the last matching line wins.
            if ((cHex6 + cHex7) == 0)
            {
                if (File.Exists(@"Halls/Interface.txt"))
                {
                    string lineToRead;
                    bool lfKeycode = false;
                    StreamReader stream = new StreamReader(@"Halls/Interface.txt");
                    while ((lineToRead = stream.ReadLine()) != null)
                    {
                        if (lineToRead.Contains(cProcess))
                        {
                            if (insource == 1)
                            {
                                Braralix_Mess("OK  -->"
                                    + lineToRead.Substring(0, 5)
                                    + "," + lineToRead.Substring(6, 3)
                                    + "," + lineToRead.Substring(10, 3)
                                    + "," + lineToRead.Substring(14, 16));
                            }
                            cHex6 = int.Parse(lineToRead.Substring(6, 3));
                            cHex7 = int.Parse(lineToRead.Substring(10, 3));
                            // A code that MainOpen doesn't know has six zero bytes: they are
                            // read as hex pairs from the line's interface column (characters
                            // 14 to 29).
                            if ((cHex0 + cHex1 + cHex2 + cHex3 + cHex4 + cHex5) == 0)
                            {
                                cInterface = lineToRead.Substring(14, 16);
                                cHex0 = Convert.ToInt32(cInterface.Substring(0, 2), 16);
                                cHex1 = Convert.ToInt32(cInterface.Substring(2, 2), 16);
                                cHex2 = Convert.ToInt32(cInterface.Substring(4, 2), 16);
                                cHex3 = Convert.ToInt32(cInterface.Substring(6, 2), 16);
                                cHex4 = Convert.ToInt32(cInterface.Substring(8, 2), 16);
                                cHex5 = Convert.ToInt32(cInterface.Substring(10, 2), 16);
                            }
                            lfKeycode = true;
                        }
                    }
                    stream.Close();
                    // When no line matched, a template line with 000,000 and the current frame
                    // text is appended. Because both bytes are still 0, the error below follows.
                    // For 04021 the new line is 04021,000,000,04060002010029CF, which keeps
                    // matching and giving zeros on later runs until its two numbers are edited.
                    if (!lfKeycode)
                    {
                        using (StreamWriter sw = File.AppendText(@"Halls/Interface.txt"))
                        {
                            sw.WriteLine(cProcess + ",000,000," + cInterface);
                            sw.Close();
                        }
                    }
                }
            }
            // Still zero after the lookup, so the command isn't sent. nError stops MainOpen's log
            // line, and nothing is written to the error log either.
            if ((cHex6 + cHex7) == 0)
            {
                Braralix_Mess(cProcess + " ไม่ได้ตั้งค่า ต้องตั้งค่าใน Halls\\Interface.txt ");
                nError = 1;
            }
            else
            {
                // The casts keep only the low eight bits, so values must stay within 0 to 255; a
                // value of 300 read from Interface.txt would go out as 44.
                byte[] txBuffer = { (byte)cHex0, (byte)cHex1, (byte)cHex2, (byte)cHex3, (byte)cHex4, (byte)cHex5, (byte)cHex6, (byte)cHex7 };
                SendCom(txBuffer);
            }

        }

        // void SendCom
        static void SendCom(byte[] txBuffer)
        {
            // Opens the port for this one write at 9600 baud, 8 data bits, no parity and one stop
            // bit, then closes it again, so no port is held between calls or between the steps of
            // TestHalls.
            try
            {
                SerialPort _serialPort = new SerialPort();
                _serialPort.PortName = cCom;
                _serialPort.BaudRate = 9600;
                _serialPort.Parity = Parity.None;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = StopBits.One;
                _serialPort.Open();

                _serialPort.Write(txBuffer, 0, txBuffer.Length);
                _serialPort.Close();
                _serialPort.Dispose();
            }
            catch
            {
                // Any failure, whether in opening, configuring or writing, ends here. The box is
                // shown, nError is set so the callers skip the daily log line, and the command
                // goes to the monthly error file instead.
                System.Windows.Forms.MessageBox.Show(" กรุณาตรวจสอบสาย USB", "Error..", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                nError = 1;
                SaveHistory(nError);
            }
        }

        // void MainOpen
        static void MainOpen(int nWarn)
        {
            // Turns cProcess into the frame text, publishes it in room.txt and dispatches by
            // cSelect. Clearing cInterface first lets the empty check below tell an unknown code
            // apart from a previous call's value.
            cInterface = "";
            // Keys cover card 01 to 05, relay 01 to 08 and action 1 or 0; any other code, such as
            // 06011 or 01091, finds no case.
            switch (cProcess)
            {
                //---
                case "01011":
                    cInterface = "010600010100D99A";
                    break;
                case "01010":
                    cInterface = "010600010200D96A";
                    break;
                //-----------------------------------------------------------
                case "01021":
                    cInterface = "010600020100299A";
                    break;
                case "01020":
                    cInterface = "010600020200296A";
                    break;
                //-----------------------------------------------------------
                case "01031":
                    cInterface = "010600030100785A";
                    break;
                case "01030":
                    cInterface = "01060003020078AA";
                    break;
                //-----------------------------------------------------------
                case "01041":
                    cInterface = "010600040100C99B";
                    break;
                case "01040":
                    cInterface = "010600040200C96B";
                    break;
                //-----------------------------------------------------------
                case "01051":
                    cInterface = "010600050100985B";
                    break;
                case "01050":
                    cInterface = "01060005020098AB";
                    break;
                //-----------------------------------------------------------
                case "01061":
                    cInterface = "010600060100685B";
                    break;
                case "01060":
                    cInterface = "01060006020068AB";
                    break;
                //-----------------------------------------------------------
                case "01071":
                    cInterface = "010600070100399B";
                    break;
                case "01070":
                    cInterface = "010600070200396B";
                    break;
                    //-----------------------------------------------------------
                case "01081":
                    cInterface = "0106000801000998";
                    break;
                case "01080":
                    cInterface = "0106000802000968";
                    break;

                //---
                case "02011":
                    cInterface = "020600010100D9A9";
                    break;
                case "02010":
                    cInterface = "020600010200D959";
                    break;
                //-----------------------------------------------------------
                case "02021":
                    cInterface = "02060002010029A9";
                    break;
                case "02020":
                    cInterface = "0206000202002959";
                    break;
                //-----------------------------------------------------------
                case "02031":
                    cInterface = "0206000301007869";
                    break;
                case "02030":
                    cInterface = "0206000302007899";
                    break;
                //-----------------------------------------------------------
                case "02041":
                    cInterface = "020600040100C9A8";
                    break;
                case "02040":
                    cInterface = "020600040200C958";
                    break;
                //-----------------------------------------------------------
                case "02051":
                    cInterface = "0206000501009868";
                    break;
                case "02050":
                    cInterface = "0206000502009898";
                    break;
                //-----------------------------------------------------------
                case "02061":
                    cInterface = "0206000601006868";
                    break;
                case "02060":
                    cInterface = "0206000602006898";
                    break;

                //-----------------------------------------------------------
                case "02071":
                    cInterface = "02060007010039A8";
                    break;
                case "02070":
                    cInterface = "0206000702003958";
                    break;
                    //-----------------------------------------------------------
                case "02081":
                    cInterface = "02060008010009AB";
                    break;
                case "02080":
                    cInterface = "020600080200095B";
                    break;

                //---
                case "03011":
                    cInterface = "030600010100D878";
                    break;
                case "03010":
                    cInterface = "030600010200D888";
                    break;
                //-----------------------------------------------------------
                case "03021":
                    cInterface = "0306000201002878";
                    break;
                case "03020":
                    cInterface = "0306000202002888";
                    break;
                //-----------------------------------------------------------
                case "03031":
                    cInterface = "03060003010079B8";
                    break;
                case "03030":
                    cInterface = "0306000302007948";
                    break;
                //-----------------------------------------------------------
                case "03041":
                    cInterface = "030600040100C879";
                    break;
                case "03040":
                    cInterface = "030600040200C889";
                    break;
                //-----------------------------------------------------------
                case "03051":
                    cInterface = "03060005010099B9";
                    break;
                case "03050":
                    cInterface = "0306000502009949";
                    break;
                //-----------------------------------------------------------
                case "03061":
                    cInterface = "03060006010069B9";
                    break;
                case "03060":
                    cInterface = "0306000602006949";
                    break;
                //-----------------------------------------------------------
                case "03071":
                    cInterface = "0306000701003879";
                    break;
                case "03070":
                    cInterface = "0306000702003889";
                    break;
                    //-----------------------------------------------------------
                case "03081":
                    cInterface = "030600080100087A";
                    break;
                case "03080":
                    cInterface = "030600080200088A";
                    break;
                //--
                case "04011":
                    cInterface = "040600010100D9CF";
                    break;
                case "04010":
                    cInterface = "040600010200D93F";
                    break;
                //-----------------------------------------------------------
                case "04021":
                    cInterface = "04060002010029CF";
                    break;
                case "04020":
                    cInterface = "040600020200293F";
                    break;
                //-----------------------------------------------------------
                case "04031":
                    cInterface = "040600030100780F";
                    break;
                case "04030":
                    cInterface = "04060003020078FF";
                    break;
                //-----------------------------------------------------------
                case "04041":
                    cInterface = "040600040100C9CE";
                    break;
                case "04040":
                    cInterface = "040600040200C93E";
                    break;
                //-----------------------------------------------------------
                case "04051":
                    cInterface = "040600050100980E";
                    break;
                case "04050":
                    cInterface = "04060005020098FE";
                    break;
                //-----------------------------------------------------------
                case "04061":
                    cInterface = "040600060100680E";
                    break;
                case "04060":
                    cInterface = "04060006020068FE";
                    break;

                case "04071":
                    cInterface = "04060007010039CE";
                    break;
                case "04070":
                    cInterface = "040600070200393E";
                    break;
                //-----------------------------------------------------------
                case "04081":
                    cInterface = "04060008010009CD";
                    break;
                case "04080":
                    cInterface = "040600080200093D";
                    break;
                //--
                case "05011":
                    cInterface = "050600010100D81E";
                    break;
                case "05010":
                    cInterface = "050600010200D8EE";
                    break;
                //-----------------------------------------------------------
                case "05021":
                    cInterface = "050600020100281E";
                    break;
                case "05020":
                    cInterface = "05060002020028EE";
                    break;
                //-----------------------------------------------------------
                case "05031":
                    cInterface = "05060003010079DE";
                    break;
                case "05030":
                    cInterface = "050600030200792E";
                    break;
                //-----------------------------------------------------------
                case "05041":
                    cInterface = "050600040100C81F";
                    break;
                case "05040":
                    cInterface = "050600040200C8EF";
                    break;
                //-----------------------------------------------------------
                case "05051":
                    cInterface = "05060005010099DF";
                    break;
                case "05050":
                    cInterface = "050600050200992F";
                    break;
                //-----------------------------------------------------------
                case "05061":
                    cInterface = "05060006010069DF";
                    break;
                case "05060":
                    cInterface = "050600060200692F";
                    break;
                //-----------------------------------------------------------
                case "05071":
                    cInterface = "050600070100381F";
                    break;
                case "05070":
                    cInterface = "05060007020038EF";
                    break;
                //-----------------------------------------------------------
                case "05081":
                    cInterface = "050600080100081C";
                    break;
                case "05080":
                    cInterface = "05060008020008EC";
                    break;
            }
            // An unknown code becomes sixteen zeros. In Ctrl_Relay mode that sends the lookup to
            // Interface.txt, where a line for the code can supply the whole frame.
            if (cInterface == "")
            {
                cInterface = "0000000000000000";
            }
            // room.txt in fHalls is overwritten on every call with one line of frame text, so it
            // holds the frame of the latest call.
            TextWriter twRoom = new StreamWriter(fHalls + "room.txt");
            twRoom.WriteLine(cInterface);
            twRoom.Close();
            // Reset before dispatch so that a failure from an earlier command, such as a previous
            // step of TestHalls, doesn't suppress this command's log line.
            nError = 0;
            switch (cSelect)
            {
                case "2":
                    Ctrl_Relay();
                    break;
                default:
                    // serialcon.exe is looked for in the working folder, where Main keeps it in
                    // step with the copy in fHalls. It is started without arguments and isn't
                    // waited for.
                    if (File.Exists("serialcon.exe"))
                    {
                        System.Diagnostics.Process.Start("serialcon.exe");
                    }
                    else
                    {
                        Braralix_Mess("ไม่พบไฟล์ชื่อ serialcon.exe กรุณาติดต่อ Halls");
                    }
                    break;
            }
            // TestHalls passes 1, so each test step shows the card, relay, action and frame; the
            // command-line path passes 0.
            if (nWarn == 1)
            {
                Braralix_Mess("CARD    = " + cCard + Environment.NewLine
                    + "RELEY   = " + cReley + Environment.NewLine
                    + "OPTION= " + cActive + Environment.NewLine
                    + Environment.NewLine
                    + "cInterface   = " + cInterface
                    );
            }
            // A failure inside Ctrl_Relay (a port error, already logged to the error file, or a
            // code not configured) has set nError to 1, so the normal daily line is skipped. When
            // serialcon.exe is started, nError stays 0 and the command is always logged as done.
            if (nError == 0)
            {
                SaveHistory(nError);
            }
        }
        static void SaveHistory(int nHistory)
        {
            // Writes one line per command. Errors (nHistory 1) go to a monthly file named ERR
            // MM-yyyy.txt, and other values go to a daily dd-MM-yyyy.txt, both under fBackupTxt.
            // For the plain argument 01011 the room part is empty, so the line reads = 01-01-1
            // <<010600010100D99A>> followed by the time.
            string txtsite;
            if (nHistory == 1)
            {
                txtsite = fBackupTxt + "ERR " + DateTime.Now.ToString("MM-yyyy") + ".txt";
            }
            else
            {
                txtsite = fBackupTxt + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            }
            string cComment = cRoom + "= " + cCard + "-" + cReley + "-" + cActive + " <<" + cInterface + ">>";
            cComment = cComment + "  " + DateTime.Now.ToString(@"dd/MM/yyyy HH:mm:ss");
            switch(nHistory)
            {
                // Only error lines get the ERROR prefix with the port name, so a failed send can
                // be traced to the COM setting in halls.ini.
                case 1:  cComment = "ERROR " + cCom + " --> " + cComment; break;
            }
            // With insource 9 the line replaces check.txt in the working folder, and the dated
            // files are left alone.
            if (insource == 9)
            {
                TextWriter checkwrite = new StreamWriter(@"check.txt");
                checkwrite.WriteLine(cComment);
                checkwrite.Close();
            }
            else
            {
                // Both branches end with the line added to the file; when the file is missing, it
                // is created with this line first.
                if (File.Exists(txtsite))
                {
                    using (StreamWriter sw = File.AppendText(txtsite))
                    {
                        sw.WriteLine(cComment);
                        sw.Close();
                    }
                }
                else
                {
                    TextWriter checkwrite = new StreamWriter(txtsite);
                    checkwrite.WriteLine(cComment);
                    checkwrite.Close();
                }
            }
        }
        /// <summary>
        /// Copies each top-level file of fHalls into bHalls, overwriting older copies there. It
        /// also copies the file into the working folder when no file of that name is there yet, so
        /// missing local copies are restored but existing ones are never replaced. Subfolders of
        /// fHalls are not copied.
        /// </summary>
        static void BackupHalls()
        {
            if (insource == 9)
            {
                Braralix_Mess("Backup");
            }
            if (!Directory.Exists(bHalls))
            {
                Directory.CreateDirectory(bHalls);
            }
            // fHalls must exist here; Main calls this only after testing for the folder, or after
            // it has copied serialcon.exe into it.
            var sourceFile = new DirectoryInfo(fHalls);

            FileInfo[] filesloop = sourceFile.GetFiles("*.*");
            string filename;
            foreach (FileInfo file in filesloop)
            {
                filename = file.FullName;
                if (!File.Exists(file.Name))
                {
                    File.Copy(filename, file.Name);
                }
                File.Copy(filename, bHalls + file.Name, true);
            }
        }
        /// <summary>
        /// Runs test commands through MainOpen(1) with cRoom set to TEST. TEST01 (six characters)
        /// switches relays 01 to 08 of card 01 on and then off, sixteen commands in all. TEST0103
        /// switches relay 03 on and then off, and TEST01031 sends the single action given in the
        /// ninth character. Any other length sends nothing.
        /// </summary>
        static void TestHalls()
        {
            int nLen = cHalls.Length;
            cRoom = "TEST";
            switch (nLen)
            {
                case 6:
                    cCard = cHalls.Substring(4, 2);
                    //-- 1
                    cActive = "1";
                    cReley = "01";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 2
                    cReley = "02";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 3
                    cReley = "03";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 4
                    cReley = "04";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 5
                    cReley = "05";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 6
                    cReley = "06";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 7
                    cReley = "07";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 8
                    cReley = "08";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //--9
                    cActive = "0";
                    cReley = "01";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 10
                    cReley = "02";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 11
                    cReley = "03";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 12
                    cReley = "04";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 13
                    cReley = "05";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 14
                    cReley = "06";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 15
                    cReley = "07";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //-- 16
                    cReley = "08";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    break;
                //======================================================
                case 8:
                    cCard = cHalls.Substring(4, 2);
                    cReley = cHalls.Substring(6, 2);
                    //-- 1
                    cActive = "1";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    //--9
                    cActive = "0";
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    break;
                //======================================================
                case 9:
                    cCard = cHalls.Substring(4, 2);
                    cReley = cHalls.Substring(6, 2);
                    cActive = cHalls.Substring(8, 1);
                    cProcess = cCard + cReley + cActive;
                    MainOpen(1);
                    break;
            }
        }
        /// <summary>
        /// Starts chrome.exe with the text as its argument, so Chrome must be startable by that
        /// name on this machine; the method doesn't wait for it.
        /// </summary>
        static void OpenWebSite(String URLname)
        {
            System.Diagnostics.ProcessStartInfo startinfo = new System.Diagnostics.ProcessStartInfo("chrome.exe");
            startinfo.Arguments = URLname;
            System.Diagnostics.Process.Start(startinfo);
        }
        /// <summary>
        /// "CARDcc" gives the card on the line the address cc (01-05). The frame writes cc to the
        /// card's holding register 0x4000 through the broadcast address 0, so it reaches the card
        /// whatever its address is now.
        /// </summary>
        static void CardAddress()
        {
            cInterface = "";
            // Substring(4) takes the whole rest of the argument, so only CARD01 to CARD05 match;
            // CARD1 or CARD011 leave cInterface empty and get the message.
            switch (cHalls.Substring(4))
            {
                case "01":
                    cInterface = "0006400000015C1B";
                    break;
                case "02":
                    cInterface = "0006400000021C1A";
                    break;
                case "03":
                    cInterface = "000640000003DDDA";
                    break;
                case "04":
                    cInterface = "0006400000049C18";
                    break;
                case "05":
                    cInterface = "0006400000055DD8";
                    break;
            }
            if (cInterface == "")
            {
                Braralix_Mess("ต้องใส่ข้อมูลให้ครบ");
            }
            else
            {
                // cReley and cActive are still null on this path, and SaveHistory's concatenation
                // treats null as empty, so the log line reads CARD= 01-- <<0006400000015C1B>>
                // followed by the time.
                cRoom = "CARD";
                cCard = cHalls.Substring(4, 2);
                // 0x40 takes both digits of its pair, so the frame is read as hex.
                byte[] txBuffer = new byte[8];
                for (int i = 0; i < 8; i++)
                {
                    txBuffer[i] = Convert.ToByte(cInterface.Substring(i * 2, 2), 16);
                }
                SendCom(txBuffer);
                // As in MainOpen, a failed send has already been logged as an error by SendCom, so
                // the normal line is written only on success.
                if (nError == 0)
                {
                    SaveHistory(nError);
                }
            }
        }
        /// <summary>
        /// Prepares files and folders in a fixed order and then dispatches on the first argument.
        /// Every relative path below resolves against the current working folder, not the folder
        /// the executable sits in.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (!File.Exists("halls.ini"))
            {
                TextWriter checkwrite = new StreamWriter("halls.ini");
                checkwrite.WriteLine("2  2=Ctrl_Relay,Other=Serialcon.exe");
                checkwrite.WriteLine("1  COM1-6 Default=1");
                checkwrite.WriteLine("                   ");
                checkwrite.WriteLine("                   ");
                checkwrite.WriteLine("                   ");
                checkwrite.Close();
            }
            // Seeds the batch file that HallsWEBRead runs. It sets a prompt, lists usage samples
            // as remarks and opens a new command shell.
            if (!File.Exists("hallsbat.bat"))
            {
                TextWriter checkwrite = new StreamWriter("hallsbat.bat");
                checkwrite.WriteLine("prompt $G$G$G");
                checkwrite.WriteLine("Cls");
                checkwrite.WriteLine("Rem Sample");
                checkwrite.WriteLine("Rem halls 01011");
                checkwrite.WriteLine("Rem halls test01");
                checkwrite.WriteLine("Rem Type Exit For Exit");
                checkwrite.WriteLine("Cmd");
                checkwrite.Close();
            }
            // Load repo to BackupHalls
            if (File.Exists("REPOPOK.TXT"))
            {
                // Only the first line is used, trimmed. It must name an existing folder ending
                // with a separator, since BackupHalls/ is appended directly. Reading it before the
                // backup test below makes the first backup go to that folder.
                string[] repotxt = File.ReadAllLines("REPOPOK.TXT");
                string lNetWork = repotxt[0].Trim();
                if (Directory.Exists(lNetWork))
                {
                    bHalls = lNetWork + "BackupHalls/";
                }
            }
            // A backup is made only when the backup folder is missing and there is something to
            // back up, so this runs once per backup location.
            if (!Directory.Exists(bHalls) && Directory.Exists(fHalls))
            {
                BackupHalls();
            }
            // create serialcon
            if (!Directory.Exists(fHalls))
            {
                Directory.CreateDirectory(fHalls);
            }
            // halls2.exe is created from the fHalls copy only when it is missing; the block below
            // refreshes it whenever the two serialcon.exe copies differ.
            if (!File.Exists("halls2.exe") && File.Exists(fHalls + "serialcon.exe"))
            {
                File.Copy(fHalls + "serialcon.exe", "halls2.exe");
            }
            // A local serialcon.exe that has no copy in fHalls is pushed up, so the comparison
            // below starts from matching copies.
            if (File.Exists("serialcon.exe") && !File.Exists(fHalls + "serialcon.exe"))
            {
                File.Copy("serialcon.exe", fHalls + "serialcon.exe");
            }
            // When the write times differ, the fHalls copy wins whichever one is newer. It
            // overwrites both the local serialcon.exe and halls2.exe, the files are backed up, and
            // two boxes report the mismatch and both times.
            if (File.Exists("serialcon.exe") && File.Exists(fHalls + "serialcon.exe"))
            {
                DateTime filetxt1 = File.GetLastWriteTime("serialcon.exe");
                DateTime filetxt2 = File.GetLastWriteTime(fHalls + "serialcon.exe");
                if (filetxt1 != filetxt2)
                {
                    File.Copy(fHalls + "serialcon.exe", "serialcon.exe", true);
                    File.Copy(fHalls + "serialcon.exe", "halls2.exe", true);
                    BackupHalls();
                    Braralix_Mess("ไฟล์ serialcon.exe ค่าไม่เท่ากัน");
                    Braralix_Mess("serialcon.exe=" + filetxt1.ToString()
                        + Environment.NewLine
                        + fHalls + "serialcon.exe="
                        + filetxt2.ToString());
                }
            }
            // A marker file on a fixed path switches on the insource 1 debug messages in
            // Ctrl_Relay.
            if (File.Exists(@"J:\Movie\formBRARALIX.hav"))
            {
                insource = 1;
            }

            // make halls
            if (!Directory.Exists("Halls"))
            {
                Directory.CreateDirectory("Halls");
            }
            // Seeds the Interface.txt lookup file with one sample line in the column layout
            // Ctrl_Relay reads: code, two three-character byte fields and sixteen hex characters.
            // No code from MainOpen's table occurs in it, so it never matches.
            if (!File.Exists(@"Halls/Interface.txt"))
            {
                TextWriter checkwrite = new StreamWriter(@"Halls/Interface.txt");
                checkwrite.WriteLine("CCRRO,D07,D08,0000000000000000");
                checkwrite.Close();
            }
            // Load repo to txt
            if (File.Exists("repotxt.txt"))
            {
                // As with REPOPOK.TXT, only the trimmed first line counts. If it names an existing
                // folder, the logs go to its Halls/ subfolder; otherwise they go to Halls/ under
                // the working folder.
                string[] repotxt = File.ReadAllLines("repotxt.txt");
                string lNetWork = repotxt[0].Trim();
                if (Directory.Exists(lNetWork))
                {
                    fBackupTxt = lNetWork;
                }
            }
            // Appended in both cases, so with no repotxt.txt the logs share the local Halls folder
            // with Interface.txt.
            fBackupTxt = fBackupTxt + @"Halls/";
            if (!Directory.Exists(fBackupTxt))
            {
                Directory.CreateDirectory(fBackupTxt);
            }
            if (File.Exists("halls.ini"))
            {
                string[] halls2ini = File.ReadAllLines("halls.ini");
                // The file needs at least two lines, with the first at least two characters long,
                // as the seeded file has; a value such as "2 " trims to 2.
                cSelect = halls2ini[0].Substring(0, 2).Trim();
                string cLine = halls2ini[1].Substring(0, 1);
                if (cLine != "0" && cLine != " ")
                {
                    cCom = "COM" + cLine;
                }
            }

            // No argument shows the help box, and an argument starting with ? shows the ini help.
            // One shorter than four characters gets the message, and longer ones are routed by
            // their first four characters.
            if (args.Length == 0)
            {
                HallsWEBRead();
            }
            else if ((args.Length == 1) && (args[0].Substring(0, 1) == "?"))
            {
                HallsReadMe();
            }
            else if (args[0].Length < 4)
            {
                Braralix_Mess("ต้องใส่ข้อมูลให้ครบ");
            }
            else
            {
                // Only the first argument is used. An argument of exactly four characters that is
                // neither TEST nor CARD matches no branch and does nothing.
                cHalls = args[0].Trim().ToUpper();
                if (cHalls.Substring(0, 4) == "TEST")
                {
                    TestHalls();
                }
                else if (cHalls.Substring(0, 4) == "CARD")
                {
                    CardAddress();
                }
                else if (cHalls.Length >= 5)
                {
                    // The code is read by position: 01031ROOM5 gives card 01, relay 03, action 1,
                    // cProcess 01031 and cRoom ROOM5.
                    cCard = cHalls.Substring(0, 2);
                    cReley = cHalls.Substring(2, 2);
                    cActive = cHalls.Substring(4, 1);

                    cProcess = cCard + cReley + cActive;

                    cRoom = cHalls.Substring(5);
                    if (insource == 9)
                    {
                        Braralix_Mess("cRoom : " + cRoom + Environment.NewLine
                            + "cCard : " + cCard + Environment.NewLine
                            + "cReley : " + cReley + Environment.NewLine
                            + "cActive : " + cActive);
                    }
                    // MainOpen(0) runs the command without the per-step message box.
                    MainOpen(0);

                }
            }
        }

    }
}
