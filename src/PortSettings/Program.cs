/*
 * Sets the LatencyTimer value to 1 for every FTDIBUS device entry under HKLM whose name contains a
 * plus sign. Progress and errors go to the console and to an appended log file. A failure on one
 * device is caught inside the loop, so the remaining devices are still processed.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace PortSettings
{
    class Program
    {
        /// <summary>
        /// Logging errors are swallowed, so a missing folder or a locked file never stops the
        /// registry work.
        /// </summary>
        private static void debug_log(string text)
        {
            try
            {
                System.IO.File.AppendAllText(@"C:\Temp\Portsettungs.txt", DateTime.Now.ToString() + " - " + text + "\r\n");
            }
            catch { }
        }

        private static void Main(string[] args)
        {
            try
            {
                int pos;
                string keyname = "SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS";

                RegistryKey FTDIBUS = Registry.LocalMachine;

                FTDIBUS = FTDIBUS.OpenSubKey(keyname);

                string[] Devices = FTDIBUS.GetSubKeyNames();

                Console.WriteLine("Gefunde Einträge: " + Devices.Count().ToString());
                debug_log("Gefunde Einträge: " + Devices.Count().ToString());

                foreach (string sElem in Devices)
                {
                    pos = sElem.LastIndexOf("+");
                    // LastIndexOf returns -1 when there is no '+', so this test simply means the
                    // name contains one.
                    if (pos >= 0)
                    {
                        Console.WriteLine("Bearbeite Einttaf: " + sElem);

                        debug_log("Bearbeite Einttaf: " + sElem);

                        try
                        {
                            // The path is reopened from LocalMachine on each pass because the
                            // previous iteration left FTDIBUS pointing at a nested key.
                            FTDIBUS = Registry.LocalMachine;
                            FTDIBUS = FTDIBUS.OpenSubKey(keyname);

                            FTDIBUS = FTDIBUS.OpenSubKey(sElem);
                            // The second argument opens the key writable, which SetValue needs.
                            FTDIBUS = FTDIBUS.OpenSubKey("0000\\Device Parameters", true);
                            FTDIBUS.SetValue("LatencyTimer", 1);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Fehler: " + e.Message);
                            debug_log("Fehler: " + e.Message);
                        }
                    }
                }

                FTDIBUS?.Close();
            }
            catch (Exception e)
            {
                // This catch is reached if the FTDIBUS key is missing: OpenSubKey then returns
                // null, and the GetSubKeyNames call fails.
                Console.WriteLine("Fehler: " + e.Message);
                debug_log("Fehler: " + e.Message);
            }
        }
    }
}
