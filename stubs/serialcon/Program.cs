// Stand-in for serialcon.exe, the maker's program that halls starts when halls.ini's line 0
// selects anything but 2; it can't be had here. Started with no argument in halls' working
// folder, it reads the hex frame from /ctrl_relay_serial/room.txt and writes its eight bytes at
// 9600 8N1 to the port that halls.ini's line 1 names, read as halls' Main reads it.
using System;
using System.IO;
using System.IO.Ports;

namespace serialcon
{
    static class Program
    {
        static void Main()
        {
            string cCom = "COM1";
            string cLine = File.ReadAllLines("halls.ini")[1].Substring(0, 1);
            if (cLine != "0" && cLine != " ")
            {
                cCom = "COM" + cLine;
            }
            string cInterface = File.ReadAllLines("/ctrl_relay_serial/room.txt")[0];
            byte[] txBuffer = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                txBuffer[i] = Convert.ToByte(cInterface.Substring(i * 2, 2), 16);
            }
            SerialPort _serialPort = new SerialPort(cCom, 9600, Parity.None, 8, StopBits.One);
            _serialPort.Open();
            _serialPort.Write(txBuffer, 0, txBuffer.Length);
            _serialPort.Close();
        }
    }
}
